/*
 * Compiles the body of one condition branch of a sequential exclusive rule: each child logic is
 * executed in declared order, and the block's value is the constant true. No condition is tested
 * here.
 */
using IxbeLix.Repository;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.Rules
{
    internal class ExecuteSequentialExclusiveRuleConditionFunction : Function
    {
        public static Guid FunctionId = FunctionIds.Seq_ExclusiveRuleConditionFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var conditionInfo = (IExclusiveRuleConditionInfo) targetInfo;
            var expressions = new List<Expression>();
            foreach (var logic in conditionInfo.ChildLogic)
            {
                expressions.Add(RuleEngine.Expressions.Execute(compileContext, logic));
            }
            // The trailing true also gives a branch with no children a valid, non-empty block.
            expressions.Add(TrueExpression);
            return Expression.Block(expressions);
        }
    }
}
