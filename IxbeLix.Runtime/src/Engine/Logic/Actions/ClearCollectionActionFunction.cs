/*
 * Compiles a clear-collection action. The target collection is built without dependency tracking
 * and passed to the state collection's Clear expression. The block then ends with TrueExpression,
 * so when the clear completes the action's value is true whatever Clear returns.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions {
  using System;
  using System.Linq.Expressions;
  using IxbeLix.Runtime.Engine.Compiler;
  using IxbeLix.Repository.Infos;
  using IxbeLix.Runtime.Engine.State;

  internal class ClearCollectionActionFunction : Function {
    public static Guid FunctionId = FunctionIds.ClearCollectionActionFunction;

    public override Guid Id => FunctionId;

    protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
      var clearCollectionActionInfo = (IClearCollectionActionInfo)targetInfo;
      var targetCollectionExpr = ExpressionBuilder.BuildFunctionArgumentWithNoDependencyTracking(compileContext, clearCollectionActionInfo.TargetCollectionEvalInfo, LogicInfoArgument.TargetCollection);
      return Expression.Block(
              StateCollection.Expressions.Clear(compileContext, targetCollectionExpr),
              TrueExpression);
    }
  }
}
