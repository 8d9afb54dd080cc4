/*
 * Builds GetMemberByIndex(collection, index[, orderBy[, filter]]), which picks the member at an
 * evaluated index from a collection that is optionally sorted, filtered or both. The public
 * overload chooses the collection builder. The private overload assembles the node with the
 * arguments collection, index and a boolean literal. It also gives the node the collection's
 * member context, so later expressions can address the chosen member.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class GetMemberByIndexFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("41a17048-08dc-4466-b372-a3220ce8de37");
        public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 4);

            var collectionNode = functionNode.Arguments[0];
            var indexNode = functionNode.Arguments[1];
            var orderBy = functionNode.Arguments.Count > 2 ? functionNode.Arguments[2] : null;
            var filter = functionNode.Arguments.Count > 3 ? functionNode.Arguments[3] : null;

            return BuildEvalToGetMemberByIndex(engine, taskFrame, schemaContext, collectionNode,
                indexNode, orderBy, filter);
        }

        /// <summary>
        /// nullIfNoMember is carried into the node as a literal boolean argument; Build never sets
        /// it, so expression syntax always gets false, while code calling this method directly can
        /// ask for true.
        /// </summary>
        public static EvalInfo BuildEvalToGetMemberByIndex(BuildEngine engine,
            BuildTaskFrame taskFrame, EvalSchemaContext schemaContext,
            ExpressionNode collection, ExpressionNode index,
            ExpressionNode orderBy = null, ExpressionNode filter = null,
            bool nullIfNoMember = false)
        {
            CheckedEvalToCollection collectionEvalInfo;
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
            // Only the checked collection is passed on, because the order-by and filter are
            // already folded into it.
            return BuildEvalToGetMemberByIndex(engine, taskFrame, schemaContext, collectionEvalInfo, index, nullIfNoMember);
        }

        private static EvalInfo BuildEvalToGetMemberByIndex(BuildEngine engine, BuildTaskFrame taskFrame,
            EvalSchemaContext schemaContext, CheckedEvalToCollection checkedCollectionEvalInfo, ExpressionNode index, bool nullIfNoMember = false)
        {
            var collectionEvalInfo = checkedCollectionEvalInfo.InnerEvalInfo;
            var functionEvalInfo = engine.NewInfo<AggregateFunctionEvalInfo>();
            functionEvalInfo.FunctionSyntax = "GetMemberByIndex";
            functionEvalInfo.FunctionId = FunctionId;

            functionEvalInfo.Arguments.Add(collectionEvalInfo);

            // The index is built in the caller's context, not the member's, so it may refer to
            // outer fields but not to fields of the collection member.
            var indexEval = engine.BuildEvalInfo(taskFrame, schemaContext, index);
            functionEvalInfo.Arguments.Add(indexEval);

            // Encoded as a third argument rather than a property, so each node from this builder
            // has exactly three arguments.
            var nullEval = nullIfNoMember
                ? LiteralBooleanFunctionBuilder.BuildEvalToLiteralBooleanTrue(engine)
                : LiteralBooleanFunctionBuilder.BuildEvalToLiteralBooleanFalse(engine);
            functionEvalInfo.Arguments.Add(nullEval);

            functionEvalInfo.ResultContext = collectionEvalInfo.ResultContext.GetMemberContext();

            return functionEvalInfo;
        }
    }
}
