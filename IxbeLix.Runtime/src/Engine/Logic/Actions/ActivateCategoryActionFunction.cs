/*
 * Compiles a set-category-activation action into an expression that sets the active flag of a
 * named category in session state. The category name and the new flag value are constants taken
 * from the action info, and each goes through argument instrumentation before it reaches the state
 * call.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions
{
  using System;
  using System.Linq.Expressions;
  using IxbeLix.Runtime.Engine.Compiler;
  using IxbeLix.Repository.Infos;

  internal class ActivateCategoryActionFunction : Function
  {
    public static Guid FunctionId = FunctionIds.SetCategoryActivationActionFunction;

    public override Guid Id => FunctionId;

    protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
    {
      var activateCategoryAction = (ISetCategoryActivationActionInfo)targetInfo;
      var categoryNameExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, activateCategoryAction, LogicInfoArgument.CategoryName, Expression.Constant(activateCategoryAction.TargetCategoryName));
      var activateCategoryActionExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, activateCategoryAction, LogicInfoArgument.SetIsActiveTo, Expression.Constant(activateCategoryAction.SetIsActiveToValue));

      // A block's value is its last expression, so the action yields TrueExpression once the
      // activation call has run.
      return Expression.Block(
        IxbeLix.Runtime.Engine.State.SessionState.Expressions.ActivateCategory(compileContext, categoryNameExpr, activateCategoryActionExpr),
        TrueExpression);
    }

  }
}
