/*
 * Builds a node that evaluates its single argument in the outer schema context. Build uses the
 * function name as the syntax and delegates to BuildEvalToEvaluateInOuterContext, whose shorter
 * overload defaults the syntax to "OuterContext". That method raises a BuildException when there
 * is no outer context. Otherwise it records the outer active context's expected container, builds
 * the argument inside schemaContext.OuterContext, and hands both to BuildEvalToOuterContext.
 * BuildEvalToOuterContext wraps the argument in an OuterContextFunctionEvalInfo that takes over
 * the argument's result context.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Object,  Object> 

	internal sealed class OuterContextFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("f95af1fe-8f57-4439-94b7-9d667d802c65");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// The name is read through As<FunctionNode>() before Assert_FunctionNode runs, and it
			// is the name passed on as the node's syntax.
			string functionName = sourceNode.As<FunctionNode>().Name;
			// Arguments[0] is read on the next line, so this call must admit exactly one argument.
			FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 1, 1);
			return BuildEvalToEvaluateInOuterContext(engine, taskFrame, functionName, schemaContext, sourceFunction.Arguments[0]);
		}

		internal static EvalInfo BuildEvalToEvaluateInOuterContext(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode expressioNode)
		{
			return BuildEvalToEvaluateInOuterContext(engine, taskFrame, "OuterContext", schemaContext, expressioNode);
		}

		internal static EvalInfo BuildEvalToEvaluateInOuterContext(BuildEngine engine, BuildTaskFrame taskFrame, string functionSyntax, EvalSchemaContext schemaContext, ExpressionNode expressioNode)
		{
			// Checked first because schemaContext.OuterContext is dereferenced twice below.
			if (!schemaContext.HasOuterContext)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.OuterContextIsNotAvailable());
			}

			// Taken from the outer context's active context before the argument is built, and
			// stored on the node as ExpectedOuterContainer.
			ContainerInfo expectedOuterContainer = schemaContext.OuterContext.ActiveContext.ExpectedCurrentContainerInfo;
			// The argument is built in the outer schema context itself, so it is built against
			// that context and not against schemaContext.
			EvalInfo argumentEval = engine.BuildEvalInfo(taskFrame, schemaContext.OuterContext, expressioNode);

			return BuildEvalToOuterContext(engine, expectedOuterContainer, argumentEval, functionSyntax);
		}

		internal static OuterContextFunctionEvalInfo BuildEvalToOuterContext(BuildEngine engine, ContainerInfo expectedOuterContainer, EvalInfo argumentEval, string functionSyntax)
		{
			OuterContextFunctionEvalInfo result = engine.NewInfo<OuterContextFunctionEvalInfo>();
			result.FunctionId = OuterContextFunctionBuilder.FunctionId;
			result.ExpectedOuterContainer = expectedOuterContainer;
			result.Arguments.Add(argumentEval);
			// Arguments[0] is the argument added just above, so the node passes on its argument's
			// result context unchanged.
			result.ResultContext = result.Arguments[0].ResultContext;
			result.FunctionSyntax = functionSyntax;
			return result;
		}

	}

	//--------------------------------------------------------------------------------------------------------------
}
