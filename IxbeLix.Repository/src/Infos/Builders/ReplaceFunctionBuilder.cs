/*
 * Converts a parsed Replace call with exactly three arguments into a FunctionEvalInfo. Each
 * argument is built through the engine in source order. The result is marked with this builder's
 * fixed ID, the call's name and a string result type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
  internal sealed class ReplaceFunctionBuilder : IFunctionBuilder
  {
    /// <summary>
    /// The well-known function ID for the built-in function 'Replace'.
    /// </summary>
    public static readonly Guid FunctionId = new Guid("cfd588dd-785b-45bc-b8ff-e650f1f796e8");
    
    public TargetPlatform TargetPlatforms
    {
      // Available on all platforms, unlike RegexReplace, which is limited to IxbeLix.
      get { return TargetPlatform.AllPlatforms; }
    }
    
    public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
    {
      // The bounds 3 and 3 mean the three fixed reads below assume this call has already rejected
      // any other argument count.
      var funcNode = sourceNode.Assert_FunctionNode(engine, this, 3, 3);

      var funcInfo = engine.NewInfo<FunctionEvalInfo>();
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[0]));
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[1]));
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[2]));
      // The ID, not the name stored next, is what identifies the function on the resulting info.
      funcInfo.FunctionId = FunctionId;
      funcInfo.FunctionSyntax = funcNode.Name;
      funcInfo.ResultDataType = engine.DataTypes.String;
      return funcInfo;
    }
  }
}
