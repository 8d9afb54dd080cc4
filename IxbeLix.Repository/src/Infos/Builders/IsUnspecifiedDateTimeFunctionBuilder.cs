using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Builds a single-argument call with a Boolean result, only on the IxbeLix platform. The stored
	/// Guid, not the function name, must match the evaluator.
	/// </summary>
	internal sealed class IsUnspecifiedDateTimeFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("6280a14d-d875-4e69-8592-1d66324ec30b");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Exactly one argument is required, so reading position 0 directly is in range.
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
