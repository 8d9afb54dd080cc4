/*
 * Turns a parsed call of exactly two arguments into a FunctionEvalInfo with an Integer result,
 * available on all platforms, by building both arguments through the engine.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class DayDiffFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("8f63ce61-89e2-49e4-9bdb-73c287a6d645");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs: 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// Both indexes are read directly, which relies on minArgs and maxArgs both being 2.
			// The two infos keep source order: the first argument, then the second.
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Integer;
			return info;
		}
	}
}
