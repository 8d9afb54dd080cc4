/*
 * Turns a parsed call of zero or one argument into a FunctionEvalInfo with an Integer result,
 * available on all platforms.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class DayFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("a8200899-b8d7-4204-829d-200287cc0952");
		
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode function = sourceNode.Assert_FunctionNode(engine, this, minArgs: 0, maxArgs: 1);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// With zero arguments the loop adds nothing, and Arguments stays as NewInfo returned
			// it. With one argument, a single built info is added. FunctionId is fixed, while
			// FunctionSyntax copies the name as written.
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
