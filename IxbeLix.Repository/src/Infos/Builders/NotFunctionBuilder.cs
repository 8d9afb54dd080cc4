/*
 * Compiles logical negation of a single argument that must be castable to bool; the call yields a
 * Boolean.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class NotFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("a89209e8-85a7-4aff-a93b-fc6b0971d8ce");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);
			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();

			// The argument is built and then passed through VerifyCanCastToBool, and what that
			// returns is the argument info stored.
			functionEvalInfo.Arguments.Add(FunctionBuilderArgUtility.VerifyCanCastToBool(engine, engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0])));

			functionEvalInfo.FunctionId = FunctionId;
			functionEvalInfo.FunctionSyntax = functionNode.Name;
			functionEvalInfo.ResultDataType = engine.DataTypes.Boolean;
			return functionEvalInfo;
		}
	}
}
