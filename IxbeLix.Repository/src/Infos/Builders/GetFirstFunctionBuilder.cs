/*
 * Builds GetFirst nodes, which select one member of a collection. Make picks one of four
 * collection builders depending on which of order-by and filter is supplied, then sets the node's
 * result context to the collection's member context. CollectionLookup, GetFirstValue and GetMember
 * rely on that context. The first two pass the returned node to ChangeActiveContext before
 * building expressions over the selected member.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class GetFirstFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("a4609f0f-2df8-4c8c-875b-040dc03744c2");
        public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public static EvalInfo Make(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode collection, ExpressionNode orderBy = null, ExpressionNode filter = null)
        {
            var functionEvalInfo = engine.NewInfo<AggregateFunctionEvalInfo>();

            functionEvalInfo.FunctionSyntax = "GetFirst";
            functionEvalInfo.FunctionId = FunctionId;

            CheckedEvalToCollection collectionEvalInfo = null;
            // Order-by and filter are independent options: e.g. a filter alone takes the filtered
            // branch, and both together take the sorted-and-filtered branch.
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
            functionEvalInfo.Arguments.Add(collectionEvalInfo.InnerEvalInfo);

            FunctionBuilderArgUtility.GetMemberSchemaContext(schemaContext, collectionEvalInfo);
            // Setting the member context is what lets later expressions name the selected member's
            // fields.
            functionEvalInfo.ResultContext = collectionEvalInfo.InnerEvalInfo.ResultContext.GetMemberContext();

            return functionEvalInfo;
        }

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionNode = sourceNode as FunctionNode;
            // Counts outside one to three are rejected here with an explicit min-to-max message.
            if (functionNode.Arguments == null || functionNode.Arguments.Count < 1 || functionNode.Arguments.Count > 3)
                throw new BuildException(AuthoringErrorMessages.Factory.InvalidArgumentCountRequiresMinToMax("GetFirst", "1", "3"));

            EvalInfo evalInfo = null;
            switch (functionNode.Arguments.Count)
            {
                case 1:
                    evalInfo = Make(engine, taskFrame, schemaContext, functionNode.Arguments[0]);
                    break;
                case 2:
                    // Positional: a second argument is always the order-by, so a filter without
                    // ordering comes through GetMember or CollectionLookup, which pass filter by
                    // name.
                    evalInfo = Make(engine, taskFrame, schemaContext, functionNode.Arguments[0], functionNode.Arguments[1]);
                    break;
                case 3:
                    evalInfo = Make(engine, taskFrame, schemaContext, functionNode.Arguments[0], functionNode.Arguments[1], functionNode.Arguments[2]);
                    break;
            }

            return evalInfo;
        }
    }
}
