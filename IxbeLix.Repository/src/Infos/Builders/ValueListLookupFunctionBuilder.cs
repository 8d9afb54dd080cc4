/*
 * Compiles the ValueListLookup call on the IxbeLix platform: a value list, a value to look up and
 * an optional third argument. The first argument must resolve to a value list or the build fails.
 * The others are built as plain expressions, all are appended in order, and the call is typed as a
 * string.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class ValueListLookupFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public static readonly Guid FunctionId = new Guid("97f505c2-0a95-4170-8c4e-8d4ee645a2e2");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 3);

			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();
			functionEvalInfo.FunctionSyntax = CoreLanguageConstants.TableLookupFunctions.ValueListLookup;
			functionEvalInfo.FunctionId = FunctionId;
			functionEvalInfo.ResultDataType = engine.DataTypes.String;

			var valueList = engine.BuildEvalToValueList(taskFrame, schemaContext, functionNode.Arguments[0], true, true);

			if (!valueList.ResultDataType.IsValueList)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToAValueList(functionNode.Arguments[0].ToString()), sourceNode);
			}

			var selectedValueEval = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]);

			functionEvalInfo.Arguments.Add(valueList);
			functionEvalInfo.Arguments.Add(selectedValueEval);
			// The third argument is added only when present, so the call holds two or three
			// argument infos.
			if (functionNode.Arguments.Count > 2)
			{
				functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[2]));
			}

			return functionEvalInfo;
		}
	}
}
