/*
 * Turns a parsed call of zero or one argument into a FunctionEvalInfo with an Integer result,
 * available on all platforms.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class HourFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("cc2d62fc-ea21-4b4d-8431-51d718d61fe7");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 0, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// The loop runs zero or one time, matching the bounds given above. An empty call
			// leaves Arguments as NewInfo returned it, and one argument becomes one engine-built
			// info.
			for (int i = 0; i < function.Arguments.Count; i++)
			{
				info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[i]));
			}
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Integer;
			return info;
		}
	}
}
