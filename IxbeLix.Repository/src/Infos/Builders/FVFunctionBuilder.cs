/*
 * Builds a FunctionEvalInfo for a four-argument function call. Each argument is built through the
 * engine in call order, so position in Arguments matches position in the call, and the result is
 * always typed Decimal.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class FVFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("21801001-53ab-4db5-908d-1cc9adeeceac");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			// Both bounds are 4, matching the four fixed reads of Arguments[0] to Arguments[3];
			// changing the count means changing both.
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 4, 4);

			var evalInfo = engine.NewInfo<FunctionEvalInfo>();
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[2]));
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[3]));
			evalInfo.FunctionId = FunctionId;
			evalInfo.FunctionSyntax = functionNode.Name;
			evalInfo.ResultDataType = engine.DataTypes.Decimal;

			return evalInfo;
		}
	}
}
