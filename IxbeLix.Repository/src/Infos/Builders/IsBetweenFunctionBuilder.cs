/*
 * Builds IsBetween from exactly three arguments, stored in call order, with a Boolean result.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class IsBetweenFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("6076be58-46d4-4e42-9940-db759250e3a4");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 3, maxArgs: 3);
			
			// Unlike the operator builders, the info is created directly with NewInfo rather than
			// obtained from the engine's operator helper.
			var result = engine.NewInfo<FunctionEvalInfo>();
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[2]));
			// All three argument types are checked together for scalar comparison after all three
			// are built, so each must be comparable with the others.
			engine.EnsureEvalTypesSupportScalarComparison(result.Arguments);
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.Boolean;
			return result;
		}
	}
}
