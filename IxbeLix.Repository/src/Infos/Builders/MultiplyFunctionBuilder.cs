/*
 * Builds a binary "*" from an operator node as an OperatorEvalInfo, with both sides built
 * recursively, left first. It then picks the result type from the types the built arguments
 * report.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;
using IxbeLix.Common.Utilities;
using System.Linq;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class MultiplyFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("a1816c9b-4ad3-47f5-ab47-cf2c28689f73");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext,  Repository.Expressions.ExpressionNode sourceNode)
		{
			var operatorNode = (Repository.Expressions.OperatorNode)sourceNode;

			var evalInfo = engine.NewInfo<OperatorEvalInfo>();
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.LeftNode));
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, operatorNode.RightNode));
			evalInfo.FunctionSyntax = "*";
			evalInfo.FunctionId = FunctionId;

			// The result stays Integer only when every argument is Integer: 2 * 3 gives Integer,
			// while 2 * 1.5 gives Decimal because only one of the two arguments matches.
			if(evalInfo.Arguments.Count(arg => arg.ResultDataType == engine.DataTypes.Integer) == evalInfo.Arguments.Count())
			{
				evalInfo.ResultDataType = engine.DataTypes.Integer;
			}
			else
			{
				evalInfo.ResultDataType = engine.DataTypes.Decimal;
			}

			return evalInfo;
		}
	}
}
