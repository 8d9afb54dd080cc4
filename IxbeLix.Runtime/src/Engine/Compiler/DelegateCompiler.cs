/*
 * Turns engine infos into callable delegates by building expression trees with ExpressionBuilder
 * inside a FunctionCompileContext and compiling them, either as plain lambdas or as methods
 * appended to a dynamic type. Each public method catches ExpressionCompilerException and returns a
 * delegate that rethrows it when invoked, so a bad rule fails at execution rather than at compile
 * time. Eval, cascade and on-demand compiles record their duration through engine.LogConsumer in a
 * finally block. DelegateCache calls these methods and caches the results; its bulk Compile passes
 * a per-thread type-wrapper factory, while on-demand compilation passes null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Compiler
{
	internal static class DelegateCompiler
	{
		private static readonly Func<DelegateCache, DynamicTypeWrapper> CreateTypeWrapper = (cache) => cache.CreateDynamicTypeWrapper();

		/// <summary>
		/// When getTypeWrapperDelegate is not null it must be a Func&lt;DelegateCache,
		/// DynamicTypeWrapper&gt;, because it is cast to that type below; null selects plain lambda
		/// compilation.
		/// </summary>
		public static IExecutionDelegateWrapper CompileExecutableInfoDelegate(IExecutableInfo info, RuleEngine engine, Delegate getTypeWrapperDelegate)
		{
			try
			{
				Function func;

				if (false == ExpressionBuilder.TryGetFunction(info, out func))
					throw new ExpressionCompilerException(info, RuntimeErrorMessageFactory.CannotFindExecutableFunctionForInfo(info.GetType().Name).ErrorMessage);

				var ctx = new FunctionCompileContext(engine.Arguments);
				
				// Functions that can build a direct delegate skip the expression tree and the
				// dynamic type entirely.
				if (func.SupportsDirectExecuteDelegate(info))
				{
					return new PassthroughExecutionDelegateWrapper(func.MakeExecutableElementDirectDelegate(info, ctx), info.InfoId);
				}

				var body = ExpressionBuilder.BuildExecutableElementExpression(info, func, ctx);
				// The lambda takes the context's execution parameters, which match
				// ExecutionDelegate's four arguments.
				var lambda = Expression.Lambda(typeof(ExecutionDelegate), body, ctx.GetExecutionParameters());
				
				if (getTypeWrapperDelegate != null)
				{
					// don't compile into static methods if dynamic evaluations are involved.
					if (ctx.State.ContainsDynamicExpressions)
						return new LamdaCompileExecutionDelegateWrapper(lambda, info.InfoId);

					// The ordinal suffix keeps method names unique when several infos share a
					// name, as ixbeLix_12 and Rule_13.
					var methodName = String.Format("{0}_{1}", info.Name ?? info.FullName, engine.DelegateCache.GetNextDynamicMethodOrdinal());
					// The factory receives the engine's cache, so the bulk path gets one wrapper
					// per thread.
					var wrapper = ((Func<DelegateCache, DynamicTypeWrapper>)getTypeWrapperDelegate)(engine.DelegateCache);

					try
					{
						return wrapper.AppendDynamicExecutionDelegate(methodName, lambda, body.Type, info.InfoId);
					}
					catch
					{
						// Closing the shared type keeps one failed method from leaving the
						// thread's wrapper half-built; the rethrow lets the caller see the error.
						wrapper.CloseDynamicTypeDueToError();
						throw;
					}
				}
				else
				{
					return new LamdaCompileExecutionDelegateWrapper(lambda, info.InfoId);
				}
			}
			catch (ExpressionCompilerException ex)
			{
				// The exception is captured in a local so the returned delegate can rethrow it on
				// every call.
				var localEx = ex;

				return new PassthroughExecutionDelegateWrapper(((container, scope, frame, valueStack) =>
				{
					throw localEx;
				}), info.InfoId);
			}
		}

		public static IExecutionDelegateWrapper CompileExecutableInfoDelegate_OnDemand(IExecutableInfo info, RuleEngine engine)
		{
			var has_sumstat_start = engine.Timer.UtcNow;

			try
			{
				var wrapper = CompileExecutableInfoDelegate(info, engine, null);

				// Calling GetExecutionDelegate here, inside the timed block, counts whatever work
				// it does toward the recorded compile duration.
				wrapper.GetExecutionDelegate();

				return wrapper;
			}

			finally
			{
				engine.LogConsumer.Record_SummaryStats_CompileDelegate(info, engine.Timer.GetDuration(has_sumstat_start));
			}
		}

		private static Delegate CompileArbitraryDelegate(Expression expression, IEnumerable<ParameterExpression> parameters, Type delegateType)
		{
			// With a null delegateType, Expression.Lambda infers a Func or Action type from the
			// body and parameters.
			var lambda = (delegateType == null)
				? Expression.Lambda(expression, parameters)
				: Expression.Lambda(delegateType, expression, parameters);
			
			return lambda.Compile();
		}

		public static EvaluationDelegate<T> CompileEvalInfoDelegate<T>(string name, IEvalInfo evalInfo, RuleEngine engine)
		{
			var timerStart = engine.Timer.UtcNow;

			try
			{
				var ctx = new FunctionCompileContext(engine.Arguments);
				// EnsureCastTo makes the expression's type T so the block fits
				// EvaluationDelegate<T>.
				var expr = ExpressionBuilder.BuildSyntaxFunctionExpression(evalInfo, ctx).EnsureCastTo(typeof(T));
				var block = ctx.MakeBlock(new[] { expr });
				var parameters = ctx.GetExecutionParameters();

				return (EvaluationDelegate<T>)CompileArbitraryDelegate(block, parameters, typeof(EvaluationDelegate<T>));
			}
			catch (ExpressionCompilerException ex)
			{
				return (container, scope, id, stack) => { throw ex; };
			}
			finally
			{
				// A null info is recorded here because an eval has no executable info of its own.
				engine.LogConsumer.Record_SummaryStats_CompileDelegate(null, engine.Timer.GetDuration(timerStart));
			}
		}

		public static ValueChangeCascasdeDelegate CompileValueChangeCascadeDelegate(IValueInfo info, RuleEngine engine)
		{
			var timerStart = engine.Timer.UtcNow;

			try
			{
				var ctx = new FunctionCompileContext(engine.Arguments);
				var blockItems = new List<Expression>();
				
				foreach (var sf in info.OnValueChangedActions)
					blockItems.Add(ExpressionBuilder.BuildSyntaxFunctionExpression(sf, ctx));
					
				// The trailing Empty makes the block void, as the cascade delegate returns
				// nothing, and keeps the block non-empty when there are no actions.
				blockItems.Add(Expression.Empty());

				var block = ctx.MakeBlock(blockItems);
				var parameters = ctx.GetExecutionParameters();

				return (ValueChangeCascasdeDelegate)CompileArbitraryDelegate(block, parameters, typeof(ValueChangeCascasdeDelegate));
			}
			catch (ExpressionCompilerException ex)
			{
				return (container, scope, id, stack) => { throw ex; };
			}
			finally
			{
				engine.LogConsumer.Record_SummaryStats_CompileDelegate(info, engine.Timer.GetDuration(timerStart));
			}
		}
			
		public static NewMemberCascasdeDelegate CompileNewMemberCascadeDelegate(IFieldInfo info, RuleEngine engine)
		{
			var timerStart = engine.Timer.UtcNow;

			try
			{
				var ctx = new FunctionCompileContext(engine.Arguments);
				// The new member arrives as an extra parameter; GetNewMemberCascadeParameters adds
				// it to the delegate's parameter list.
				var newMemberExpr = Expression.Parameter(typeof(StateContainer));

				Func<FunctionCompileContext, Expression> scopeMaker = (cc) =>
				{
					// Capacity counts the actions plus the NewMember assignment and the trailing
					// Empty.
					var expresions = new List<Expression>(info.OnCollectionMemberAdded.Count + 2)
					{
						cc.DeclareAndAssignLocal("NewMember", newMemberExpr)
					};
					
					foreach (var sf in info.OnCollectionMemberAdded)
						expresions.Add(ExpressionBuilder.BuildSyntaxFunctionExpression(sf, cc));

					expresions.Add(Expression.Empty());
					
					return Expression.Block(expresions);
				};

				// MakeScope runs scopeMaker inside a named scope, so NewMember is a local that
				// each added-member action can refer to.
				var blockFunc = ctx.MakeScope("AddMemberCascadesScope", new[] { scopeMaker });
				var parameters = ctx.GetNewMemberCascadeParameters(newMemberExpr);

				return (NewMemberCascasdeDelegate)CompileArbitraryDelegate(blockFunc, parameters, typeof(NewMemberCascasdeDelegate));
			}
			catch (ExpressionCompilerException ex)
			{
				// The error delegate takes five arguments to match NewMemberCascasdeDelegate,
				// which carries the new member container.
				return (container, newMemberContainer, scope, id, stack) => { throw ex; };
			}
			finally
			{
				engine.LogConsumer.Record_SummaryStats_CompileDelegate(info, engine.Timer.GetDuration(timerStart));
			}
		}
	}
}
