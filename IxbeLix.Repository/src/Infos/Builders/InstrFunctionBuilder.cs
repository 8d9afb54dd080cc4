/*
 * Builds Instr from exactly two arguments, each built in the caller's schema context and stored in
 * call order, with an Integer result type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class InstrFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("b6e86fa9-12e7-4ca0-8dba-d58845756870");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs: 2);

			var result = engine.NewInfo<FunctionEvalInfo>();
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			// No type check is made on either argument here, unlike the comparison builders, and
			// the result type is Integer regardless of their types.
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.Integer;
			return result;
		}
	}
}
