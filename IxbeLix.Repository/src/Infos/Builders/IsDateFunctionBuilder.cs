/*
 * Turns a parsed call of exactly one argument into a FunctionEvalInfo with a Boolean result,
 * available on all platforms.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class IsDateFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("0962f481-b885-4f17-a297-e612702132c1");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 1, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// Arguments[0] is read directly, which relies on minArgs: 1. FunctionSyntax keeps the
			// name as written in the call, while FunctionId stays the same fixed Guid for every
			// call.
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Boolean;
			return info;
		}
	}
}
