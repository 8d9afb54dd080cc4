/*
 * Compiles the IsInvalid call, whose target is the single argument or, when there are no
 * arguments, the current schema context. Build picks the target. The static helper wraps the
 * engine's is-invalid read of that target in a Boolean FunctionEvalInfo. Because the helper is
 * internal and static, it can be called with any target eval that is already built.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class IsInvalidFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("f45e29ab-415f-46a2-9b25-96995068d251");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 0, 1);
			EvalInfo evalToTarget;

			// Zero arguments means the call checks the context it appears in rather than an
			// expression.
			if (functionNode.Arguments.Count == 0)
			{
				evalToTarget = engine.BuildEvalToSchemaContext(schemaContext);
			}
			else
			{
				var targetNode = functionNode.Arguments[0];
				evalToTarget = engine.BuildEvalInfo(taskFrame, schemaContext, targetNode);
			}

			return BuildEvalToReadIsInvalidForTarget(engine, evalToTarget);
		}

		internal static EvalInfo BuildEvalToReadIsInvalidForTarget(BuildEngine engine, EvalInfo evalToTarget)
		{
			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();

			functionEvalInfo.Arguments.Add(engine.BuildEvalToReadIsInvalid(evalToTarget));

			functionEvalInfo.FunctionSyntax = CoreLanguageConstants.ValidationFunctions.IsInvalid;
			functionEvalInfo.FunctionId = FunctionId;
			functionEvalInfo.ResultDataType = engine.DataTypes.Boolean;
			return functionEvalInfo;
		}
	}
}
