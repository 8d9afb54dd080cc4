/*
 * Builds the binary less-than-or-equal operator. Left and right operands are built in the same
 * schema context and checked as a pair for scalar-comparison support. Then the engine is asked to
 * get or create an operator node with a Boolean result. It matches the less-than builder step for
 * step and differs only in FunctionId.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value, Value>

	internal sealed class LessThanOrEqualFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("b9ca6188-75e7-4054-b026-faeb3ea55a8a");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Requires an operator node, so the operands come from LeftNode and RightNode and not
			// from function arguments.
			OperatorNode sourceOperator = sourceNode.Assert_OperatorNode(engine, this);

			EvalInfo left = engine.BuildEvalInfo(taskFrame, schemaContext, sourceOperator.LeftNode);
			EvalInfo right = engine.BuildEvalInfo(taskFrame, schemaContext, sourceOperator.RightNode);
			engine.EnsureEvalTypesSupportScalarComparison(left, right);

			// The operator's source syntax is passed through unchanged, so the node keeps the
			// spelling used in the expression.
			return engine.GetOrCreateEvalToOperatorEvalInfo(LessThanOrEqualFunctionBuilder.FunctionId, sourceOperator.Syntax, engine.DataTypes.Boolean, left, right);
		}
  }

  //--------------------------------------------------------------------------------------------------------------
}
