/*
 * Compiles aggregate syntax functions into a call on one of the subclass's candidate methods,
 * chosen by the argument types. BuildArgumentList yields the runtime context, then the collection
 * argument converted to IEngineCollection<StateContainer>, then scope, frame id and value stack.
 * BuildExpression stores the collection in a block variable and calls the best match. Subclasses
 * use CompileMemberExpression to compile the per-item member argument into a separate delegate,
 * cast either to one result type or to the first fitting supported type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;


namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
	internal abstract class AggregateFunctionBase: Function
	{
		protected static readonly Func<string, decimal> CastStringToDecimal;
		/// <summary>
		/// Overloads to choose from; their parameter lists must line up with the argument order
		/// that BuildArgumentList yields.
		/// </summary>
		protected abstract MethodInfo[] CandidateMethods { get; }

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var args = BuildArgumentList(targetInfo, compileContext).ToArray();

			// temporary variable so we don't compile the expression more than once
			var arg1 = Expression.Variable(typeof(IEngineCollection<StateContainer>));
			var assignment = Expression.Assign(arg1, args[1]);
			// The block variable replaces the collection at index 1, so an override of
			// BuildArgumentList must keep the collection there, typed as
			// IEngineCollection<StateContainer>.
			args[1] = arg1;
			
			var methodInfo = TypeUtils.SelectBestMethodMatch(args.Select(arg => arg.Type).ToArray(), CandidateMethods);

			return Expression.Block(new[]{arg1}, assignment, ExpressionFactory.Call(methodInfo, args));
		}

		protected virtual IEnumerable<Expression> BuildArgumentList(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var functionInfo = (IFunctionEvalInfo)targetInfo;
			yield return compileContext.ContextExpr;
			var arg1 = ExpressionBuilder.BuildFunctionArgument(compileContext, functionInfo.Arguments[0], LogicInfoArgument.Member);
			yield return Expression.Convert(arg1, typeof(IEngineCollection<StateContainer>));
			yield return compileContext.ScopeExpr;
			yield return compileContext.FrameIdExpr;
			yield return compileContext.ValueStackExpr;
		}

		protected Expression CompileMemberExpression(IEvalInfo targetInfo, FunctionCompileContext compileContext, InstrumentationPayloadNames argumentName, Type resultType)
		{
			// Each delegate name takes the next ordinal from the delegate cache, so repeated
			// compiles for the same info type get distinct names.
			return compileContext.BuildAggregateFunctionDelegate(
				$"AggregateMemberFunctionLambda_{targetInfo.GetType().Name}_{compileContext.DelegateCache.GetNextDynamicMethodOrdinal()}",
				compileContext.ShouldInstrument_TraceEvaluateFunctionArgument,
				argumentName,
				cc => ExpressionBuilder.BuildFunctionArgument(cc, targetInfo).EnsureCastTo(resultType));
		}

		protected Expression CompileMemberExpression(IEvalInfo targetInfo, FunctionCompileContext compileContext, InstrumentationPayloadNames argumentName, Type fallbackType, Type[] supportedResultTypes)
		{
			return compileContext.BuildAggregateFunctionDelegate(
				$"AggregateMemberFunctionLambda_{targetInfo.GetType().Name}_{compileContext.DelegateCache.GetNextDynamicMethodOrdinal()}",
				compileContext.ShouldInstrument_TraceEvaluateFunctionArgument,
				argumentName,
				cc => EnsureCastToSupportedType(ExpressionBuilder.BuildFunctionArgument(cc, targetInfo), supportedResultTypes, fallbackType));
		}

		/// <summary>
		/// Fills CastStringToDecimal once, before any member of the class is used.
		/// </summary>
		static AggregateFunctionBase()
		{
			ImplicitCaster.TryGetCastDelegate(out CastStringToDecimal);
		}

		/// <summary>
		/// Example: with supported types int and decimal, an int passes unchanged, an int? is cast
		/// to int, and a string is cast to fallbackType.
		/// </summary>
		private static Expression EnsureCastToSupportedType(Expression expr, Type[] supportedTypes, Type fallbackType)
		{
			// A null supportedTypes list sends every expression straight to fallbackType.
			if (supportedTypes != null)
			{
				if (supportedTypes.Contains(expr.Type))
				{
					return expr;
				}
				if (TypeUtils.IsNullable(expr.Type))
				{
					var nonNullableType = GetNonNullableType(expr.Type);
					if (supportedTypes.Contains(nonNullableType))
					{
						return expr.EnsureCastTo(nonNullableType);
					}
				}
			}
			return expr.EnsureCastTo(fallbackType);
		}

		private static Type GetNonNullableType(Type type)
		{
			if (IsNullableType(type))
			{
				return type.GetGenericArguments()[0];
			}
			return type;
		}

		private static bool IsNullableType(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}
	}
}
