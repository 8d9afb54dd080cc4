/*
 * Turns a function call into a node typed as a value list, whose arguments are the engine's builds
 * of each source argument and whose syntax keeps the call's own name.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Every argument becomes an element in order; zero arguments are allowed and give an empty
	/// list.
	/// </summary>
	internal sealed class ToValueListFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("8aaa91c1-aa6d-4758-894f-00083c2f367c");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// The minimum of zero with no upper bound lets any argument count pass this check.
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 0);

			var functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();

			for (int count = functionNode.Arguments.Count, i = 0; i < count; i++)
			{
				functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i]));
			}

			functionEvalInfo.FunctionId = FunctionId;
			functionEvalInfo.FunctionSyntax = functionNode.Name;
			// The node is typed as a value list whatever the element types are.
			functionEvalInfo.ResultDataType = engine.DataTypes.ValueList;
			return functionEvalInfo;
		}
	}
}
