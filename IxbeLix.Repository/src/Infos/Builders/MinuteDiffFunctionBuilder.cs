/*
 * Turns a parsed call of exactly two arguments into a FunctionEvalInfo typed Integer, usable on
 * all platforms, by building both arguments through the engine.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class MinuteDiffFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("623d2ae6-cc6d-4423-836c-b7cc8ecd6af9");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs: 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// Both positions are read without a count check, relying on the bounds of 2 above. The
			// first and second arguments keep their order in Arguments.
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Integer;
			return info;
		}
	}
}
