/*
 * Converts a function node with one argument into a FunctionEvalInfo carrying the built argument,
 * FunctionId and the call's name, with a Decimal result type.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class LogFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("b7b6ad80-ff5d-43d5-8536-2bb4181a40a0");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			// If these bounds were widened, only Arguments[0] would still be read, so any extra
			// argument would be left out of the result.
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

			var evalInfo = engine.NewInfo<FunctionEvalInfo>();
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			evalInfo.FunctionId = FunctionId;
			evalInfo.FunctionSyntax = functionNode.Name;
			evalInfo.ResultDataType = engine.DataTypes.Decimal;

			return evalInfo;
		}
	}
}
