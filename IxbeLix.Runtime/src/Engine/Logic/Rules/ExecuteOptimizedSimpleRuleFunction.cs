/*
 * Compiles an optimized simple rule into a call to ExecuteOptimized, passing the condition, the
 * then branch and the else branch as three separately compiled EvalResult delegates. At run time
 * the new condition result is compared with the one stored in the rule's state element, and an
 * unchanged result is returned without running either branch. On a change, and only if
 * ChildrenCanOwnDependencies is set, the new result is stored and Retract undoes each child of the
 * branch taken before. The branch for the new result then runs. Retract recurses through nested
 * optimized rules, clearing values, dependencies and agenda entries.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace IxbeLix.Runtime.Engine.Logic.Rules
{
    internal class ExecuteOptimizedSimpleRuleFunction : Function
    {
        public static Guid FunctionId = FunctionIds.OptimizedRuleFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var ruleInfo = (IOptimizedRuleInfo) targetInfo;
            Func<FunctionCompileContext, Expression> getConditionValueExpr = cc => RecordMetricRuleValue(compileContext, ruleInfo, ExpressionBuilder.BuildConditionalRule(cc, ruleInfo, ruleInfo.ConditionEval).EnsureCastToBool());

            Func<FunctionCompileContext, Expression> getThenLogicExpr = cc =>
            {
                var expressions = new List<Expression>();
                // Then children run in declared order, and the trailing TrueExpression makes the
                // block's value true, which ExecuteOptimized returns for a true condition.
                foreach (var logic in ruleInfo.ThenLogic)
                {
                    expressions.Add(RuleEngine.Expressions.Execute(cc, logic));
                }

                expressions.Add(TrueExpression);
                return Expression.Block(expressions);
            };

            Func<FunctionCompileContext, Expression> getInnerElseBlock = cc =>
            {
                var elseExpressions = ruleInfo.ElseLogic.Select(logic => RuleEngine.Expressions.Execute(cc, logic)).ToList();
                elseExpressions.Add(FalseExpression);
                return Expression.Block(elseExpressions);
            };
            Func<FunctionCompileContext, Expression> getElseLogicExpr = cc =>
            {
                // The plain else block is used when the rule has no enclosing exclusive rule, or
                // when one of its else children is itself an optimized rule under the same
                // exclusive rule. Only otherwise is it wrapped by InstrumentFunctionArgument with
                // the ExclusiveRuleSkipReason argument of that exclusive rule.
                if (ruleInfo.UnderExclusiveRule == null || ruleInfo.ElseLogic.FirstOrDefault(elseLogic => elseLogic is IOptimizedRuleInfo && ((IOptimizedRuleInfo) elseLogic).UnderExclusiveRule == ruleInfo.UnderExclusiveRule) != null)
                {
                    return getInnerElseBlock(cc);
                }

                return ExpressionBuilder.InstrumentFunctionArgument(cc, ruleInfo.UnderExclusiveRule, LogicInfoArgument.ExclusiveRuleSkipReason, getInnerElseBlock);
            };
            // Each lambda name joins the rule name with an ordinal from
            // GetNextDynamicMethodOrdinal; for a rule named R and ordinal 7 the condition lambda
            // is ExecuteOptimizedRuleConditionLambda_R_7.
            Expression conditionExpr = EvalResult.Expressions.NewEvalResult(compileContext, $"ExecuteOptimizedRuleConditionLambda_{ruleInfo.Name}_{compileContext.DelegateCache.GetNextDynamicMethodOrdinal()}", true, getConditionValueExpr);
            Expression thenExpr = EvalResult.Expressions.NewEvalResult(compileContext, $"ExecuteOptimizedRuleThenLambda_{ruleInfo.Name}_{compileContext.DelegateCache.GetNextDynamicMethodOrdinal()}", true, getThenLogicExpr);
            Expression elseExpr = EvalResult.Expressions.NewEvalResult(compileContext, $"ExecuteOptimizedRuleElseLambda_{ruleInfo.Name}_{compileContext.DelegateCache.GetNextDynamicMethodOrdinal()}", true, getElseLogicExpr);

            return Expressions.ExecuteOptimizedSimpleRule(compileContext, compileContext.ContextExpr, ruleInfo, conditionExpr, thenExpr, elseExpr);
        }

        /// <summary>
        /// Reads the stored result, evaluates the condition, returns early if they match,
        /// optionally retracts the old branch, then returns the new branch's result: true from the
        /// then block, false from the else block.
        /// </summary>
        public static bool ExecuteOptimized(StateContainer container, IOptimizedRuleInfo optimizedRuleInfo, EvalResult<bool> getConditionValue, EvalResult<bool> thenLogic,
            EvalResult<bool> elseLogic, DependencyScope scope, long frameId, IValueStack stack)
        {
            DependencyScope noDepsScope = scope.CreateNoDepsScope();

            // A null stored value never equals the new result, so that case always falls through
            // to running a branch.
            bool? prevConditionResult = (bool?) container.GetElement(optimizedRuleInfo).GetValue(noDepsScope, frameId, stack);
            bool conditionResult = getConditionValue.GetResult(container, scope, frameId, getConditionValue.OuterValueStack);

            if (prevConditionResult == conditionResult)
            {
                return conditionResult;
            }

            // Only here is the new result stored and the previous branch retracted; without this
            // flag both steps are skipped and only the new branch runs.
            if (optimizedRuleInfo.ChildrenCanOwnDependencies)
            {
                container.GetElement(optimizedRuleInfo).SetValue(conditionResult, scope, frameId, stack);

                // A stored true retracts each then child, a stored false retracts each else child,
                // and null retracts nothing.
                if (prevConditionResult == true)
                {
                    foreach (ILogicInfo info in optimizedRuleInfo.ThenLogic)
                    {
                        Retract(container, info, scope, frameId, stack);
                    }
                }
                else if (prevConditionResult == false)
                {
                    foreach (ILogicInfo info in optimizedRuleInfo.ElseLogic)
                    {
                        Retract(container, info, scope, frameId, stack);
                    }
                }
            }

            if (conditionResult)
            {
                return thenLogic.GetResult(container, scope, frameId, thenLogic.OuterValueStack);
            }

            // When the else branch halts the rule set or the engine, the exception is tagged with
            // IntermediateResult false, the value this path would have returned, and rethrown with
            // its stack intact.
            try
            {
                return elseLogic.GetResult(container, scope, frameId, elseLogic.OuterValueStack);
            }
            catch (HaltRuleSetException e)
            {
                e.IntermediateResult = false;
                throw;
            }
            catch (HaltEngineException e)
            {
                e.IntermediateResult = false;
                throw;
            }
        }

        /// <summary>
        /// Undoes one logic element whose branch is no longer taken, recursing into nested
        /// optimized rules so that a whole subtree is reset.
        /// </summary>
        public static void Retract(StateContainer container, ILogicInfo logicInfo, DependencyScope scope, long frameId, IValueStack stack)
        {
            Lazy<IStateElement> logicInfoStateElement = new Lazy<IStateElement>(() => container.GetElement(logicInfo));
            Action<IValueInfo> autoRetractValueInfo = valueInfo => scope.Engine.DelegateCache.GetExecuteElementDelegate(((ISupportAutoRetract)valueInfo).RetractionLogic, scope.Engine)(container, scope, frameId, stack);

            DependencyScope noDepsScope = scope.CreateNoDepsScope();
            IOptimizedRuleInfo optimizedRuleInfo = logicInfo as IOptimizedRuleInfo;
            if (optimizedRuleInfo != null)
            {
                if (optimizedRuleInfo.ChildrenCanOwnDependencies)
                {
                    bool? prevConditionResult = (bool?) container.GetElement(optimizedRuleInfo).GetValue(noDepsScope, frameId, stack);

                    // Children that own dependencies are retracted recursively from the branch the
                    // stored result selects: true picks ThenLogic, while false or null picks
                    // ElseLogic.
                    foreach (ILogicInfo info in prevConditionResult == true ? optimizedRuleInfo.ThenLogic : optimizedRuleInfo.ElseLogic)
                    {
                        Retract(container, info, scope, frameId, stack);
                    }
                }
                else
                {
                    // Otherwise each pending retractable action recorded for this rule's element
                    // has its retraction logic run. The set is then replaced by an empty one, so
                    // those actions are not retracted again.
                    IEnumerable<IStateElement> retractableActions = scope.Engine.SessionState.GetPendingRetractableActions(logicInfoStateElement.Value);

                    foreach (var action in retractableActions)
                    {
                        var valueInfo = action.ElementInfo;
                        autoRetractValueInfo(valueInfo);
                    }

                    scope.Engine.SessionState.SetPendingRetractableActions(logicInfoStateElement.Value, new HashSet<IStateElement>());
                }
            }
            else
            {
                var ruleInfo = logicInfo as ISupportAutoRetract;

                // Auto-retractable logic runs its own retraction and leaves the agenda, returning
                // before the value and dependency reset below.
                if (ruleInfo != null && ruleInfo.IsAutoRetractable)
                {
                    autoRetractValueInfo(logicInfo);

                    scope.Engine.SessionState.RemoveFromAgenda((IExecutableElement) logicInfoStateElement.Value);
                    return;
                }
            }

            // Optimized rules and logic that is not auto-retractable get a null value and an empty
            // dependency list.
            container.GetElement(logicInfo).SetValue(null, noDepsScope, frameId, stack);
            ((IExecutableElement) logicInfoStateElement.Value).PersistDependencies(new List<IStateElement>(), false, scope, frameId, stack);
            // Persisting marks the element current; it is marked dirty again so it runs when its
            // branch is taken again (a current dependency owner is skipped by CanExecute).
            logicInfoStateElement.Value.IsDirty = true;

            scope.Engine.SessionState.RemoveFromAgenda((IExecutableElement) logicInfoStateElement.Value);
        }

        private static class Expressions
        {
            private static readonly MethodInfo _getExecuteOptimizedMethodInfo;

            /// <summary>
            /// The MethodInfo is taken once from a typed delegate, so its signature is checked
            /// against ExecuteOptimized at compile time.
            /// </summary>
            static Expressions()
            {
                _getExecuteOptimizedMethodInfo = new Func<StateContainer, IOptimizedRuleInfo, EvalResult<bool>, EvalResult<bool>, EvalResult<bool>, DependencyScope, long, IValueStack, bool>(ExecuteOptimized).Method;
            }
            public static Expression ExecuteOptimizedSimpleRule(FunctionCompileContext compileContext, Expression container, IOptimizedRuleInfo ruleInfo, Expression getConditionValue, Expression thenLogic, Expression elseLogic)
            {
                // Arguments must follow ExecuteOptimized's parameter order: container, rule,
                // condition, then, else, scope, frame id, value stack.
                return ExpressionFactory.Call(_getExecuteOptimizedMethodInfo, container, compileContext.RegisterConstant(ruleInfo), getConditionValue, thenLogic, elseLogic, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }
        }
    }
}
