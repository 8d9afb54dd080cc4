/*
 * Turns a parsed call of exactly two arguments into a FunctionEvalInfo with an Integer result on
 * all platforms, building each argument through the engine.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class MonthDiffFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("78018bc4-bdaf-42b1-bfc1-dee748549980");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs: 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// Direct indexing relies on minArgs and maxArgs both being 2. Arguments ends up
			// holding two infos, in the same order as in the call.
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Integer;
			return info;
		}
	}
}
