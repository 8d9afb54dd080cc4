/*
 * Turns a three-argument function call into a FunctionEvalInfo typed Decimal. The engine builds
 * each argument recursively, and the arguments are appended first to third so their positions
 * match the call. The node carries FunctionId and the name used in the call.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class RateFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("3195c6cd-c311-4d4c-a88d-db7a60211360");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			// Both bounds are 3, matching the three indexed reads below.
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 3, 3);

			var evalInfo = engine.NewInfo<FunctionEvalInfo>();
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[2]));
			evalInfo.FunctionId = FunctionId;
			evalInfo.FunctionSyntax = functionNode.Name;
			evalInfo.ResultDataType = engine.DataTypes.Decimal;

			return evalInfo;
		}
	}
}
