using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.Rules
{
    /// <summary>
    /// Runs an optimized exclusive rule: its inner logic (the rule value and the first condition,
    /// whose Else branch chains the next conditions and the otherwise rules) runs in order, so only
    /// the first condition that holds runs its Then logic.
    /// </summary>
    internal class ExecuteOptimizedExclusiveRuleFunction : Function
    {
        public static Guid FunctionId = FunctionIds.OptimizedExclusiveRuleFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var exclusiveRuleInfo = (IOptimizedExclusiveRuleInfo) targetInfo;
            var expressions = new List<Expression>();
            foreach (var logic in exclusiveRuleInfo.InnerLogic)
            {
                expressions.Add(RuleEngine.Expressions.Execute(compileContext, logic));
            }

            // Always yields true once the inner logic has run; the branch taken is held by the
            // exclusive rule value.
            expressions.Add(TrueExpression);
            return Expression.Block(expressions);
        }
    }
}
