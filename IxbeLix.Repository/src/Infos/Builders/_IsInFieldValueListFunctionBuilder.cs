/*
 * Builds a Boolean test from a one-argument call by building that same argument twice: once
 * through BuildEvalToValueList as a value list, and once as an ordinary expression. The list goes
 * first in Arguments and the plain value second.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class _IsInFieldValueListFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("bdf11f4b-13e1-4a1b-b79e-3412d3a23efa");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

			var evalInfo = engine.NewInfo<FunctionEvalInfo>();
			evalInfo.FunctionSyntax = "_IsInFieldValueList";
			evalInfo.FunctionId = FunctionId;
			var expressionNode = functionNode.Arguments[0];
			var fieldListEvalInfo = engine.BuildEvalToValueList(taskFrame, schemaContext, expressionNode, true, true, null);

			// The value-list build must report IsValueList; otherwise a BuildException carrying
			// the argument's text and sourceNode is thrown before the second build.
			if (!fieldListEvalInfo.ResultDataType.IsValueList)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToAValueList(expressionNode.ToString()), sourceNode);
			}

			var stringEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, expressionNode);

			evalInfo.Arguments.Add(fieldListEvalInfo);
			evalInfo.Arguments.Add(stringEvalInfo);
			evalInfo.ResultDataType = engine.DataTypes.Boolean;

			return evalInfo;
		}
	}
}
