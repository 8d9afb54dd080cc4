/*
 * Builds a Left call from exactly two arguments into a String-typed FunctionEvalInfo carrying
 * FunctionId and the call's name.
 */
using System;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class LeftFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly Guid FunctionId = Guid.Parse("5ca3a8ed-2eb7-4f16-ab19-19e7148ef5ab");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  IxbeLix.Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 2);

			var result = engine.NewInfo<FunctionEvalInfo>();
			// Both arguments are built in source order into indexes 0 and 1, and neither is
			// type-checked here. The fixed indexing depends on the check with bounds 2 and 2
			// above.
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.String;

			return result;
		}
	}
}
