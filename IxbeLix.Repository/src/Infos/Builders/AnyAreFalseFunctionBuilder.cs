/*
 * Produces the eval info for a Boolean function over any number of bool-castable arguments; each
 * argument node is built by the engine, checked, and kept in call order.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class AnyAreFalseFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("ea8876d9-00d9-407c-9829-644f5dc7eabd");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 0);

			var result = engine.NewInfo<FunctionEvalInfo>();
			for (int i = 0, l = functionNode.Arguments.Count; i < l; i++)
			{
				result.Arguments.Add(FunctionBuilderArgUtility.VerifyCanCastToBool(engine, engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i])));
			}
			// The Build body matches the other all/any builders, so this FunctionId is what marks
			// the info as this function, while FunctionSyntax keeps the name as written.
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.Boolean;
			return result;
		}
	}
}
