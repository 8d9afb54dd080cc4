/*
 * Converts a parsed ProperCase call into a FunctionEvalInfo. It builds the single argument through
 * the engine, then stamps the result with this builder's fixed function ID, the call's name and a
 * string result type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
  internal sealed class ProperCaseFunctionBuilder : IFunctionBuilder
  {
    /// <summary>
    /// The well-known function ID for the built-in function 'ProperCase'.
    /// </summary>
    public static readonly Guid FunctionId = new Guid("de4a5efe-1098-4ab7-b645-5cbbf449e175");

    public TargetPlatform TargetPlatforms
    {
      get { return TargetPlatform.AllPlatforms; }
    }

    public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
    {
      // Arguments[0] is read below without checking Count, so this call, given 1 and 1, must
      // reject calls that lack that argument.
      var funcNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

      var funcInfo = engine.NewInfo<FunctionEvalInfo>();
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[0]));
      funcInfo.FunctionId = FunctionId;
      // Keeps the node's own name next to the ID on the result.
      funcInfo.FunctionSyntax = funcNode.Name;
      funcInfo.ResultDataType = engine.DataTypes.String;
      return funcInfo;
    }
  }
}
