/*
 * Turns a parsed call of zero or one argument into a FunctionEvalInfo with an Integer result,
 * available on all platforms.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class MillisecondFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("fa3efe1f-2ed0-4200-a571-b5320398760e");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 0, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// The loop bound comes from the call itself, so zero arguments add nothing and one
			// argument adds one engine-built info. Either way, the fixed id and Integer type
			// follow.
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
