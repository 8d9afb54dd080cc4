/*
 * Turns a three-argument function call into a FunctionEvalInfo. The engine builds each argument
 * recursively, and they keep call order in Arguments. The node is tagged with FunctionId and the
 * call's own name.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class PMTFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("61b7e83f-6512-440d-9545-ad89483ace68");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			// Bounds 3 and 3 match the three fixed indexed reads below; the result type is Decimal
			// whatever the arguments build to.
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
