/*
 * Builds a two-argument function call into a FunctionEvalInfo tagged with FunctionId and the
 * call's own name. Both arguments are built by the engine.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class PercentFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("2b24c509-f39d-4980-9496-e49c4a8566ef");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			// The first argument is read and added before the second, so Arguments keeps the
			// call's order; the result is Decimal for any argument types.
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 2);

			var evalInfo = engine.NewInfo<FunctionEvalInfo>();
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			evalInfo.FunctionId = FunctionId;
			evalInfo.FunctionSyntax = functionNode.Name;
			evalInfo.ResultDataType = engine.DataTypes.Decimal;

			return evalInfo;
		}
	}
}
