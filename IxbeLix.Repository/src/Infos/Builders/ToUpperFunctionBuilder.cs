/*
 * Converts a parsed ToUpper call with exactly one argument into a FunctionEvalInfo. It builds that
 * argument through the engine and marks the result with this builder's fixed ID, the call's name
 * and a string result type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
  internal sealed class ToUpperFunctionBuilder : IFunctionBuilder
  {
    /// <summary>
    /// The well-known function ID for the built-in function 'ToUpper'.
    /// </summary>
    public static readonly Guid FunctionId = new Guid("ee54c8aa-e03d-4af1-8f1b-eae84104e751");

    public TargetPlatform TargetPlatforms
    {
      get { return TargetPlatform.AllPlatforms; }
    }

    public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
    {
      // Arguments[0] below is read without checking Count, so this call must enforce exactly one
      // argument.
      var funcNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

      var funcInfo = engine.NewInfo<FunctionEvalInfo>();
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[0]));
      funcInfo.FunctionId = FunctionId;
      funcInfo.FunctionSyntax = funcNode.Name;
      funcInfo.ResultDataType = engine.DataTypes.String;
      return funcInfo;
    }
  }
}
