/*
 * Builds the eval info for a greater-than operator by building both operand nodes, requiring that
 * their types support scalar comparison, and letting the engine return a Boolean operator info
 * under this FunctionId.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class GreaterThanFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("2b89bb15-1e82-4648-826f-6fd751e1f7d7");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			OperatorNode operatorNode = sourceNode.Assert_OperatorNode(engine, this);
			EvalInfo left = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.LeftNode);
			EvalInfo right = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.RightNode);
			engine.EnsureEvalTypesSupportScalarComparison(left, right);
			// operatorNode.Syntax, not a fixed string, is stored, so the operator keeps the
			// spelling the node carries.
			return engine.GetOrCreateEvalToOperatorEvalInfo(FunctionId, operatorNode.Syntax, engine.DataTypes.Boolean, left, right);
		}
	}
}
