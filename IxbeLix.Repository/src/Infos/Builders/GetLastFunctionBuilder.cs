/*
 * Builds GetLast nodes that select the last member of a collection, with the same four-way choice
 * of plain, sorted, filtered or sorted-and-filtered source as GetFirst. The node carries this
 * builder's id and the collection's member context as its result context. GetLastValue switches to
 * that context before building its member expression.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class GetLastFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("042b3d2f-b77f-45f1-87f8-e6f49fc59b70");
        public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 3);
            // The default branch reads three arguments, so it depends on the assertion above
            // having capped the count; a second argument is always the order-by.
            switch (functionNode.Arguments.Count)
            {
                case 1: return BuildEvalToGetLast(engine, taskFrame, schemaContext, functionNode.Arguments[0]);
                case 2: return BuildEvalToGetLast(engine, taskFrame, schemaContext, functionNode.Arguments[0], functionNode.Arguments[1]);
                default: return BuildEvalToGetLast(engine, taskFrame, schemaContext, functionNode.Arguments[0], functionNode.Arguments[1], functionNode.Arguments[2]);
            }
        }

        public static EvalInfo BuildEvalToGetLast(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode collection, ExpressionNode orderBy = null, ExpressionNode filter = null)
        {
            var functionEvalInfo = engine.NewInfo<AggregateFunctionEvalInfo>();

            functionEvalInfo.FunctionSyntax = "GetLast";
            functionEvalInfo.FunctionId = FunctionId;

            CheckedEvalToCollection collectionEvalInfo = null;
            if (orderBy == null && filter == null)
            {
                collectionEvalInfo = FunctionEvalInfo.MakeGetCollectionEvalInfo(engine, taskFrame, schemaContext, collection);
            }
            else if (filter == null)
            {
                collectionEvalInfo = FunctionEvalInfo.MakeGetSortedCollectionEvalInfo(engine, taskFrame, schemaContext, collection, orderBy);
            }
            else if (orderBy == null)
            {
                collectionEvalInfo = FunctionEvalInfo.MakeGetFilteredCollectionEvalInfo(engine, taskFrame, schemaContext, collection, filter);
            }
            else
            {
                collectionEvalInfo = FunctionEvalInfo.MakeGetSortedFilteredCollectionEvalInfo(engine, taskFrame, schemaContext, collection, orderBy, filter);
            }
            // Only the collection's inner node is stored as the argument; the checked wrapper is
            // used to reach its context.
            functionEvalInfo.Arguments.Add(collectionEvalInfo.InnerEvalInfo);

            FunctionBuilderArgUtility.GetMemberSchemaContext(schemaContext, collectionEvalInfo);
            var collectionInfo = collectionEvalInfo.CollectionInfo;
            // Member context of the collection, so expressions built after ChangeActiveContext on
            // this node address the selected member.
            functionEvalInfo.ResultContext = collectionEvalInfo.InnerEvalInfo.ResultContext.GetMemberContext();

            return functionEvalInfo;
        }
    }
}
