/*
 * Converts a parsed RegexReplace call into a FunctionEvalInfo. Three required arguments and an
 * optional fourth are each built through the engine in source order. The result is tagged with
 * this builder's fixed ID, the call's name and a string result type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
  internal sealed class RegexReplaceFunctionBuilder : IFunctionBuilder
  {
    /// <summary>
    /// The well-known function ID for the built-in function 'RegexReplace'.
    /// </summary>
    public static readonly Guid FunctionId = new Guid("a45bbbe9-44ba-4e29-9d4c-af739753361d");

    public TargetPlatform TargetPlatforms
    {
      // Limited to the IxbeLix platform, unlike the plain text functions that report AllPlatforms.
      get { return TargetPlatform.IxbeLix; }
    }

    public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
    {
      // Passes 3 and 4 with the node; the fixed reads of indices 0 to 2 below depend on this call
      // rejecting calls with fewer than three arguments.
      var funcNode = sourceNode.Assert_FunctionNode(engine, this, 3, 4);

      var funcInfo = engine.NewInfo<FunctionEvalInfo>();
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[0]));
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[1]));
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[2]));
      // Picks up whatever follows the three required arguments. With 3 arguments the loop runs
      // zero times; with 4 it adds index 3. Positions in Arguments therefore match the source
      // call.
      for (int i = 3; i < funcNode.Arguments.Count; i++)
      {
        funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[i]));
      }

      funcInfo.FunctionId = FunctionId;
      funcInfo.FunctionSyntax = funcNode.Name;
      funcInfo.ResultDataType = engine.DataTypes.String;
      return funcInfo;
    }
  }
}
