/*
 * Compiles a set-ruleset-activation action in one of two forms, chosen by SetActivationByInstance.
 * The instance form evaluates the target ruleset instance at run time and activates that instance.
 * The named form takes the ruleset from the info: its AuthoringElementPath constant is
 * instrumented and placed ahead of the activation call. Both forms pass the instrumented
 * SetIsActiveTo constant and end with the true result.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions {
  using System;
  using System.Linq.Expressions;
  using IxbeLix.Runtime.Engine.Compiler;
  using IxbeLix.Repository.Infos;

  internal class ActivateRuleSetActionFunction : Function {
    public static Guid FunctionId = FunctionIds.SetRulesetActivationActionFunction;

    public override Guid Id => FunctionId;

    protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
      var activateRuleSetAction = (ISetRulesetActivationActionInfo)targetInfo;
      var activatedExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, activateRuleSetAction, LogicInfoArgument.SetIsActiveTo, Expression.Constant(activateRuleSetAction.SetIsActiveToValue));

      if (activateRuleSetAction.SetActivationByInstance) {
        var instanceExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, activateRuleSetAction.TargetRuleSetInstanceEvalInfo, LogicInfoArgument.TargetEvaluation);
        return Expression.Block(
                IxbeLix.Runtime.Engine.State.SessionState.Expressions.ActivateRuleSetInstance(compileContext, instanceExpr, activatedExpr),
                TrueExpression);
      }
      // This path expression sits in the block only for its instrumentation; ActivateRuleSet below
      // receives TargetRulesetInfo itself, not this value.
      var targetRuleSetNameExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, activateRuleSetAction.TargetRulesetInfo, LogicInfoArgument.TargetEvaluation, Expression.Constant(activateRuleSetAction.TargetRulesetInfo.AuthoringElementPath));
      var activateRuleSetActionExpr = IxbeLix.Runtime.Engine.State.SessionState.Expressions.ActivateRuleSet(compileContext, activateRuleSetAction.TargetRulesetInfo, activatedExpr);

      return Expression.Block(
        targetRuleSetNameExpr,
        activateRuleSetActionExpr,
        TrueExpression);
    }
  }
}
