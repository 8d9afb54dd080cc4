/*
 * Compiles the IsValid call, whose target is the single argument or, when there are none, the
 * current schema context. The static helper builds the engine's is-invalid read of that target and
 * wraps it in a Boolean FunctionEvalInfo. The IsValid syntax and this builder's FunctionId are the
 * only things that set its result apart from the IsInvalid call built on the same read.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class IsValidFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("891d0664-326c-4eb2-a6e9-bc63aaf180a7");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 0, 1);
			EvalInfo evalToTarget;

			if (functionNode.Arguments.Count == 0)
			{
				evalToTarget = engine.BuildEvalToSchemaContext(schemaContext);
			}
			else
			{
				var targetNode = functionNode.Arguments[0];
				evalToTarget = engine.BuildEvalInfo(taskFrame, schemaContext, targetNode);
			}

			return BuildEvalToReadIsValidForTarget(engine, evalToTarget);
		}

		internal static EvalInfo BuildEvalToReadIsValidForTarget(BuildEngine engine, EvalInfo evalToTarget)
		{
			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();
			var irIsInvalid = engine.BuildEvalToReadIsInvalid(evalToTarget);

			functionEvalInfo.Arguments.Add(irIsInvalid);
			functionEvalInfo.FunctionSyntax = CoreLanguageConstants.ValidationFunctions.IsValid;
			functionEvalInfo.FunctionId = FunctionId;
			functionEvalInfo.ResultDataType = engine.DataTypes.Boolean;
			return functionEvalInfo;
		}
	}
}
