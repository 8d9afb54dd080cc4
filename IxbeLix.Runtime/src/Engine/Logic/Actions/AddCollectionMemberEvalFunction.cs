namespace IxbeLix.Runtime.Engine.Logic.Actions {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Linq.Expressions;
  using IxbeLix.Runtime.Engine.Compiler;
  using IxbeLix.Runtime.Engine.ImplicitCasting;
  using IxbeLix.Runtime.Engine.State;
  using IxbeLix.Repository.Infos;

  /// <summary>
  /// Adds a member to the target collection and binds it to the new-member stack slot, so the
  /// new-member actions (for example a copy from the source member) can fill it. A given source
  /// member is added as it is; otherwise a new empty member is made. The result is the new member.
  /// </summary>
  internal class AddCollectionMemberEvalFunction : Function {
    public static Guid FunctionId = FunctionIds.AddCollectionMemberEvalFunction;

    public override Guid Id => FunctionId;

    protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
      var evalInfo = (IAddCollectionMemberEvalInfo)targetInfo;

      var collectionExpr = ExpressionBuilder.BuildFunctionArgumentWithNoDependencyTracking(compileContext, evalInfo.TargetCollectionEvalInfo, LogicInfoArgument.TargetCollection).EnsureCastTo(typeof(StateCollection));

      Expression newMemberExpr;
      if (evalInfo.NewMemberSource != null) {
        var sourceMemberExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.NewMemberSource, LogicInfoArgument.Source).EnsureCastTo(typeof(StateContainer));
        newMemberExpr = StateCollection.Expressions.Add(compileContext, collectionExpr, sourceMemberExpr);
      }
      else {
        newMemberExpr = StateCollection.Expressions.Add(compileContext, collectionExpr);
      }

      var body = new List<Expression> { compileContext.DeclareAndAssignLocal(evalInfo.NewMemberStackKey, newMemberExpr) };

      // The actions run after the member is bound, since they read it back from its stack slot.
      body.AddRange(evalInfo.NewMemberActions.Select(info => ExpressionBuilder.BuildFunctionArgument(compileContext, info, LogicInfoArgument.Action)));

      body.Add(compileContext.Lookup(evalInfo.NewMemberStackKey));

      return Expression.Block(body);
    }
  }
}
