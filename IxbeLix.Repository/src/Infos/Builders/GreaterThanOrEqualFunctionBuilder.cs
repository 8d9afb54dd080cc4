/*
 * Builds the greater-than-or-equal operator's eval info like the other comparison builders: left
 * then right operand built in one context, a scalar comparison check, then a Boolean info from the
 * engine.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class GreaterThanOrEqualFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("213f63d9-8e54-4a06-8247-637cd23ff716");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			OperatorNode operatorNode = sourceNode.Assert_OperatorNode(engine, this);
			EvalInfo left = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.LeftNode);
			EvalInfo right = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.RightNode);
			// This is the scalar comparison check, not the equality check the "=" builder uses.
			engine.EnsureEvalTypesSupportScalarComparison(left, right);
			return engine.GetOrCreateEvalToOperatorEvalInfo(FunctionId, operatorNode.Syntax, engine.DataTypes.Boolean, left, right);
		}
	}
}
