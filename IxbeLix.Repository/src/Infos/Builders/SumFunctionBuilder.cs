/*
 * Builds Sum as an aggregate info: the checked collection from argument 0, with an optional field
 * path at index 2, becomes result argument 0, and the value expression from argument 1 becomes
 * result argument 1.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class SumFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("2e0561d4-08bc-4f7b-a24d-64cc0010b513");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs: 3);
			
			var result = engine.NewInfo<AggregateFunctionEvalInfo>();
			const int fieldPathArgIndex = 2;
			const int valueArgIndex = 1;

			// The collection is argument 0 and there is no sort argument; index 2 is read only
			// when it is given.
			CheckedEvalToCollection checkedCollectionEvalInfo = FunctionBuilderArgUtility.MakeCollectionEvalInfo(engine, taskFrame, schemaContext,
				0, -1, fieldPathArgIndex, functionNode.Arguments);
			// The value expression is built in the member context, not the outer one, so field
			// references in it resolve on collection members.
			EvalSchemaContext subContext = FunctionBuilderArgUtility.GetMemberSchemaContext(schemaContext, checkedCollectionEvalInfo);
			result.Arguments.Add(checkedCollectionEvalInfo.InnerEvalInfo);
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, subContext, functionNode.Arguments[valueArgIndex]));

			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			// Sum takes its result type straight from the value expression, with no widening here.
			result.ResultDataType = result.Arguments[valueArgIndex].ResultDataType;
			return result;
		}
	}
}
