/*
 * Builds a HasWhitespace call from exactly one argument into a Boolean-typed FunctionEvalInfo
 * carrying FunctionId and the call's name.
 */
using System;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class HasWhitespaceFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly Guid FunctionId = Guid.Parse("4290f4b5-7f97-45a1-b726-c1d56b5ed889");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  IxbeLix.Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

			var result = engine.NewInfo<FunctionEvalInfo>();
			// The argument is built through the engine with no type check. Indexing [0] directly
			// relies on the check with bounds 1 and 1 having passed.
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.Boolean;

			return result;
		}
	}
}
