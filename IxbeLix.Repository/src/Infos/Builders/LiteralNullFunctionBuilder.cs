/*
 * Builds the evaluation for the null literal. Build ignores the source node and asks the engine to
 * get or create a literal evaluation keyed by this builder's FunctionId and the text "null", typed
 * as the engine's Null data type.
 */
using System;
using System.Runtime.CompilerServices;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;


namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class LiteralNullFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("8C6C1CA9-8428-41A3-9DDD-AFE7FC33078C");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			return BuildEvalToLiteralNull(engine);
		}

		public static LiteralValueEvalInfo BuildEvalToLiteralNull(BuildEngine engine)
		{
			// The callback is empty because a null literal has no value to store on the info.
			Action<LiteralNullEvalInfo> registrationCallback = (LiteralNullEvalInfo info) => { };
			return engine.GetOrCreateEvalToLiteralEvalInfo(FunctionId, "null", engine.DataTypes.Null, "LiteralNull", registrationCallback);
		}
	}
}
