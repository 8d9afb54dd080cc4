/*
 * Compiles a call that invokes a method on an entity, on the IxbeLix platform only. Arguments are
 * built and appended in authored order: entity, method name, then any parameters. The call is
 * typed as a string whatever the method is.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class InvokeEntityMethodFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public static readonly Guid FunctionId = new Guid("0a21aebf-1dcf-45e6-b2a0-ba0524232928");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2);

			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();

			// Input entity
			functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));

			// Method name
			functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));

			// Method parameters
			for (int i = 2, c = functionNode.Arguments.Count; i < c; i++)
			{
				functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i]));
			}

			functionEvalInfo.FunctionId = FunctionId;
			// The syntax recorded is the name as written in the call node rather than a constant.
			functionEvalInfo.FunctionSyntax = functionNode.Name;
			functionEvalInfo.ResultDataType = engine.DataTypes.String;
			return functionEvalInfo;
		}
	}
}
