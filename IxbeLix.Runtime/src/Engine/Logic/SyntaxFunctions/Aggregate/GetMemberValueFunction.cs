/*
 * Reads a value from a single collection member, optionally falling back to a default when the
 * member is null. The static constructor builds a table of generic Execute and ExecuteWithDefault
 * methods, each closed over a supported result type. BuildExpression compiles the arguments, lets
 * TypeUtils.SelectBestMethodMatch pick the entry whose parameters fit their types, and emits a
 * call to it. The value lambda runs against the member; the default lambda runs against the outer
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
	internal class GetMemberValueFunction : Function
	{
		#region Fields

		// ReSharper disable once RedundantNameQualifier
		public static System.Guid FunctionId = GetMemberValueFunctionBuilder.FunctionId;

		/// <summary>
		/// Only these result types get closed methods in the candidate table.
		/// </summary>
		private static readonly Type[] supportedTypes =
		{
			typeof(long), typeof(long?),
			typeof(decimal), typeof(decimal?),
			typeof(bool), typeof(bool?),
			typeof(DateTime), typeof(DateTime?),
			typeof(IxbeLix.Runtime.Date), typeof(IxbeLix.Runtime.Date?),
			typeof(string)
		};

		private static readonly MethodInfo[] _candidateMethodInfos;

		#endregion
		#region Properties

		public override System.Guid Id
		{
			get { return FunctionId; }
		}

		#endregion

		#region Initilaization
		/* --- Initialization --- */
		static GetMemberValueFunction()
		{
			// The first half holds ExecuteWithDefault<T> and the second half Execute<T>. With 11
			// types there are 22 entries: index 0 is ExecuteWithDefault<long> and index 11 is
			// Execute<long>.
			_candidateMethodInfos = new MethodInfo[supportedTypes.Length * 2];
			for (int i = 0; i < supportedTypes.Length; i++)
			{
				// The delegates over object serve only to obtain the generic definition, which is
				// then closed over the real type.
				_candidateMethodInfos[i] =
					new Func<StateContainer, StateContainer, DependencyScope, long, IValueStack, EvalResult<object>, EvalResult<object>, object>(ExecuteWithDefault<object>)
						.Method.GetGenericMethodDefinition()
						.MakeGenericMethod(supportedTypes[i]);
				_candidateMethodInfos[_candidateMethodInfos.Length / 2 + i] =
					new Func<StateContainer, StateContainer, DependencyScope, long, IValueStack, EvalResult<object>, object>(Execute<object>)
						.Method.GetGenericMethodDefinition()
						.MakeGenericMethod(supportedTypes[i]);
			}
		}
		#endregion

		#region Methods
		/* --- Methods --- */

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var argsArr = BuildArgumentList(targetInfo, compileContext).ToArray();

			// The list has seven entries when a default is given and six otherwise, matching the
			// parameter counts of ExecuteWithDefault and Execute.
			MethodInfo methodInfo = TypeUtils.SelectBestMethodMatch(
				argsArr.Select(arg => arg.Type).ToArray(),
				_candidateMethodInfos);
			
			return ExpressionFactory.Call(methodInfo, argsArr);
		}

		private IEnumerable<Expression> BuildArgumentList(Info targetInfo, FunctionCompileContext compileContext
		)
		{
			// Outer outer context argument
			yield return compileContext.ContextExpr;

			// Collection argument
			var funcInfo = (IFunctionEvalInfo)targetInfo;
			Expression colArgExpr = ExpressionBuilder.BuildFunctionArgument(
				compileContext, funcInfo.Arguments[0], LogicInfoArgument.SettableIndexableSystemValue);
			yield return colArgExpr;

			// Runtime arguments.
			yield return compileContext.ScopeExpr;
			yield return compileContext.FrameIdExpr;
			yield return compileContext.ValueStackExpr;

			// Value and default expressions are both cast to this type, so they form EvalResult
			// lambdas of the same TResult.
			Type returnType = TypeUtils.ToCLRType(funcInfo.Arguments[1].ResultDataType, true);
			
			// Each lambda name combines the info type with a fresh ordinal from the delegate
			// cache, so the generated names differ.
			yield return EvalResult.Expressions.NewEvalResult(
				compileContext,
				string.Format("GetMemberValueFunctionLambda_{0}_{1}", funcInfo.GetType().Name, compileContext.DelegateCache.GetNextDynamicMethodOrdinal()),
				true,
				cc => ExpressionBuilder.BuildFunctionArgument(cc, funcInfo.Arguments[1]).EnsureCastTo(returnType));

			// Only a three-argument call adds the default lambda, which leads to
			// ExecuteWithDefault.
			if (funcInfo.Arguments.Count == 3)
			{
				// Must account for default value in this overload.
				yield return EvalResult.Expressions.NewEvalResult(
					compileContext,
					string.Format("GetMemberDefaultValueFunctionLambda_{0}_{1}", funcInfo.GetType().Name,
					              compileContext.DelegateCache.GetNextDynamicMethodOrdinal()),
					true,
					cc => ExpressionBuilder.BuildFunctionArgument(cc, funcInfo.Arguments[2]).EnsureCastTo(returnType));
			}
		}
		
		public static TResult ExecuteWithDefault<TResult>(StateContainer outerContext, StateContainer member, DependencyScope scope, long frameId, IValueStack stack, EvalResult<TResult> getResultFunc, EvalResult<TResult> getDefaultFunc)
		{
			// A non-null member is evaluated by the value lambda. A null member evaluates the
			// default against outerContext instead, so the default never reads the missing member.
			if (member != null)
			{
				TResult result = getResultFunc.GetResult(member, scope, frameId, getResultFunc.OuterValueStack);
				return result;
			}
			TResult defaultResult = getDefaultFunc.GetResult(outerContext, scope, frameId, getDefaultFunc.OuterValueStack);
			return defaultResult;
		}

		public static TResult Execute<TResult>(StateContainer outerContext, StateContainer member, DependencyScope scope, long frameId, IValueStack stack, EvalResult<TResult> getResultFunc)
		{
			// Without a default, a missing member is an error rather than a default(T) result.
			if (member == null)
				throw EngineExceptionFactory.NoMatchingCollectionMemberFound();
			TResult result = getResultFunc.GetResult(member, scope, frameId, getResultFunc.OuterValueStack);
			return result;
		}
		#endregion
	}
}
