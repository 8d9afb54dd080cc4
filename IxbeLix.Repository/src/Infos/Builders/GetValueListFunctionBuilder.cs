/*
 * Compiles a value-list call whose first argument is the list source and whose further arguments
 * are passed along by position. The extra arguments are built in order into unnamed pairs and
 * handed to the engine's value-list builder with the first argument. The result must be a value
 * list, and the returned FunctionEvalInfo wraps it and takes on its result context.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class GetValueListFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("42c36c03-9de7-4fb7-99f5-47e8e92fa087");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1);

			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();
			functionEvalInfo.FunctionSyntax = CoreLanguageConstants.GeneralFunctions.GetValueList;
			functionEvalInfo.FunctionId = FunctionId;

			var namedExpressions = new List<NamedEvalValuePairInfo>();

			// The loop starts at 1 because argument 0 is the list source; since OrdinalIndex is i
			// - 1, arguments (list, a, b) give pairs with ordinals 0 and 1.
			for (int i = 1; i < functionNode.Arguments.Count; i++)
			{
				var arg = functionNode.Arguments[i];
				EvalInfo evalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, arg);

				var nvp = engine.NewInfo<NamedEvalValuePairInfo>();
				nvp.Name = null;
				nvp.OrdinalIndex = i - 1;
				nvp.ValueEvalInfo = evalInfo;

				namedExpressions.Add(nvp);
			}

			var resultEvalInfo = engine.BuildEvalToValueList(taskFrame, schemaContext, functionNode.Arguments[0], true, true, namedExpressions);

			if (!resultEvalInfo.ResultDataType.IsValueList)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToAValueList(functionNode.Arguments[0].ToString()), sourceNode);
			}

			functionEvalInfo.Arguments.Add(resultEvalInfo);
			functionEvalInfo.ResultContext = resultEvalInfo.ResultContext;
			return functionEvalInfo;
		}
	}
}
