/*
 * Builds a FunctionEvalInfo for a one-argument function call. The argument is built recursively
 * through the engine, and FunctionSyntax keeps the name as written in the call rather than a fixed
 * string.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class ExpFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("cd8be022-4eaa-4846-ac88-283cb376b6b8");
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			// The bounds 1 and 1 match the single Arguments[0] read below.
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
