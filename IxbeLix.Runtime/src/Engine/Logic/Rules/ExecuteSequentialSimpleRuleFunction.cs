/*
 * Compiles a sequential simple rule into a conditional: if the condition holds, every child logic
 * runs in order and the value is true; otherwise nothing runs and the value is false.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Rules
{
    internal class ExecuteSequentialSimpleRuleFunction : Function
    {
        public static Guid FunctionId = FunctionIds.Seq_SimpleRuleFunction;
        public override Guid Id { get { return FunctionId; } }
        
        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var ruleInfo = (ISimpleRuleInfo) targetInfo;

            Expression condition = ExpressionBuilder.BuildConditionalRule(compileContext, ruleInfo, ruleInfo.ConditionEval).EnsureCastToBool();

            // When child logic values are stored, the condition is evaluated once into a variable,
            // stored on the rule's executable element and then reused as the test.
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
            
            locals.Add(TrueExpression);

            // Metric recording wraps the condition after the optional storing step, so it covers
            // that whole block.
            condition = RecordMetricRuleValue(compileContext, ruleInfo, condition);

            // locals always holds at least the trailing true, so with no children the then branch
            // is just true.
            Expression then = locals.Count > 1
                ? Expression.Block(locals)
                : locals.Count == 1 ? locals[0] : Expression.Empty();

            return Expression.Condition(condition, then, FalseExpression);
        }
    }
}
