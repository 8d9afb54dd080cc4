/*
 * Base for engine functions that turn repository info into LINQ expression trees. Subclasses
 * supply Id and BuildExpression; the public builders wrap that output for evaluated syntax
 * functions (optionally traced) or for executable elements (scoped and instrumented). An
 * executable element can instead skip expression trees and run as a direct delegate when a
 * subclass opts in through SupportsDirectExecuteDelegate.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic
{
	internal abstract class Function
	{
		public static readonly Expression TrueExpression = Expression.Constant(true);
		public static readonly Expression FalseExpression = Expression.Constant(false);
		public static readonly Expression NoTraceFrameIdExpression = Expression.Constant(-1L);

		public abstract Guid Id { get; }

		protected abstract Expression BuildExpression(IInfo info, FunctionCompileContext compileContext);

		public Expression BuildSyntaxFunctionExpressionTree(IEvalInfo evalInfo, FunctionCompileContext compileContext)
		{
			if (compileContext.ShouldInstrument_TraceEvaluateFunction)
			{
				Func<IInfo, FunctionCompileContext, Expression> getterFunction = (i, cc) =>
				{
					var retValue = BuildExpression(i, cc);
					// A void-typed body is converted to an object result, so the traced wrapper
					// receives an expression with a value instead of void.
					if (retValue.Type == typeof (void))
					{
						retValue = retValue.EnsureObjectResult();
					}
					return retValue;
				};
				return ExpressionBuilder.InstrumentFunction(compileContext, evalInfo, this.GetType(), getterFunction);
			}

			return BuildExpression(evalInfo, compileContext);
		}

		public Expression BuildExecutableElementExpressionTree(IExecutableInfo executableInfo, FunctionCompileContext compileContext)
		{
			// The body is built inside a new scope named after the concrete subclass, such as
			// ChrFunction; a void result is then converted to an object result before
			// instrumentation.
			var result = compileContext.MakeScope(GetType().Name, innerScope => BuildExpression(executableInfo, innerScope));
			if (result.Type == typeof (void))
			{
				result = result.EnsureObjectResult();
			}
			return ExpressionBuilder.InstrumentExecutableElement(compileContext, executableInfo, result);
		}

		public virtual Expression BuildAssignmentTargetExpressionTree(IEvalInfo info, FunctionCompileContext compileContext)
		{
			throw EngineExceptionFactory.FunctionCannotProduceAnAsssignmentTarget(GetType().Name);
		}

		internal virtual bool SupportsDirectExecuteDelegate(IExecutableInfo info)
		{
			return false;
		}

		internal virtual ExecutionDelegate _MakeExecutableElementDirectDelegate(IExecutableInfo info, FunctionCompileContext compileContext)
		{
			// Default implementation - should be overridden to create the direct execution delegate
			throw new NotSupportedException();
		}

		/// <summary>
		/// Call this only after SupportsDirectExecuteDelegate returns true; the default
		/// _MakeExecutableElementDirectDelegate throws NotSupportedException.
		/// </summary>
		internal ExecutionDelegate MakeExecutableElementDirectDelegate(IExecutableInfo info, FunctionCompileContext compileContext)
		{
			var executionDelegate = _MakeExecutableElementDirectDelegate(info, compileContext);
			return ExpressionBuilder.InstrumentExecutableElement(compileContext, info, executionDelegate);
		}

		public Expression RecordMetricRuleValue(FunctionCompileContext compileContext, ILogicInfo ruleInfo, Expression value)
		{
			// Non-metric rules pass the value through unchanged; metric rules wrap it in a call
			// that records it under the rule's ElementOrdinal in the context's state container.
			if (!ruleInfo.IsMetric) return value;

			return StateContainer.Expressions.RecordRuleMetricValue(
				compileContext.ContextExpr,
				Expression.Constant(ruleInfo.ElementOrdinal),
				value
			);
		}
	} // Function
}
