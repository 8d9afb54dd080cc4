/*
 * Builds the binary less-than operator. Both operands are built in the same schema context, left
 * first, then right. They are checked as a pair for scalar-comparison support and passed to the
 * engine's get-or-create call together with a Boolean result type, this builder's FunctionId and
 * the operator's own source syntax.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value, Value>

	internal sealed class LessThanFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("c6784b78-e167-45a2-9300-8035f7482320");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Sets up the operator form, so the operands are read from LeftNode and RightNode and
			// not from an argument list.
			OperatorNode sourceOperator = sourceNode.Assert_OperatorNode(engine, this);

			EvalInfo left = engine.BuildEvalInfo(taskFrame, schemaContext, sourceOperator.LeftNode);
			EvalInfo right = engine.BuildEvalInfo(taskFrame, schemaContext, sourceOperator.RightNode);
			engine.EnsureEvalTypesSupportScalarComparison(left, right);

			// The syntax passed on is sourceOperator.Syntax, the spelling that was written, and
			// not a fixed string.
			return engine.GetOrCreateEvalToOperatorEvalInfo(LessThanFunctionBuilder.FunctionId, sourceOperator.Syntax, engine.DataTypes.Boolean, left, right);
		}
	}

	//--------------------------------------------------------------------------------------------------------------
}
