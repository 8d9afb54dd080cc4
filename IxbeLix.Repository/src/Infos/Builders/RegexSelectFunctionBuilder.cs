/*
 * Converts a parsed RegexSelect call into a FunctionEvalInfo. Two required arguments and an
 * optional third are each built through the engine in source order. The result is marked with this
 * builder's fixed ID, the call's name and a string result type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
  internal sealed class RegexSelectFunctionBuilder : IFunctionBuilder
  {
    /// <summary>
    /// The well-known function ID for the built-in function 'RegexSelect'.
    /// </summary>
    public static readonly Guid FunctionId = new Guid("5b3dffdc-1833-4865-9ce8-74855b3dec04");

    public TargetPlatform TargetPlatforms
    {
      // Restricted to the IxbeLix platform, so other targets do not offer this function.
      get { return TargetPlatform.IxbeLix; }
    }

    public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
    {
      // Indices 0 and 1 are read below without a Count check, so this call, given 2 and 3, must
      // reject calls with fewer than two arguments.
      var funcNode = sourceNode.Assert_FunctionNode(engine, this, 2, 3);

      var funcInfo = engine.NewInfo<FunctionEvalInfo>();
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[0]));
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[1]));
      // Adds any argument after the required two. With 2 arguments nothing is added; with 3, index
      // 2 is appended last, keeping source order.
      for (int i = 2; i < funcNode.Arguments.Count; i++)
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
