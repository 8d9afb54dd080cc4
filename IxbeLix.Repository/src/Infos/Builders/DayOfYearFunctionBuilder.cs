using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Allows zero or one argument and returns an Integer. It is limited to the IxbeLix platform,
	/// unlike the day and month builders, which target all platforms.
	/// </summary>
	internal sealed class DayOfYearFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("31596f1e-e00b-4ecd-b4ac-0583f76aecbb");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// The assert bounds the count at one, so the loop runs at most once.
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 0, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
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
