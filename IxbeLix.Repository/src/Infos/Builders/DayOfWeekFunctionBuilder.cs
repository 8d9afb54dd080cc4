using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Allows zero or one argument and returns an Integer. The target is only the IxbeLix platform,
	/// so rules using this function cannot run on other platforms.
	/// </summary>
	internal sealed class DayOfWeekFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("724df32f-a88d-4dfd-ae69-428090d56d80");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Rejects more than one argument before the loop reads any of them; with zero
			// arguments the loop adds nothing.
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
