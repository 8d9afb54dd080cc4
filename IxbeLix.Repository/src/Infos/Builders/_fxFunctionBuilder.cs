/*
 * Compiles a pass-through call of one argument. The argument's eval info is returned directly, so
 * neither a FunctionEvalInfo nor this builder's FunctionId appears in the result.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class _fxFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("10f95239-2c43-428d-bec3-95a710328178");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);
			return engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]);
		}
	}
}
