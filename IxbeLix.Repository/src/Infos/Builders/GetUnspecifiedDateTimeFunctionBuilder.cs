using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Builds a single-argument call returning DateTime, only on the IxbeLix platform. The
	/// FunctionId must stay unique among the builders, or two functions would resolve to one.
	/// </summary>
	internal sealed class GetUnspecifiedDateTimeFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("7e9c701a-5dee-4208-b09d-901e586778ef");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Exactly one argument is required, so the direct read of position 0 below is in
			// range.
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 1, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.DateTime;
			return info;
		}
	}
}
