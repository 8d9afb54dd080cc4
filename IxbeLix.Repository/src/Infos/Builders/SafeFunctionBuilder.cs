/*
 * Compiles the Safe call of two arguments, both built and appended in order. Its result type is
 * copied from the first argument, so the call's type follows that expression rather than a fixed
 * type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class SafeFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("7b2a9f29-7569-4f2b-863c-06c340f3f127");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();
			EvalInfo firstArg = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]);
			functionEvalInfo.Arguments.Add(firstArg);
			functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			functionEvalInfo.FunctionSyntax = CoreLanguageConstants.GeneralFunctions.Safe;
			functionEvalInfo.FunctionId = FunctionId;
			functionEvalInfo.ResultDataType = firstArg.ResultDataType;
			return functionEvalInfo;
		}
	}
}
