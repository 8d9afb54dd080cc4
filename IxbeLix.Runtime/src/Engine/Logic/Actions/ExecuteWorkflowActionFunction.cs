/*
 * Compiles an action that runs a Windows Workflow Foundation activity. BuildExpression fetches the
 * action's state element from the current context by ordinal. It then emits a call to Execute,
 * wrapped in external-call instrumentation, that always yields true. Execute can pass a rule
 * execution context as a named workflow input, loads the configured workflow type, and runs it
 * synchronously through WorkflowInvoker when that type derives from Activity.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	internal class ExecuteWorkflowActionFunction : Function
	{
		private static readonly Guid FunctionId = FunctionIds.ExecuteWorkflowActionFunction;
		[Obfuscation]
		public static readonly Guid TimeoutId = new Guid("{39038B50-2835-429E-BD09-3F2994FDC78C}");
		public override Guid Id
		{
			get
			{
				return FunctionId;
			}
		}

		protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
		{
			var actionInfo = (IExecuteWorkflowActionInfo)info;
			var actionElem = StateContainer.Expressions.GetElement(compileContext.ContextExpr, actionInfo.ElementOrdinal);

			Expression expr;

			var executeExpr = Expression.Block(Expressions.ExecuteWorkflow(compileContext, actionInfo, actionElem), TrueExpression);
			expr = ExpressionBuilder.InstrumentExternalCall(compileContext, actionInfo.WorkflowInfo, executeExpr);

			return expr;
		}

		public static class Expressions
		{
			private static readonly MethodInfo _getExecuteMethodInfo;

			static Expressions()
			{
				Action<IExecuteWorkflowActionInfo, IStateElement, DependencyScope, long, IValueStack> executeAction = Execute;
				_getExecuteMethodInfo = executeAction.Method;
			}

			public static Expression ExecuteWorkflow(FunctionCompileContext compileContext, IExecuteWorkflowActionInfo actionInfo, Expression element)
			{
				return ExpressionFactory.Call(_getExecuteMethodInfo, compileContext.RegisterConstant(actionInfo), element,
					compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
			}
		}

		public static void Execute(IExecuteWorkflowActionInfo actionInfo, IStateElement actionElement,
			DependencyScope scope, long frameId, IValueStack stack)
		{
			var inputs = new Dictionary<string, object>();
			// The context input is added only when a property name is configured. It is built from
			// a scope made by CreateNoDepsScope, together with the current frame id and value
			// stack.
			if (!string.IsNullOrWhiteSpace(actionInfo.WorkflowInfo.ContextPropertyName))
			{
				var elementContext = GetElementContext(scope.CreateNoDepsScope(), frameId, stack);
				IRuleExecutionContext context = IntegrationContext.ForRule(actionElement, elementContext);
				inputs.Add(actionInfo.WorkflowInfo.ContextPropertyName, context);
			}

			// An empty type name, or a loaded type that is not an Activity, leaves the action
			// doing nothing; a name that cannot be loaded throws.
			if (!string.IsNullOrWhiteSpace(actionInfo.WorkflowInfo.CompiledWorkflowType))
			{
				var workflowType = TypeUtils.GetType(actionInfo.WorkflowInfo.CompiledWorkflowType);
				if (workflowType == null)
				{
					throw EngineExceptionFactory.CannotLoadWorkflowType(actionInfo.WorkflowInfo.CompiledWorkflowType);
				}

				if (IsWf4Activity(workflowType))
				{
					ExecuteWf4Workflow(workflowType, actionInfo, inputs);
				}
			}
		}

		private static bool IsWf4Activity(Type type)
		{
			return typeof(Activity).IsAssignableFrom(type);
		}

		private static void ExecuteWf4Workflow(Type workflowType, IExecuteWorkflowActionInfo actionInfo,
			IDictionary<string, object> inputs)
		{
			Activity workflowInstance;

			try
			{
				// Creation failures and execution failures are each wrapped in their own engine
				// error, naming the workflow type or the workflow.
				workflowInstance = TypeUtils.CreateInstance(workflowType, new object[] { }) as Activity;
			}
			catch (Exception e)
			{
				throw EngineExceptionFactory.ErrorWhileCreatingWorkflowType(workflowType.Name, actionInfo.WorkflowInfo.Name, e);
			}

			var timeout = GetTimeout(actionInfo);

			try
			{
				// Invoke blocks until the workflow completes or the timeout elapses; a timeout
				// exception is wrapped by the catch below.
				WorkflowInvoker.Invoke(workflowInstance, inputs, timeout);
			}
			catch (Exception e)
			{
				throw EngineExceptionFactory.ErrorWhileExecutingWorkflowAction(actionInfo.WorkflowInfo.Name, e.Message, e);
			}
		}

		private static IElementContext GetElementContext(DependencyScope scope, long frameId, IValueStack stack)
		{
			return new InternalElementContext(scope, frameId, stack);
		}

		private static TimeSpan GetTimeout(IExecuteWorkflowActionInfo info)
		{
			// A zero or negative timeout means five minutes; any other value is in seconds, so 30
			// gives 30 seconds.
			return info.Timeout <= 0
				? TimeSpan.FromMinutes(5)
				: TimeSpan.FromSeconds(Convert.ToDouble(info.Timeout));
		}
	}
}
