/*
 * Builds the one-argument current-context function. When the schema context has no outer context,
 * no wrapper is made: the argument's own eval, built in the unchanged schema context, is returned.
 * Otherwise the argument is built in a fresh schema context created from the calling context. It
 * is then wrapped in a CurrentContextFunctionEvalInfo that takes over its result context.
 * BuildEvalToCurrentContext is public and static, so other builders can wrap an eval they have
 * already built in the same way.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Object,  Object> 

	internal sealed class CurrentContextFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("0a50c26a-d7e5-4144-90d6-f63d881a9f16");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Arguments[0] is read on the next line, so this call must admit exactly one argument.
			FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 1, 1);
			ExpressionNode argumentNode = sourceFunction.Arguments[0];

			if (!schemaContext.HasOuterContext)
			{
				return engine.BuildEvalInfo(taskFrame, schemaContext, argumentNode);
			}

			// EvalSchemaContext.New over CallingContext makes the argument build against the
			// calling context, not against schemaContext as given.
			EvalInfo argumentEvalInfo = engine.BuildEvalInfo(taskFrame, EvalSchemaContext.New(schemaContext.CallingContext), argumentNode);
			return BuildEvalToCurrentContext(engine, argumentEvalInfo, sourceFunction.Name);
		}

		public static EvalInfo BuildEvalToCurrentContext(BuildEngine engine, EvalInfo evalToAregument, string functionSyntax)
		{
			CurrentContextFunctionEvalInfo result = engine.NewInfo<CurrentContextFunctionEvalInfo>();
			result.FunctionId = CurrentContextFunctionBuilder.FunctionId;
			result.Arguments.Add(evalToAregument);
			// Arguments[0] is the argument added just above, so the node reports the same result
			// context as its only argument.
			result.ResultContext = result.Arguments[0].ResultContext;
			result.FunctionSyntax = functionSyntax;

			return result;
		}
	}

	//--------------------------------------------------------------------------------------------------------------
}
