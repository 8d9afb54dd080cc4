/*
 * Compiles a one-argument call that turns a field expression into that field's value list, on the
 * IxbeLix platform only. The argument is built first and its result must resolve to a field. The
 * engine's value-list eval for that field is returned as is, with no FunctionEvalInfo wrapped
 * around it.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class GetFieldValueListFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public static readonly Guid FunctionId = new Guid("da6274f9-fa44-4db8-b2fa-90fd7c59f10d");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode as FunctionNode;

			// Exactly one argument is accepted; any other count, including zero, is an authoring
			// error reported against the call node.
			if (functionNode.Arguments.Count != 1)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.InvalidArgumentCountRequiresOne(CoreLanguageConstants.TableLookupFunctions.GetFieldValueList), sourceNode);
			}

			var fieldNodeEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]);

			if (!fieldNodeEvalInfo.ResultContext.IsFieldInfo)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToAField(functionNode.Arguments[0].ToString()), sourceNode);
			}

			return engine.BuildEvalToFieldValueList(taskFrame, (FieldInfo)fieldNodeEvalInfo.ResultContext.ToValueInfo());
		}
	}
}
