/*
 * Compiles a two-argument membership test that yields a Boolean. The first argument must resolve
 * to a value list and the second is the value to look for. Both argument infos are appended in
 * that order, list then value.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class IsInValueListFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("45fe72f7-2d0d-4f68-a297-2b9f89e8c955");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 2);

			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();
			functionEvalInfo.FunctionSyntax = CoreLanguageConstants.GeneralFunctions.IsInValueList;
			functionEvalInfo.FunctionId = FunctionId;

			// The list is built and checked before the second argument is built, so a bad list is
			// reported first.
			EvalInfo valueList = engine.BuildEvalToValueList(taskFrame, schemaContext, functionNode.Arguments[0], true, true);

			if (!valueList.ResultDataType.IsValueList)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToAValueList(functionNode.Arguments[0].ToString()), sourceNode);
			}

			EvalInfo selectedValueEval = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]);

			functionEvalInfo.Arguments.Add(valueList);
			functionEvalInfo.Arguments.Add(selectedValueEval);
			functionEvalInfo.ResultDataType = engine.DataTypes.Boolean;
			return functionEvalInfo;
		}
	}
}
