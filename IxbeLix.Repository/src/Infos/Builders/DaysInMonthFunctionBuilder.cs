/*
 * Turns a parsed call of zero or one argument into a FunctionEvalInfo typed Integer, usable on all
 * platforms, with any argument built through the engine.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class DaysInMonthFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("d7c5600a-bf1a-4254-8de4-3f0cdb1217f5");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 0, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// The loop handles both allowed counts: zero arguments add nothing, and one argument
			// adds one engine-built info. The fixed FunctionId is set afterwards in every case.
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
