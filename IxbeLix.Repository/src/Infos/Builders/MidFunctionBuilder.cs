/*
 * Builds a Mid call of two or three arguments into a String-typed FunctionEvalInfo carrying
 * FunctionId and the call's name.
 */
using System;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class MidFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly Guid FunctionId = Guid.Parse("18b95cac-c97d-42b4-9844-00cba25700c8");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  IxbeLix.Repository.Expressions.ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 3);

			var result = engine.NewInfo<FunctionEvalInfo>();
			// Indexes 0 and 1 are always filled, and the loop adds index 2 only when a third
			// argument exists. Mid(s, 2) stores two entries, and Mid(s, 2, 3) stores three.
			// Reading [1] relies on the check with bounds 2 and 3.
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			for (int i = 2; i < functionNode.Arguments.Count; i++)
				result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i]));
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.String;

			return result;
		}
	}
}
