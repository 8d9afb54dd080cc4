/*
 * Builds the compiled expression that fetches an XPath query result as a data container, for the
 * shared get-data-container base. The query definition is embedded as a constant when known at
 * compile time. Otherwise it is looked up by name at run time through GetQueryInfo. It is then
 * passed with the effective and created dates to the rule session's data provider.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using Expr = System.Linq.Expressions.Expression;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class GetXPathQueryListDataContainerFunction : GetDataContainerFunctionBase
	{
		public static readonly Guid FunctionId = FunctionIds._GetXPathQueryDataContainerFunction;

		public override Guid Id { get { return FunctionId; } }

		protected override Expression MakeGetDataContainerExpression(FunctionCompileContext compileContext, IDataContainerEvalInfo evalInfo, Expr effectiveDateExpr, Expr createdDateExpr)
		{
			Expr queryInfoExpr;
			// A constant avoids a dictionary lookup on every evaluation. The by-name path
			// evaluates SourceNameEval each time, so the name may vary at run time.
			if (evalInfo.SourceInfo != null)
			{
				queryInfoExpr = compileContext.RegisterConstant(evalInfo.SourceInfo);
			}
			else
			{
				Expr queryNameExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.SourceNameEval);
				queryInfoExpr = Expressions.GetXPathQueryInfo(compileContext, queryNameExpr);
			}

			return RuleSessionDataProvider.Expressions.GetXPathQuery(compileContext, queryInfoExpr, effectiveDateExpr, createdDateExpr);
		}

		/// <summary>
		/// A null entry raises the data-element-not-resolved error. An entry that is not an
		/// IXPathQueryInfo fails the cast with an invalid cast exception.
		/// </summary>
		public static IXPathQueryInfo GetQueryInfo(IRuleApplicationInfo ruleAppInfo, string queryName)
		{
			var queryInfo = (IXPathQueryInfo)ruleAppInfo.DataInfos[queryName];
			if (queryInfo == null)
				throw EngineExceptionFactory.DataElementCouldNotBeResolved(queryName);
			return queryInfo;
		}

		private static class Expressions
		{
			private static readonly System.Reflection.MethodInfo _getXPathQueryInfoMethodInfo;

			static Expressions()
			{
				// The delegate cast binds the MethodInfo to GetQueryInfo's exact signature, which
				// the compiled call relies on.
				_getXPathQueryInfoMethodInfo = ((Func<IRuleApplicationInfo, string, IXPathQueryInfo>) GetQueryInfo).Method;
			}

			public static Expr GetXPathQueryInfo(FunctionCompileContext compileContext, Expr queryName)
			{
				return ExpressionFactory.Call(_getXPathQueryInfoMethodInfo, compileContext.RuleAppInfoExpr, queryName);
			}
		}
	}
}
