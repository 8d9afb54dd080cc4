/*
 * Builds the expression that fetches a SQL query data container. The query info is either a
 * compile-time constant or looked up by name when the rule runs, and it is passed with the date
 * expressions to the session data provider.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class GetSqlQueryListDataContainerFunction : GetDataContainerFunctionBase
	{
		public static readonly Guid FunctionId = Repository.Infos.FunctionIds._GetSqlQueryDataContainerFunction;
		public override Guid Id => FunctionId;

        protected override Expression MakeGetDataContainerExpression(FunctionCompileContext compileContext, IDataContainerEvalInfo evalInfo, Expression effectiveDateExpr, Expression createdDateExpr)
		{
			Expression queryInfoExpr;
			// A known SourceInfo is registered as a constant; otherwise a call to GetQueryInfo is
			// emitted, so an unresolvable name fails only at run time.
			if (evalInfo.SourceInfo != null)
			{
				queryInfoExpr = compileContext.RegisterConstant(evalInfo.SourceInfo);
			}
			else
			{
				Expression queryNameExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.SourceNameEval);
                queryInfoExpr = Expressions.GetSqlQueryInfo(compileContext.RuleAppInfoExpr, queryNameExpr);
            }

            return RuleSessionDataProvider.Expressions.GetSqlQuery(compileContext, queryInfoExpr, effectiveDateExpr, createdDateExpr);
        }

        /// <summary>
        /// Invoked from compiled expressions through the cached MethodInfo. A lookup result that is
        /// not an ISqlQueryInfo makes the cast throw, and a null result raises
        /// DataElementCouldNotBeResolved.
        /// </summary>
        public static ISqlQueryInfo GetQueryInfo(IRuleApplicationInfo ruleAppInfo, string queryName)
        {
            ISqlQueryInfo queryInfo = (ISqlQueryInfo)ruleAppInfo.DataInfos[queryName];
            if (queryInfo == null)
            {
                throw EngineExceptionFactory.DataElementCouldNotBeResolved(queryName);
            }

            return queryInfo;
        }

        private static class Expressions
        {
            static Expressions()
            {
                // Converting to a delegate binds GetQueryInfo's MethodInfo by compile-checked
                // reference instead of by string name.
                _getQueryInfoMethodInfo = ((Func<IRuleApplicationInfo, string, ISqlQueryInfo>) GetSqlQueryListDataContainerFunction.GetQueryInfo).Method;
            }

            public static Expression GetSqlQueryInfo(Expression ruleAppInfo, Expression name)
            {
                return ExpressionFactory.Call(_getQueryInfoMethodInfo, ruleAppInfo, name);
            }

            private static readonly MethodInfo _getQueryInfoMethodInfo;
        }
    }
}
