/*
 * Converts a four-argument function call into a Decimal-typed FunctionEvalInfo. Each argument is
 * built recursively by the engine, and the first to fourth are appended in order so that positions
 * match the call.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class PVFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("0984c340-5ac3-43e2-ba67-5eb8b337b090");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			// Exactly four arguments are accepted, in line with the four indexed reads; a
			// different count needs both the bounds and the reads changed.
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
