/*
 * Compiles the TableLookup call: a table expression, a second argument, then pairs of arguments,
 * with one leftover argument taken as a default value. The table is resolved through the engine's
 * table builder and must not be null. Every argument is appended in authored order, and the call
 * is typed as a string.
 */
using System;
using System.ComponentModel;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class TableLookupFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("5b05f356-48f9-4ba2-bafd-1526db4f61ee");

		[EditorBrowsable(EditorBrowsableState.Never)]
		EvalInfo IFunctionBuilder.Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2);
			EvalInfo targetTableEval = engine.BuildEvalToTable(taskFrame, schemaContext, functionNode.Arguments[0], true);
			if (targetTableEval == null)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToADataElement(functionNode.Arguments[0].ToString()), sourceNode);
			}

			FunctionEvalInfo functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();
			functionEvalInfo.FunctionSyntax = CoreLanguageConstants.TableLookupFunctions.TableLookup;
			functionEvalInfo.FunctionId = FunctionId;
			functionEvalInfo.Arguments.Add(targetTableEval);
			functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));

			int c = 2;

			// Each pass takes two arguments, since c moves once by ++c and once by the loop. With
			// 5 arguments, indices 2 and 3 form a pair, c ends at 4 and index 4 becomes the
			// default. With 4 arguments there is no default, and with 2 there are neither pairs
			// nor a default.
			for (; (functionNode.Arguments.Count >= (c + 2)); c++)
			{
				functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[c]));
				functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[++c]));
			}

			if (c < functionNode.Arguments.Count)
			{
				EvalInfo defaultValueEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[c]);
				functionEvalInfo.Arguments.Add(defaultValueEvalInfo);
			}

			functionEvalInfo.ResultDataType = engine.DataTypes.String;
			return functionEvalInfo;
		}
	}
}
