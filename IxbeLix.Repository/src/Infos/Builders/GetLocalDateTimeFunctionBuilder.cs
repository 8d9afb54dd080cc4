using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Builds a single-argument call returning DateTime, only on the IxbeLix platform. The Guid
	/// identifies the function, so changing it would break rules already stored against it.
	/// </summary>
	internal sealed class GetLocalDateTimeFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("7491c2d7-213e-42ab-88e3-224be74e9dd2");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// With exactly one argument required, reading position 0 directly is in range.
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
