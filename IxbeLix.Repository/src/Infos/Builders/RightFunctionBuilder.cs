/*
 * Converts a parsed Right call with exactly two arguments into a FunctionEvalInfo. Both arguments
 * are built through the engine in source order. The result is stamped with this builder's fixed
 * ID, the call's name and a string result type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
  internal sealed class RightFunctionBuilder : IFunctionBuilder
  {
    /// <summary>
    /// The well-known function ID for the built-in function 'Right'.
    /// </summary>
    public static readonly Guid FunctionId = new Guid("045aeff0-8679-413f-b532-6c6c87d46978");

    public TargetPlatform TargetPlatforms
    {
      get { return TargetPlatform.AllPlatforms; }
    }

    public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
    {
      // Indices 0 and 1 are read below without a Count check, relying on this call with bounds 2
      // and 2.
      var funcNode = sourceNode.Assert_FunctionNode(engine, this, 2, 2);

      var funcInfo = engine.NewInfo<FunctionEvalInfo>();
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[0]));
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[1]));
      funcInfo.FunctionId = FunctionId;
      funcInfo.FunctionSyntax = funcNode.Name;
      // The result is typed as a string, whatever the data type of the second argument.
      funcInfo.ResultDataType = engine.DataTypes.String;
      return funcInfo;
    }
  }
}
