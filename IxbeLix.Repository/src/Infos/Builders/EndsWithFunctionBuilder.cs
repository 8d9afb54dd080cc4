/*
 * Builds an EndsWith call of two or three arguments into a Boolean-typed FunctionEvalInfo carrying
 * FunctionId and the call's name.
 */
using System;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class EndsWithFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly Guid FunctionId = Guid.Parse("a67bcf1c-f3e0-43bf-9bdd-c1c0a3a4d1d2");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  IxbeLix.Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 3);

			var result = engine.NewInfo<FunctionEvalInfo>();
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			// The loop starts at 2, so it adds nothing for a two-argument call and only the third
			// argument otherwise. EndsWith(x, y) stores two entries, and EndsWith(x, y, z) stores
			// three in the same order. No argument is type-checked here.
			for (int i = 2; i < functionNode.Arguments.Count; i++)
				result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i]));
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.Boolean;

			return result;
		}
	}
}
