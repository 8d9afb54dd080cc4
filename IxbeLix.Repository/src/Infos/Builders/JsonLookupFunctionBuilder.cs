/*
 * Compiles a JSON lookup that takes a payload, a path and optionally more arguments. Each argument
 * is built and appended as is, in authored order. The call is typed as a string.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class JsonLookupFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("835f9a39-39e4-4bb6-9fee-c0fe05b98729");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 3);
			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();

			// Payload
			functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			// Path
			functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			// Paths
			for (var i = 2; i < functionNode.Arguments.Count; i++)
			{
				functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i]));
			}

			functionEvalInfo.FunctionId = FunctionId;
			functionEvalInfo.FunctionSyntax = functionNode.Name;
			functionEvalInfo.ResultDataType = engine.DataTypes.String;
			return functionEvalInfo;
		}
	}
}
