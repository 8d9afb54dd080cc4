/*
 * Turns a parsed call of exactly two arguments into a FunctionEvalInfo with an Integer result,
 * available on all platforms, with both arguments built through the engine.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class MillisecondDiffFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("ea88bbc8-900d-457e-a23c-f64369977b32");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs: 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// The fixed indexes rely on minArgs and maxArgs both being 2. Swapping these two lines
			// would reverse the argument order recorded in Arguments.
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Integer;
			return info;
		}
	}
}
