/*
 * Builds an EscapeXml call from exactly one argument into a String-typed FunctionEvalInfo carrying
 * FunctionId and the call's name as written.
 */
using System;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class EscapeXmlFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly Guid FunctionId = Guid.Parse("1cb7fed9-426d-4569-82da-16ba2a3218ba");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  IxbeLix.Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

			var result = engine.NewInfo<FunctionEvalInfo>();
			// Only index 0 is read, and no count test is made here. This depends on the check with
			// bounds 1 and 1 above having rejected any other argument count.
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.String;

			return result;
		}
	}
}
