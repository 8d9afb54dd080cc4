/*
 * Turns a data-container function call into an expression tree in two stages. It first builds
 * optional effective-date and created-date expressions from the target info, then hands them to a
 * subclass that builds the actual retrieval. BuildExpression is sealed, so every subclass follows
 * that order and only supplies MakeGetDataContainerExpression.
 */
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
    internal abstract class GetDataContainerFunctionBase : Function
    {
        protected sealed override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            // The cast throws if the target info is not an IDataContainerEvalInfo.
            IDataContainerEvalInfo evalInfo = (IDataContainerEvalInfo)targetInfo;
            Expression effectiveDateExpr, createdDateExpr;
            PopulateVersionDateExpressions(compileContext, evalInfo, out effectiveDateExpr, out createdDateExpr);
            return MakeGetDataContainerExpression(compileContext, evalInfo, effectiveDateExpr, createdDateExpr);
        }

        protected abstract Expression MakeGetDataContainerExpression(FunctionCompileContext compileContext, IDataContainerEvalInfo evalInfo, Expression effectiveDateExpr, Expression createdDateExpr);

        /// <summary>
        /// Each out expression is assigned on both branches: a missing eval gives a
        /// DefaultValueExpression typed DateTime?, otherwise the eval is built and cast to
        /// DateTime?.
        /// </summary>
        private static void PopulateVersionDateExpressions(FunctionCompileContext compileContext, IDataContainerEvalInfo evalInfo, out Expression effectiveDateExpr, out Expression createdDateExpr)
        {
            if (evalInfo.EffectiveDateEval == null)
            {
                effectiveDateExpr = new DefaultValueExpression(typeof (System.Nullable<System.DateTime>));
            }
            else
            {
                effectiveDateExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.EffectiveDateEval).EnsureCastToNullableDateTime();
            }

            if (evalInfo.CreatedDateEval == null)
            {
                createdDateExpr = new DefaultValueExpression(typeof (System.Nullable<System.DateTime>));
            }
            else
            {
                createdDateExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.CreatedDateEval).EnsureCastToNullableDateTime();
            }
        }
    }
}
