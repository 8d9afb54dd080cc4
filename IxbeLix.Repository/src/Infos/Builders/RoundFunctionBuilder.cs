/*
 * Builds a function call with one or two arguments into a Decimal-typed FunctionEvalInfo. The
 * first argument is always built, and a second one, if present, follows it in Arguments.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class RoundFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("843f7afa-ccf4-410f-8dc8-d817b24b7c59");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 2);

			var evalInfo = engine.NewInfo<FunctionEvalInfo>();
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));

			// The loop adds everything after the first argument in order; with the 1 to 2 bounds
			// it runs zero times or once, so Round(x, 2) yields the arguments [x, 2].
			for (var i = 1; i < functionNode.Arguments.Count; i++)
			{
				evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i]));
			}

			evalInfo.FunctionId = FunctionId;
			evalInfo.FunctionSyntax = functionNode.Name;
			evalInfo.ResultDataType = engine.DataTypes.Decimal;

			return evalInfo;
		}
	}
}
