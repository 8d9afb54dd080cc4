/*
 * Builds a two-argument function call into a FunctionEvalInfo, with both arguments built in order
 * by the engine and tagged with FunctionId and the call's name.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class RandomFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("6f0cacb5-e0bf-44ba-87c1-a276e6994459");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 2);

			var evalInfo = engine.NewInfo<FunctionEvalInfo>();
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			evalInfo.FunctionId = FunctionId;
			evalInfo.FunctionSyntax = functionNode.Name;
			// The type is Integer, not Decimal, and it is fixed whatever the argument types are,
			// so Random(1.5, 2.5) is still typed Integer.
			evalInfo.ResultDataType = engine.DataTypes.Integer;

			return evalInfo;
		}
	}
}
