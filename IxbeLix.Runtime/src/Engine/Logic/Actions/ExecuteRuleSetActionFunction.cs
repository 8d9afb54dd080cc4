/*
 * Compiles a rule-set action by building its Function_Result argument and returning TrueExpression
 * as the block's value.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal sealed class ExecuteRuleSetActionFunction : Function
    {
        public override Guid Id => FunctionId;

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var callInfo = (IExecuteRuleSetActionInfo)targetInfo;

            // The built argument runs for its effects; its value is discarded because the block
            // yields TrueExpression.
            return Expression.Block(ExpressionBuilder.BuildFunctionArgument(compileContext, callInfo.Action, LogicInfoArgument.Function_Result), TrueExpression);
        }

        private static readonly Guid FunctionId = FunctionIds.ExecuteRuleSetActionFunction;


    }
}
