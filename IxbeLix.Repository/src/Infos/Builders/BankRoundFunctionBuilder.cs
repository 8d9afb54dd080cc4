using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Builds BankRound from one or two arguments. They are kept in source order, and the result
	/// is always typed Decimal.
	/// </summary>
	internal sealed class BankRoundFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("f1d00357-4a88-454c-bce3-b7c098821b57");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 2);

			var evalInfo = engine.NewInfo<FunctionEvalInfo>();
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			if (functionNode.Arguments.Count > 1)
				evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			evalInfo.FunctionId = FunctionId;
			evalInfo.FunctionSyntax = functionNode.Name;
			evalInfo.ResultDataType = engine.DataTypes.Decimal;

			return evalInfo;
		}
	}
}
