using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Builds a single-argument call with a Boolean result, only on the IxbeLix platform. Rules that
	/// use it therefore cannot target other platforms.
	/// </summary>
	internal sealed class IsUtcDateTimeFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("d4f5fc33-0d05-4dbe-b70e-d6b0bf157f47");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Exactly one argument is required, so the direct read of position 0 is in range.
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 1, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Boolean;
			return info;
		}
	}
}
