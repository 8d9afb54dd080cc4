/*
 * Builds the compiled expression that fetches a value list as a data container, for use by the
 * shared get-data-container base. The value list's definition is either embedded as a compile-time
 * constant or resolved by name at run time through GetValueListInfo. Any pass-through query
 * parameters are evaluated and packed into an array. The definition, the effective and created
 * dates, and the parameter array are then handed to the rule session's data provider, which does
 * the actual retrieval.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using Expr = System.Linq.Expressions.Expression;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class GetValueListDataContainerFunction : GetDataContainerFunctionBase
	{
		public static readonly Guid FunctionId = FunctionIds._GetValueListDataContainerFunction;

		public override Guid Id { get { return FunctionId; } }

		protected override Expression MakeGetDataContainerExpression(FunctionCompileContext compileContext, IDataContainerEvalInfo evalInfo, Expr effectiveDateExpr, Expr createdDateExpr)
		{
			Expr passThruQueryParameters;
			// A null or empty parameter collection takes the else branch, which passes a typed
			// null array rather than an empty one.
			if (evalInfo.PassThroughParameters != null && evalInfo.PassThroughParameters.Count > 0)
			{
				// Each pair becomes a PassThruQueryParameter built from its literal name and its
				// value expression, compiled in the same context as the rest of the function.
				var passThruQueryParametersExpressions = evalInfo.PassThroughParameters.Select(infoPair => Expressions.NewPassThruQueryParameter(infoPair.Name, ExpressionBuilder.BuildFunctionArgument(compileContext, infoPair.ValueEvalInfo)));
				passThruQueryParameters = Expr.NewArrayInit(typeof (PassThruQueryParameter), passThruQueryParametersExpressions);
			}
			else
				passThruQueryParameters = Expr.Default(typeof (PassThruQueryParameter[]));

			Expr dsInfoExpr;
			// A known SourceInfo is embedded as a constant, so no lookup happens at run time.
			// Otherwise the list name is itself an expression, and it is resolved on every
			// evaluation.
			if (evalInfo.SourceInfo != null)
			{
				dsInfoExpr = compileContext.RegisterConstant(evalInfo.SourceInfo);
			}
			else
			{
				var nameExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.SourceNameEval);
				dsInfoExpr = Expressions.GetSourceInfo(compileContext, nameExpr);
			}

			// The cast makes both branches above present the same static array type to the
			// provider call.
			var result = RuleSessionDataProvider.Expressions.GetValueList(compileContext, dsInfoExpr, effectiveDateExpr, createdDateExpr, passThruQueryParameters.EnsureCastTo(typeof (PassThruQueryParameter[])));
			return result;
		}

		/// <summary>
		/// Called from compiled code through the reflected MethodInfo below. A null entry for the
		/// name raises the data-element-not-resolved error, and an entry of another info type fails
		/// the cast.
		/// </summary>
		public static IValueListInfo GetValueListInfo(IRuleApplicationInfo ruleAppInfo, string listName)
		{
			var vl = (IValueListInfo) ruleAppInfo.DataInfos[listName];
			if (vl == null)
				throw EngineExceptionFactory.DataElementCouldNotBeResolved(listName);
			return vl;
		}

		private static class Expressions
		{
			private static readonly System.Reflection.ConstructorInfo _passThruQueryParameterConstructorInfo;
			private static readonly System.Reflection.MethodInfo _getValueListInfoMethodInfo;

			static Expressions()
			{
				_passThruQueryParameterConstructorInfo = typeof (PassThruQueryParameter).GetConstructor(new Type[] {typeof (string), typeof (object)});
				// Taking the MethodInfo from a typed delegate ties it to GetValueListInfo's exact
				// signature, so a signature change breaks the build here instead of failing at run
				// time.
				_getValueListInfoMethodInfo = ((Func<IRuleApplicationInfo, string, IValueListInfo>) GetValueListInfo).Method;
			}

			public static Expr NewPassThruQueryParameter(string name, Expr value)
			{
				// The value is boxed to object to match the constructor's (string, object)
				// parameters.
				return Expr.New(_passThruQueryParameterConstructorInfo, Expr.Constant(name, typeof (string)), BindingUtils.EnsureObjectResult(value));
			}

			public static Expr GetSourceInfo(FunctionCompileContext compileContext, Expr listName)
			{
				return ExpressionFactory.Call(_getValueListInfoMethodInfo, compileContext.RuleAppInfoExpr, listName);
			}
		}
	}
}
