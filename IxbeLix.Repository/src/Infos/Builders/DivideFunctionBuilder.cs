/*
 * Builds division from an operator node by building the left operand and then the right one. It
 * hands both, with FunctionId, the operator's own syntax and a Decimal type, to the engine's
 * GetOrCreateEvalToOperatorEvalInfo rather than filling a node from NewInfo.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class DivideFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("72cc6dea-bb48-406a-bb98-16591a06ab71");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			var operatorNode = sourceNode.Assert_OperatorNode(engine, this);

			var left = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.LeftNode);
			var right = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.RightNode);

			// The result is Decimal even when both operands are Integer.
			return engine.GetOrCreateEvalToOperatorEvalInfo(FunctionId, operatorNode.Syntax, engine.DataTypes.Decimal, left, right);
		}
	}
}
