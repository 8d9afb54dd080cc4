/*
 * Turns a parsed call of exactly one argument into a FunctionEvalInfo typed Boolean, usable on all
 * platforms.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class IsLeapYearFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("7a59be2e-b88b-439c-a3d4-e14aa5bbc67d");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 1, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// The single argument at index 0 is safe to read only because both bounds above are 1.
			// It is built by the engine before the id, syntax and result type are set.
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[0]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Boolean;
			return info;
		}
	}
}
