/*
 * Builds "+" from either a binary operator node or a unary one. A binary node becomes an
 * OperatorEvalInfo over left and right. Any other node type is treated as unary and becomes a
 * UnaryOperatorEvalInfo over an integer literal zero and the operand, so +x is evaluated as 0 + x.
 * Both forms share FunctionId, syntax "+" and a Decimal result.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class PlusFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("25505055-e623-4362-91fb-a27e329fe518");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			FunctionEvalInfo evalInfo;

			if (sourceNode.NodeType == Repository.Expressions.ExpressionNodeType.Operator)
			{
				var operatorNode = sourceNode.Assert_OperatorNode(engine, this);

				evalInfo = engine.NewInfo<OperatorEvalInfo>();
				evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.LeftNode));
				evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.RightNode));
			}
			else
			{
				var unaryOperatorNode = sourceNode.Assert_UnaryOperatorNode(engine, this);

				evalInfo = engine.NewInfo<UnaryOperatorEvalInfo>();

				var zero = LiteralIntegerFunctionBuilder.BuildEvalToLiteralInteger(engine, 0);
				var operand = engine.BuildEvalInfo(taskFrame, schemaContext, unaryOperatorNode.Node);

				evalInfo.Arguments.Add(zero);
				evalInfo.Arguments.Add(operand);
			}

			evalInfo.FunctionId = FunctionId;
			evalInfo.FunctionSyntax = "+";
			// Decimal even for 2 + 3, unlike Multiply, which keeps Integer when both sides are
			// Integer.
			evalInfo.ResultDataType = engine.DataTypes.Decimal;

			return evalInfo;
		}
	}
}
