/*
 * Builds "-" from either a binary operator node or a unary one, and routes both through
 * CreateMinusEvalInfo so they share FunctionId, syntax "-" and a Decimal result. A binary node
 * subtracts right from left. Any other node type is handled as unary, where a positive integer or
 * decimal literal is folded into a negative literal and anything else becomes 0 - operand.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class MinusFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("a034ea3f-38d7-47fd-b448-581f5f06df9e");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			FunctionEvalInfo evalInfo;

			if (sourceNode.NodeType == Repository.Expressions.ExpressionNodeType.Operator)
			{
				var operatorNode = sourceNode.Assert_OperatorNode(engine, this);

				var left = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.LeftNode);
				var right = engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.RightNode);

				evalInfo = CreateMinusEvalInfo<OperatorEvalInfo>(engine, left, right);
			}
			else
			{
				var unaryOperatorNode = sourceNode.Assert_UnaryOperatorNode(engine, this);
				var unaryNode = unaryOperatorNode.Node;

				//  Special case, when negative sign is used to denote a negative number. Create the appropriate negative data type evaluator.
				if (unaryNode is Repository.Expressions.LiteralInteger && ((Repository.Expressions.LiteralInteger)unaryNode).IntegerValue > 0)
				{
					var intValue = -1 * ((Repository.Expressions.LiteralInteger)unaryNode).IntegerValue;
					return LiteralIntegerFunctionBuilder.BuildEvalToLiteralInteger(engine, intValue);
				}
				else if (unaryNode is Repository.Expressions.LiteralDecimal && ((Repository.Expressions.LiteralDecimal)unaryNode).DecimalValue > 0)
				{
					var decimalValue = -1m * ((Repository.Expressions.LiteralDecimal)unaryNode).DecimalValue;
					return LiteralDecimalFunctionBuilder.BuildEvalToLiteralDecimal(engine, decimalValue);
				}

				// The zero here is a decimal literal, whereas Plus uses an integer zero for its
				// unary form.
				var zero = LiteralDecimalFunctionBuilder.BuildEvalToLiteralDecimal(engine, 0);
				var operand = engine.BuildEvalInfo(taskFrame, schemaContext, unaryOperatorNode.Node);

				evalInfo = CreateMinusEvalInfo<UnaryOperatorEvalInfo>(engine, zero, operand);
			}

			return evalInfo;
		}

		/// <summary>
		/// Public and static, so it needs only an engine and two already built arguments; T selects
		/// OperatorEvalInfo for the binary form or UnaryOperatorEvalInfo for the unary one, and
		/// left is always the first argument.
		/// </summary>
		public static FunctionEvalInfo CreateMinusEvalInfo<T>(BuildEngine engine, EvalInfo left, EvalInfo right) where T : FunctionEvalInfo
		{
			var evalInfo = engine.NewInfo<T>();
			evalInfo.Arguments.Add(left);
			evalInfo.Arguments.Add(right);
			evalInfo.FunctionSyntax = "-";
			evalInfo.FunctionId = FunctionId;
			evalInfo.ResultDataType = engine.DataTypes.Decimal;
					
			return evalInfo;
		}
	}
}
