/*
 * Builds the eval info for the "=" operator: both operands are built in the same schema context,
 * checked for equality comparison, then passed with FunctionId to the engine, which returns a
 * Boolean-typed operator info.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class EqualToFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("3cdec5aa-5210-4a14-bc0f-89e80674e35c"); // "=" syntax

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			OperatorNode operatorNode = sourceNode.Assert_OperatorNode(engine, this);
			EvalInfo left = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.LeftNode);
			EvalInfo right = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.RightNode);
			// The check needs both operands' result types, so it must come after both are built.
			engine.EnsureEvalTypesSupportEqualityComparison(left, right);
			return engine.GetOrCreateEvalToOperatorEvalInfo(FunctionId, operatorNode.Syntax, engine.DataTypes.Boolean, left, right);
		}
	}
}
