/*
 * Builds the node for a two-argument context call and packs both arguments into a
 * ContextValueEvalInfo. The first argument is built in the caller's schema context. The second is
 * built in a copy of that context whose active context is switched to the first argument's result.
 * The two static overloads let other builders make the same node from eval infos they have already
 * built, with "Context" as the default syntax and FunctionId as the default id. Before the context
 * argument is stored, EvalResultsInARealContainer decides whether it is kept as built or swapped
 * for its tail container eval.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	internal sealed class ContextFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("9f8aa81a-e25e-4ca3-99b6-6a30e183ce54");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Arguments[0] and Arguments[1] are read directly below, so this call must admit only
			// two-argument calls.
			FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 2, 2);

			EvalInfo contextEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[0]);
			// The second argument is built after this switch, so it is built against the first
			// argument's result and not against schemaContext as given.
			EvalSchemaContext newContext = schemaContext.ChangeActiveContext(contextEvalInfo);
			EvalInfo fieldEvalInfo = engine.BuildEvalInfo(taskFrame, newContext, sourceFunction.Arguments[1]);

			return BuildEvalToContextValueEvalInfo(engine, contextEvalInfo, fieldEvalInfo, sourceFunction.Name, FunctionId);
		}

		public static ContextValueEvalInfo BuildEvalToContextValueEvalInfo(BuildEngine engine, EvalInfo contextEvalInfo, EvalInfo fieldEvalInfo)
		{
		    return BuildEvalToContextValueEvalInfo(engine, contextEvalInfo, fieldEvalInfo, "Context", FunctionId);
		}

		public static ContextValueEvalInfo BuildEvalToContextValueEvalInfo(BuildEngine engine, EvalInfo contextEvalInfo, EvalInfo fieldEvalInfo, string functionSyntax, Guid functionId)
		{
		    ContextValueEvalInfo result = engine.NewInfo<ContextValueEvalInfo>();
		    // A value whose data type is not a container but which implements
		    // ILogicalContainerInfo is replaced by the eval to its tail container context. Every
		    // other eval, including any whose result context is not a value info, is stored
		    // unchanged.
		    result.ContextArg = EvalResultsInARealContainer(contextEvalInfo) ? contextEvalInfo : contextEvalInfo.GetEvalToTailContainerContext(engine);
		    result.ValueArg = fieldEvalInfo;
		    result.FunctionSyntax = functionSyntax;
		    result.FunctionId = functionId;
		    // The node's result context is the field argument's, so the whole call yields what the
		    // second argument yields.
		    result.ResultContext = fieldEvalInfo.ResultContext;

		    return result;
		}

		private static bool EvalResultsInARealContainer(EvalInfo evalInfo)
		{
			// Only value-info result contexts can produce false; every other result context falls
			// through to true.
			if (evalInfo.ResultContext.IsValueInfo)
			{
				ValueInfo lastExpectedContext = evalInfo.ResultContext.ToValueInfo();
				// Both conditions must hold to return false: a non-container data type and an
				// ILogicalContainerInfo value.
				if (!lastExpectedContext.DataType.IsContainer &&
				    lastExpectedContext as ILogicalContainerInfo != null)
				{
					return false;
				}
			}
			return true;
		}
	}

	//--------------------------------------------------------------------------------------------------------------
}
