/*
 * Compiles a while rule into a loop that tests the condition before each pass, runs every child
 * logic in order while it holds, and jumps out once it is false. The rule's value is always false.
 */
using IxbeLix.Repository;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Rules
{
    internal class ExecuteWhileRuleFunction : Function
    {
        public static Guid FunctionId = FunctionIds.WhileRuleFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var ruleInfo = (IWhileRuleInfo) targetInfo;
            
            Expression condition = ExpressionBuilder.BuildConditionalRule(compileContext, ruleInfo, ruleInfo.ConditionEvalInfo).EnsureCastToBool();

            // As for simple rules, when child logic values are stored, each condition evaluation
            // is saved on the rule's executable element before its result is used.
            if (compileContext.StoreChildLogicValues)
            {
                var conditionResultVariable = Expression.Variable(typeof(bool));
                var assignConditionReuslt = Expression.Assign(conditionResultVariable, condition);
                var elementExpr = Expression.Convert(StateContainer.Expressions.GetElement(compileContext.ContextExpr, ruleInfo.ElementOrdinal), typeof(IExecutableElement));
                var storeConditionResultExpr = ExecutableElementExpressions.StoreConditionResult(compileContext, elementExpr, conditionResultVariable);

                condition = Expression.Block(new[] {conditionResultVariable}, assignConditionReuslt, storeConditionResultExpr, conditionResultVariable);
            }

            var locals = new List<Expression>();
            foreach (var logic in ruleInfo.ChildLogic)
            {
                locals.Add(RuleEngine.Expressions.Execute(compileContext, logic));
            }

            var breakLabel = Expression.Label("afterWhileLoop");

            // The loop ends only through the goto to afterWhileLoop when the condition is false,
            // or by an exception; the FalseExpression after the label becomes the block's value.
            return Expression.Block(Expression.Loop(Expression.IfThenElse(condition, Expression.Block(locals), Expression.Goto(breakLabel))), Expression.Label(breakLabel),
                FalseExpression);

        }
    }
}
