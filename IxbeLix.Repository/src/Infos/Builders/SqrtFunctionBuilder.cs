/*
 * Builds a Sqrt call from exactly one argument into a Decimal-typed FunctionEvalInfo carrying
 * FunctionId and the call's name.
 */
using System;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class SqrtFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = Guid.Parse("718ffad5-c820-4987-a8d2-684f4e52ad9a");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  IxbeLix.Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

			var result = engine.NewInfo<FunctionEvalInfo>();
			// The argument is built with no type check. Reading [0] directly relies on the check
			// with bounds 1 and 1 above.
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.Decimal;

			return result;
		}
	}
}
