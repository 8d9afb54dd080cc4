/*
 * Turns a parsed call of zero or one argument into a FunctionEvalInfo typed Integer, usable on all
 * platforms.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class MonthFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("48f75ff0-6d48-4926-8c09-b36948c6a6c7");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 0, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// The loop covers both allowed counts: zero arguments add nothing, and one argument
			// adds one info built by the engine. FunctionSyntax then records the name as it was
			// written.
			for (int i = 0; i < function.Arguments.Count; i++)
			{
				info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, function.Arguments[i]));
			}
			info.FunctionId = FunctionId;
			info.FunctionSyntax = function.Name;
			info.ResultDataType = engine.DataTypes.Integer;
			return info;
		}
	}
}
