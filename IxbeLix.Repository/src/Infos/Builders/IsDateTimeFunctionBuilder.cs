/*
 * Turns a parsed call of exactly one argument into a FunctionEvalInfo with a Boolean result on all
 * platforms, building that argument through the engine.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class IsDateTimeFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("f76dd972-186d-4310-8e67-2e864870d37d");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 1, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// Indexing the first argument without a check relies on the bounds of 1 passed above.
			// The resulting info has one entry in Arguments, followed by the fixed id, name and
			// type.
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Boolean;
			return info;
		}
	}
}
