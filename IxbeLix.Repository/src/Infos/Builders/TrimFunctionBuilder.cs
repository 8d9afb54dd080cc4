/*
 * Converts a parsed Trim call with exactly one argument into a FunctionEvalInfo. It builds that
 * argument through the engine and stamps the result with this builder's fixed ID, the call's name
 * and a string result type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
  internal sealed class TrimFunctionBuilder : IFunctionBuilder
  {
    /// <summary>
    /// The well-known function ID for the built-in function 'Trim'.
    /// </summary>
    public static readonly Guid FunctionId = new Guid("bdb6681b-476f-4fe7-bdfc-bd7844cef135");

    public TargetPlatform TargetPlatforms
    {
      get { return TargetPlatform.AllPlatforms; }
    }

    public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
    {
      // Arguments[0] is read unchecked right after, so this call, given 1 and 1, must reject other
      // counts.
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
