/*
 * Converts a parsed StartsWith call into a FunctionEvalInfo. Two required arguments and an
 * optional third are built through the engine in source order. It is the only builder here whose
 * result is typed Boolean rather than String.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
  internal sealed class StartsWithFunctionBuilder : IFunctionBuilder
  {
    /// <summary>
    /// The well-known function ID for the built-in function 'StartsWith'.
    /// </summary>
    public static readonly Guid FunctionId = new Guid("a4b9d81e-0802-4d85-8669-a08834954bb7");

    public TargetPlatform TargetPlatforms
    {
      get { return TargetPlatform.AllPlatforms; }
    }

    public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
    {
      // The reads of indices 0 and 1 below rely on this call, given 2 and 3, rejecting shorter
      // calls.
      var funcNode = sourceNode.Assert_FunctionNode(engine, this, 2, 3);
      var funcInfo = engine.NewInfo<FunctionEvalInfo>();
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[0]));
      funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[1]));
      // With 2 arguments this adds nothing; with 3 it appends index 2 after the required pair.
      for (int i = 2; i < funcNode.Arguments.Count; i++)
      {
        funcInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, funcNode.Arguments[i]));
      }

      funcInfo.FunctionId = FunctionId;
      funcInfo.FunctionSyntax = funcNode.Name;
      // Boolean, because the call yields a yes-or-no answer rather than text.
      funcInfo.ResultDataType = engine.DataTypes.Boolean;
      return funcInfo;
    }
  }
}
