/*
 * Compiles the Lookup call on the IxbeLix platform: a table expression, two more arguments and an
 * optional fourth. The first argument goes through the engine's table builder and must yield a
 * table eval. The rest are built as ordinary expressions and appended in order, and the call is
 * typed as a string.
 */
using System;
using System.ComponentModel;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class LookupFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public static readonly Guid FunctionId = new Guid("79de43fa-accf-4704-b5d4-1110248c6c31");

		/// <summary>
		/// This is implemented explicitly on the interface and hidden from editor browsing, so
		/// callers reach it only through an IFunctionBuilder reference.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		EvalInfo IFunctionBuilder.Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 3, 4);

			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();
			EvalInfo targetTableEval = engine.BuildEvalToTable(taskFrame, schemaContext, functionNode.Arguments[0], true);

			// A null from the table builder is reported as an expression that does not resolve to
			// a data element.
			if (targetTableEval == null)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToADataElement(functionNode.Arguments[0].ToString()), sourceNode);
			}

			functionEvalInfo.Arguments.Add(targetTableEval);
			functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[2]));

			if (functionNode.Arguments.Count > 3)
			{
				functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[3]));
			}

			functionEvalInfo.ResultDataType = engine.DataTypes.String;
			functionEvalInfo.FunctionSyntax = CoreLanguageConstants.TableLookupFunctions.Lookup;
			functionEvalInfo.FunctionId = FunctionId;
			return functionEvalInfo;
		}
	}
}
