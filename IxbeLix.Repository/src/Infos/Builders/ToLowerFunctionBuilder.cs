/*
 * Converts a parsed ToLower call with exactly one argument into a FunctionEvalInfo. It builds that
 * argument through the engine and tags the result with this builder's fixed ID, the call's name
 * and a string result type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
  internal sealed class ToLowerFunctionBuilder : IFunctionBuilder
  {
    /// <summary>
    /// The well-known function ID for the built-in function 'ToLower'.
    /// </summary>
    public static readonly Guid FunctionId = new Guid("fedc80e4-c19c-4afe-afa0-7d096592f2b4");

    public TargetPlatform TargetPlatforms
    {
      get { return TargetPlatform.AllPlatforms; }
    }

    public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
    {
      // Bounds of 1 and 1 guarantee that the Arg_input index read below exists.
      var funcNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);
      // Names position 0 as the input text so the read below is not a bare index.
      const int Arg_input = 0;

      var funcInfo = engine.NewInfo<FunctionEvalInfo>();
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[Arg_input]));
      funcInfo.FunctionId = FunctionId;
      funcInfo.FunctionSyntax = funcNode.Name;
      funcInfo.ResultDataType = engine.DataTypes.String;
      return funcInfo;
    }
  }
}
