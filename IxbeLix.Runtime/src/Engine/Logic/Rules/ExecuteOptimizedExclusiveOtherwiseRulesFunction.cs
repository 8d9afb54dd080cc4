using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.Rules
{
    /// <summary>
    /// Runs the otherwise rules of an optimized exclusive rule in order; it is reached only from the
    /// Else branch of the last condition, so the choice to run it is made by the conditions.
    /// </summary>
    internal class ExecuteOptimizedExclusiveOtherwiseRulesFunction : Function
    {
        public static Guid FunctionId = FunctionIds.OptimizedExclusiveOtherwiseRulesContainerFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var otherwiseInfo = (IOptimizedExclusiveOtherwiseRulesInfo) targetInfo;
            var expressions = new List<Expression>();
            foreach (var logic in otherwiseInfo.InnerLogic)
            {
                expressions.Add(RuleEngine.Expressions.Execute(compileContext, logic));
            }

            // Always yields true once the children have run.
            expressions.Add(TrueExpression);
            return Expression.Block(expressions);
        }
    }
}
