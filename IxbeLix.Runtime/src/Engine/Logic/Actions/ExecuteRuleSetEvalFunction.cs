/*
 * Compiles a call that runs another rule set, either in the current context or inside a freshly
 * created independent container, after passing named argument values into it. BuildExpression
 * chooses the container and emits code that fills a list of RuleSetParameterValue pairs. At run
 * time AssignParameterValues copies each pair onto the matching parameter element of that
 * container. The nested Expressions class holds reflected MethodInfo and ConstructorInfo values so
 * the generated tree can call these members directly. Arguments are assigned before the rule set
 * element executes, and an independent container is removed from state only after execution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	internal sealed class ExecuteRuleSetEvalFunction : Function
	{
		private static readonly Guid FunctionId = FunctionIds.ExecuteRuleSetEvalFunction;

		/// <summary>
		/// Name/value pair that the compiled expression builds for each argument and that
		/// AssignParameterValues consumes; Value is already boxed to object.
		/// </summary>
		public sealed class RuleSetParameterValue
		{
			public readonly string Name;
			public readonly object Value;
			public RuleSetParameterValue(string name, object value)
			{
				Name = name;
				Value = value;
			}
		}

		public override Guid Id
		{
			get
			{
				return FunctionId;
			}
		}

		protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
		{
			var exEvalInfo = (IExecuteRuleSetEvalInfo)info;
			var targetRuleSetInfo = exEvalInfo.TargetRuleSetInfo;
			Expression ruleSetContainer;
			Expression scoped;
			// With an independent container info, a new container is created and the target rule
			// set eval is compiled against it as a new context, so scoped is true; otherwise the
			// target is evaluated in the current context and scoped is false.
			if (exEvalInfo.IndependentRulesetContainerInfo != null)
			{
				var independent = SessionState.Expressions.CreateContainer(compileContext, exEvalInfo.IndependentRulesetContainerInfo,
					EntityOrigin.Internal, Expression.Default(typeof (object)), Expression.Default(typeof (Func<object>)), Function.TrueExpression, Function.TrueExpression,
					DependencyScope.Expressions.ScopeId(compileContext.ScopeExpr));
				ruleSetContainer = ExpressionBuilder.BuildFunctionArgumentWithNewContext(compileContext, exEvalInfo.TargetRuleSetEvalInfo, LogicInfoArgument.Container, independent);
				scoped = Function.TrueExpression;
			}
			else
			{
				ruleSetContainer = ExpressionBuilder.BuildFunctionArgument(compileContext, exEvalInfo.TargetRuleSetEvalInfo, LogicInfoArgument.Container);
				scoped = Function.FalseExpression;
			}
			// Statements run in this order: record the scoped flag, resolve the container, build
			// and assign the arguments, execute, then optionally remove the container.
			var block = new List<Expression>();

			var container = Expression.Variable(typeof(StateContainer));
			block.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, exEvalInfo, LogicInfoArgument.Scoped, (ConstantExpression)scoped));
			block.Add(Expression.Assign(container, StateElementExpressions.Container(ruleSetContainer)));

			var parameters = Expression.Variable(typeof (List<RuleSetParameterValue>));
			// When there are no arguments, no list is created, the parameters variable keeps its
			// default null, and AssignParameters is not emitted.
			if (exEvalInfo.ArgumentValues.ToArray().Length != 0)
			{
				block.Add(Expression.Assign(parameters,Expression.New(typeof (List<RuleSetParameterValue>))));

				foreach (var parameter in exEvalInfo.ArgumentValues)
				{
					// A missing value eval yields a null object constant as the argument value,
					// and instrumentation still records it.
					var parameterValueBlock = (parameter.ValueEvalInfo == null) ? ExpressionBuilder.InstrumentFunctionArgument(compileContext, parameter.ValueEvalInfo, LogicInfoArgument.Value, Expression.Constant(null, typeof(object)))
						: ExpressionBuilder.BuildFunctionArgument(compileContext, parameter.ValueEvalInfo, LogicInfoArgument.Value);
					// The name instrumentation runs first for its effect; the block's value is its
					// last expression, the argument value.
					var block3 = Expression.Block(
						ExpressionBuilder.InstrumentFunctionArgument(compileContext, parameter, LogicInfoArgument.Name, Expression.Constant(parameter.Name)),
						parameterValueBlock);

					block.Add(Expressions.AddParameter(parameters, parameter.Name, block3));
				}

				block.Add(Expressions.AssignParameters(compileContext, targetRuleSetInfo, container, parameters));
			}

			// The rule set's own element is looked up in the container by its ordinal and must be
			// an IExecutableElement to be executed.
			var conversionExpr = Expression.Convert(StateContainer.Expressions.GetElement(container, targetRuleSetInfo.ElementOrdinal), typeof (IExecutableElement));
			block.Add(RuleEngine.Expressions.ExecuteWithElement(compileContext, targetRuleSetInfo, conversionExpr));

			if (targetRuleSetInfo.IsIndependent)
			{
				block.Add(StateContainer.Expressions.EnsureRemoveFromState(compileContext, container));
			}

			return Expression.Block(new[] { container, parameters }, block);
		}

		/// <summary>
		/// Called from compiled code. Each argument's name is compared with == (ordinal,
		/// case-sensitive) against every parameter of the rule set, and exactly one match is
		/// required. For example, with parameters A and B, an argument named C (zero matches)
		/// throws, and so does a rule set that declares A twice (two matches). Arguments assigned
		/// before the failing one stay set.
		/// </summary>
		public static void AssignParameterValues(StateContainer container, IRuleSetInfo ruleSetInfo,
			IEnumerable<RuleSetParameterValue> arguments,
			DependencyScope scope, long frameId, IValueStack stack)
		{
			foreach (var parameter in arguments)
			{
				var matchCount = 0;
				IRuleSetParameterInfo paramInfo = null;
				foreach (var candidateParam in ruleSetInfo.Parameters)
				{
					if (candidateParam.Name == parameter.Name)
					{
						matchCount++;
						paramInfo = candidateParam;
					}
				}

				if (matchCount != 1)
				{
					throw EngineExceptionFactory.UnableToMatchUpRulesetArgumentWithIncomingParameter(parameter.Name);
				}

				var element = container.GetElement(paramInfo);
				element.SetValue(parameter.Value, scope, frameId, stack);
			}
		}

		private static class Expressions
		{
			private static readonly MethodInfo _assignParameterValuesMethodInfo;
			private static readonly MethodInfo _addParameterMethodInfo;
			private static readonly ConstructorInfo _ruleSetParameterConstructorInfo;

			static Expressions()
			{
				// The delegate type declares List<RuleSetParameterValue>, which binds to the
				// IEnumerable parameter through contravariance; AssignParameters therefore
				// converts its list argument to IEnumerable to match the method's real signature.
				Action<StateContainer, IRuleSetInfo, List<RuleSetParameterValue>, DependencyScope, long, IValueStack> assignParameterValuesAction = AssignParameterValues;
				_assignParameterValuesMethodInfo = assignParameterValuesAction.Method;

				// Taking Add from a throwaway list yields the MethodInfo of the closed generic
				// List type without a lookup by name.
				Action<RuleSetParameterValue> addParameterAction = new List<RuleSetParameterValue>().Add;
				_addParameterMethodInfo = addParameterAction.Method;

				_ruleSetParameterConstructorInfo = typeof(RuleSetParameterValue).GetConstructor(new[] { typeof(string), typeof(object) });
			}

			public static Expression AssignParameters(FunctionCompileContext compileContext, IRuleSetInfo ruleSetInfo,
				Expression ruleSetContainer, Expression parameters)
			{
				return ExpressionFactory.Call(_assignParameterValuesMethodInfo,
					ruleSetContainer,
					compileContext.RegisterConstant(ruleSetInfo),
					Expression.Convert(parameters, typeof(IEnumerable<RuleSetParameterValue>)),
					compileContext.ScopeExpr,
					compileContext.FrameIdExpr,
					compileContext.ValueStackExpr);
			}

			public static Expression AddParameter(Expression list, string name, Expression value)
			{
				// Emits list.Add(new RuleSetParameterValue(name, value)), boxing the value to
				// object first.
				return ExpressionFactory.Call(list,_addParameterMethodInfo,
					Expression.New(_ruleSetParameterConstructorInfo, Expression.Constant(name), BindingUtils.EnsureObjectResult(value)));
			}
		}
	}
}
