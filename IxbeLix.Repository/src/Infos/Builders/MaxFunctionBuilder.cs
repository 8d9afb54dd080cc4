/*
 * Builds Max as an aggregate info: argument 0 becomes a checked collection with an optional field
 * path at index 2, and argument 1 is a value expression built in the member schema context.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class MaxFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("75eb6ba5-1a9f-4a5c-b7bf-6bb9f71f275a");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs:3);

			var result = engine.NewInfo<AggregateFunctionEvalInfo>();
			
			const int fieldPathArgIndex = 2;
			const int valueArgIndex = 1;

			// The collection is argument 0 and there is no sort argument; index 2 is read only
			// when it is given.
			CheckedEvalToCollection checkedCollectionEvalInfo = FunctionBuilderArgUtility.MakeCollectionEvalInfo(engine, taskFrame, schemaContext, 
				0, -1, fieldPathArgIndex, functionNode.Arguments);

			// The value expression is built in the member context from GetMemberSchemaContext, so
			// its references resolve on collection members rather than in the outer context.
			EvalSchemaContext subContext = FunctionBuilderArgUtility.GetMemberSchemaContext(schemaContext, checkedCollectionEvalInfo);
			result.Arguments.Add(checkedCollectionEvalInfo.InnerEvalInfo);
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, subContext, functionNode.Arguments[valueArgIndex]));

			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			// Index 1 matches in both lists because the collection info is added first; Max
			// returns the value expression's type.
			result.ResultDataType = result.Arguments[valueArgIndex].ResultDataType;
			return result;
		}
	}
}
