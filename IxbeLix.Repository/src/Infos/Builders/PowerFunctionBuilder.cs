/*
 * Builds a power operator from an operator node by building its left operand and then its right
 * one. It passes both, with FunctionId, the operator's syntax and the Decimal type, to
 * GetOrCreateEvalToOperatorEvalInfo instead of allocating a node with NewInfo.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class PowerFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("ba661057-363b-403f-96fd-dc2e22eb01a7");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			var operatorNode = sourceNode.Assert_OperatorNode(engine, this);

			var left = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.LeftNode);
			var right = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.RightNode);

			return engine.GetOrCreateEvalToOperatorEvalInfo(FunctionId, operatorNode.Syntax, engine.DataTypes.Decimal, left, right);
		}
	}
}
