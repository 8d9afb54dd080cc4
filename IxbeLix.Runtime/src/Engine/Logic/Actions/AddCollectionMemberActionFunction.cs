/*
 * Compiles an add-collection-member action by building the info's Action as its ActionLambda
 * argument and running it in a block that then yields the true result. All the work is done by
 * whatever that Action compiles to; this wrapper adds only the argument build and the fixed
 * result.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions {
  using System;
  using System.Linq.Expressions;
  using IxbeLix.Runtime.Engine.Compiler;
  using IxbeLix.Repository.Infos;

  internal class AddCollectionMemberActionFunction : Function {
    public const string CollectionIndex = "___collectionIndex";

    public static Guid FunctionId = FunctionIds.AddCollectionMemberActionFunction;

    public override Guid Id => FunctionId;

    protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
      var addCollectionMemberAction = (IAddCollectionMemberActionInfo)targetInfo;

      var actionExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, addCollectionMemberAction.Action, LogicInfoArgument.ActionLambda);

      return Expression.Block(
              actionExpr,
              TrueExpression);
    }
  }
}
