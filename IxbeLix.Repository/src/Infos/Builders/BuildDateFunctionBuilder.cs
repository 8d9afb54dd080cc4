/*
 * Turns a parsed call of one to three arguments into a FunctionEvalInfo with a Date result,
 * available on all platforms, by building each argument through the engine.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class BuildDateFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("2c86d2fd-204a-442a-b2d9-7d9f338583ea");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 1, maxArgs: 3);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// Index 0 is read with no count check, so this relies on minArgs: 1. The loop then
			// starts at 1, so a three-argument call yields three infos in source order.
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			for (int i = 1; i < function.Arguments.Count; i++)
			{
				info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[i]));
			}
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Date;
			return info;
		}
	}
}
