/*
 * Builds an EvalInfo from an expression node, given the build engine, task frame and schema
 * context, and states which target platforms the builder supports.
 */
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal interface IFunctionBuilder
	{
		TargetPlatform TargetPlatforms { get; }

		EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode);
	}
}
