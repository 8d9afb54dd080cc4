namespace IxbeLix.Runtime.Engine.Logic.Actions {
  using System;
  using IxbeLix.Runtime.Engine.Compiler;
  using IxbeLix.Repository.Infos;

  /// <summary>
  /// Supplies only an Id and defines no BuildExpression of its own.
  /// </summary>
  internal class AddCollectionMemberEvalFunction : Function {
    public static Guid FunctionId = FunctionIds.AddCollectionMemberEvalFunction;

    public override Guid Id => FunctionId;

  }
}
