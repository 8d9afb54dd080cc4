/*
 * Builds a RoundUp call of one or two arguments into a Decimal-typed FunctionEvalInfo carrying
 * FunctionId and the call's name.
 */
using System;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class RoundUpFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = Guid.Parse("26abeade-6fb4-4de6-a953-45fa72cc074a");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  IxbeLix.Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 2);

			var result = engine.NewInfo<FunctionEvalInfo>();
			// The first argument is required, and the loop starting at 1 appends the optional
			// second. RoundUp(x, n) thus keeps x at index 0 and n at index 1. Neither is
			// type-checked here.
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			for(int i = 1; i < functionNode.Arguments.Count; i++)
				result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i]));
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.Decimal;

			return result;
		}
	}
}
