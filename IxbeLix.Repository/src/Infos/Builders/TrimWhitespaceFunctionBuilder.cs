/*
 * Converts a parsed TrimWhitespace call with exactly one argument into a FunctionEvalInfo. It
 * builds that argument through the engine and tags the result with this builder's fixed ID, the
 * call's name and a string result type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
  internal sealed class TrimWhitespaceFunctionBuilder : IFunctionBuilder
  {
    /// <summary>
    /// The well-known function ID for the built-in function 'TrimWhitespace'.
    /// </summary>
    public static readonly Guid FunctionId = new Guid("068cfdec-b8e2-4cc3-8404-e99fd7384eb5");

    public TargetPlatform TargetPlatforms
    {
      get { return TargetPlatform.AllPlatforms; }
    }

    public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
    {
      // Arguments[0] below is read unchecked, so this call, given 1 and 1, must reject calls with
      // a different argument count.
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
