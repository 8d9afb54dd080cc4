/*
 * Compiles a table data-container reference into an expression tree. If the table is already known
 * at compile time, it is embedded as a constant. Otherwise the name expression is evaluated at run
 * time and passed to GetTableInfo through a cached MethodInfo. The resulting table info, with the
 * effective and created date expressions, goes to the session data provider.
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
	internal sealed class GetTableDataContainerFunction : GetDataContainerFunctionBase
	{
        public static class Expressions
        {
            static Expressions()
            {
                // Getting the method through a typed delegate ties the cached MethodInfo to
                // GetTableInfo's signature, so a signature change fails to compile instead of
                // failing at run time.
                _getTableInfoMethodInfo = ((Func<IRuleApplicationInfo, string, ITableInfo>)GetTableDataContainerFunction.GetTableInfo).Method;
            }

            public static Expression LookupTableInfo(FunctionCompileContext compileContext, Expression tableName)
            {
                // The generated call reads the rule application info from the compile context, so
                // the name is resolved against the running rule application.
                return ExpressionFactory.Call(_getTableInfoMethodInfo, compileContext.RuleAppInfoExpr, tableName);
            }

            private static readonly MethodInfo _getTableInfoMethodInfo;
        }

		public static readonly Guid FunctionId = Repository.Infos.FunctionIds._GetTableDataContainerFunction;
		public override Guid Id => FunctionId;

        protected override Expression MakeGetDataContainerExpression(FunctionCompileContext compileContext, IDataContainerEvalInfo evalInfo, Expression effectiveDateExpr, Expression createdDateExpr)
		{
			Expression tableInfoExpr;
			// A known source is embedded as a constant; otherwise the table name is evaluated and
			// resolved when the rule runs.
			if (evalInfo.SourceInfo != null)
			{
				tableInfoExpr = compileContext.RegisterConstant(evalInfo.SourceInfo);
			}
			else
			{
				Expression tableNameExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.SourceNameEval);
                tableInfoExpr = Expressions.LookupTableInfo(compileContext, tableNameExpr);
            }

            return RuleSessionDataProvider.Expressions.GetTable(compileContext, tableInfoExpr, effectiveDateExpr, createdDateExpr);
        }

		public static ITableInfo GetTableInfo(IRuleApplicationInfo ruleAppInfo, string tableName)
		{
            // The direct cast throws for an entry that is not a table; a missing name reaches the
            // null check instead.
            ITableInfo tableInfo = (ITableInfo) ruleAppInfo.DataInfos[tableName];
            if (tableInfo == null)
            {
                // The error carries the unresolved table name.
                throw EngineExceptionFactory.DataElementCouldNotBeResolved(tableName);
            }

            return tableInfo;
		}
	}
}
