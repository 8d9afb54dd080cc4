/*
 * Compiles an exclusive rule into one expression block that tests its conditions in declared order
 * and runs only the first branch whose condition holds, falling back to the otherwise branch when
 * none does. A keepGoing variable starts true and is cleared once a branch runs, which stops later
 * tests. Each branch writes true to its own state element when taken, and each condition writes
 * false when passed over. The block's value is true when a condition branch ran, and false when
 * the otherwise branch ran or nothing matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Rules
{
    internal sealed class ExecuteSequentialExclusiveRuleFunction : Function
    {
        public static Guid FunctionId = FunctionIds.Seq_ExclusiveRuleFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var exclusiveRuleInfo = (IExclusiveRuleInfo) targetInfo;

            List<Expression> expressions;

            Expression isTrue = TrueExpression;

            // First build a list of conditions, optionally including the otherwise
            List<ILogicInfo> conditionsAndOtherwise = exclusiveRuleInfo.Conditions.Cast<ILogicInfo>().ToList();
            if (exclusiveRuleInfo.OtherwiseLogic != null)
            {
                conditionsAndOtherwise.Add(exclusiveRuleInfo.OtherwiseLogic);
            }
            
            // Holds the rule's result: it starts true and is set false only by the otherwise
            // branch or by the no-match check at the end.
            var anyResult = Expression.Variable(typeof(bool), "exclusiveRuleValue");
            
            expressions = new List<Expression>();

            if (compileContext.ShouldInstrument_ExecutionMessages && exclusiveRuleInfo.ShowInExecutionLog)
            {
                expressions.Add(RuleEngine.Expressions.Instrument_LogExecuteRuleElement(compileContext, compileContext.ContextExpr, exclusiveRuleInfo));
            }

            expressions.Add(Expression.Assign(anyResult, TrueExpression));

            // Builds a write of a constant to the info's state element; when execution logging is
            // on, the value first passes through a variable handed to the log call.
            Func<IValueInfo, bool, Expression> setLogicResult = (info, value) =>
            {
                Expression valueExpr = Expression.Constant(value);
                if (compileContext.ShouldInstrument_ExecutionMessages && exclusiveRuleInfo.ShowInExecutionLog)
                {
                    var variable = Expression.Variable(typeof(bool));
                    valueExpr = Expression.Block(new[] { variable },
                        Expression.Assign(variable, valueExpr),
                        RuleEngine.Expressions.Instrument_LogExecuteRuleElementWithValue(compileContext, compileContext.ContextExpr, info, variable));
                }
                
                return StateElementExpressions.SetValue(compileContext, StateContainer.Expressions.GetElement(compileContext.ContextExpr, info.ElementOrdinal), valueExpr);
            };

            var keepGoingVar = Expression.Variable(typeof(bool), "keepGoing");
            var keepGoingDefault = Expression.Assign(keepGoingVar, TrueExpression);
            expressions.Add(keepGoingDefault);
            for (int index = 0; index < conditionsAndOtherwise.Count; index++)
            {
                var logicInfo = conditionsAndOtherwise[index];
                var logicExpr = RuleEngine.Expressions.Execute(compileContext, logicInfo);
                Expression testExpr;
                // ifTrueExpr writes false, for a branch passed over, and ifFalseExpr writes true,
                // for the branch taken.
                Expression ifTrueExpr = setLogicResult(logicInfo, false);
                Expression ifFalseExpr = setLogicResult(logicInfo, true);
                var assignKeepGoing = Expression.Assign(keepGoingVar, FalseExpression);
                if (logicInfo is IExclusiveRuleConditionInfo)
                {
                    var conditionExpr = ExpressionBuilder.BuildExclusiveRuleCondition(compileContext, (IExclusiveRuleConditionInfo) logicInfo);
                    // AndAlso skips evaluating a condition once keepGoing is false, and the metric
                    // records this combined value. Example with conditions A, B, C where only B
                    // holds: A writes false, B writes true, clears keepGoing and runs, and C is
                    // not evaluated and writes false.
                    var conditionAndKeepGoing = Expression.AndAlso(Expression.Equal(keepGoingVar, isTrue), conditionExpr);
                    testExpr = Expression.Condition(RecordMetricRuleValue(compileContext, logicInfo, conditionAndKeepGoing),
                        Expression.Block(assignKeepGoing, ifFalseExpr, logicExpr), ifTrueExpr);
                }
                else
                {
                    var elseConditionExpr = Expression.Equal(keepGoingVar, isTrue);
                    // The otherwise branch runs only while keepGoing is still true, writing true
                    // and setting the result false. If a condition branch already ran it does
                    // nothing, and its element is not written.
                    testExpr = Expression.Condition(elseConditionExpr, Expression.Block(ifFalseExpr, logicExpr, Expression.Assign(anyResult, FalseExpression)), new DefaultValueExpression(typeof(bool)));
                }

                expressions.Add(testExpr);
            }

            if (exclusiveRuleInfo.OtherwiseLogic == null)
            {
                // This wasn't an exclusive "otherwise", so if none of the conditions has been satisfied, 
                // then bail out (and return false)
                var testExpr = Expression.Condition(Expression.Equal(keepGoingVar, isTrue), Expression.Assign(anyResult, FalseExpression), new DefaultValueExpression(typeof(bool)));
                expressions.Add(testExpr);
            }

            // The outer block scopes both variables and yields anyResult as its value.
            return Expression.Block(new[] {anyResult, keepGoingVar}, Expression.Block(expressions), anyResult);
        }
    }
}
