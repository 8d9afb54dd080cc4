/*
 * Builds an EscapeJson call from exactly one argument into a String-typed FunctionEvalInfo
 * carrying FunctionId and the call's name as written.
 */
using System;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class EscapeJsonFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly Guid FunctionId = Guid.Parse("4aeeed04-4da8-4edb-b894-2e7ca5b1e14a");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  IxbeLix.Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

			var result = engine.NewInfo<FunctionEvalInfo>();
			// The single argument is built through the engine as it is, and no type is imposed on
			// it. Reading Arguments[0] relies on the preceding check with bounds 1 and 1.
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.String;

			return result;
		}
	}
}
