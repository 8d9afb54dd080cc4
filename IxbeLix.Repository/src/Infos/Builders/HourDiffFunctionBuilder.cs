/*
 * Turns a parsed call of exactly two arguments into a FunctionEvalInfo with an Integer result on
 * all platforms, by building each argument through the engine.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class HourDiffFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("0a9ea423-c332-4627-a7ee-c701b410eac9");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs: 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// Arguments[0] and Arguments[1] are indexed with no count check, relying on the bounds
			// of 2 passed above. Their order in Arguments matches the order in the call.
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Integer;
			return info;
		}
	}
}
