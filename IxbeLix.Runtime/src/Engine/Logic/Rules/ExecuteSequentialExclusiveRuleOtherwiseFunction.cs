/*
 * Compiles the body of the otherwise branch of a sequential exclusive rule: every child logic runs
 * in declared order, and the block evaluates to true.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.Rules
{
    internal class ExecuteSequentialExclusiveRuleOtherwiseFunction : Function
    {
        public static Guid FunctionId = FunctionIds.Seq_ExclusiveRuleOtherwiseFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var otherwiseInfo = (IExclusiveRuleOtherwiseInfo) targetInfo;
            var expressions = new List<Expression>();
            foreach (var logic in otherwiseInfo.ChildLogic)
            {
                expressions.Add(RuleEngine.Expressions.Execute(compileContext, logic));
            }

            // With no children the block holds only this true, which still makes it a valid
            // non-empty block.
            expressions.Add(TrueExpression);
            return Expression.Block(expressions);
        }
    }
}
