/*
 * Builds GetFirstValue(collection, member, default[, orderBy[, filter]]) for the IxbeLix platform.
 * GetFirst chooses the member, applying the optional ordering and filter, and the member
 * expression is evaluated on it; the default covers the case with no member. Build only splits the
 * arguments, and BuildEvalToGetFirstValue is the reusable entry. It produces a node with three
 * arguments in first-member, member, default order under GetMemberValueFunctionBuilder's id.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class GetFirstValueFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("f3cbbf49-5952-46a3-a566-b4cc707fbe09");
        public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionNode = sourceNode.Assert_FunctionNode(engine, this, 3, 5);

            var collectionNode = functionNode.Arguments[0];
            var memberValueNode = functionNode.Arguments[1];
            var defaultValueNode = functionNode.Arguments[2];
            var orderBy = functionNode.Arguments.Count > 3 ? functionNode.Arguments[3] : null;
            // Filter is the fifth argument, so in expression syntax it can be given only together
            // with an order-by.
            var filter = functionNode.Arguments.Count > 4 ? functionNode.Arguments[4] : null;
            
            return BuildEvalToGetFirstValue(engine, taskFrame, schemaContext, collectionNode, memberValueNode, defaultValueNode, orderBy, filter);
        }

        public static EvalInfo BuildEvalToGetFirstValue(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode collection, ExpressionNode memberValue, ExpressionNode defaultValue, ExpressionNode orderBy = null, ExpressionNode filter = null)
        {
            var functionEvalInfo = engine.NewInfo<AggregateFunctionEvalInfo>();

            functionEvalInfo.FunctionSyntax = "GetFirstValue";
            functionEvalInfo.FunctionId = GetMemberValueFunctionBuilder.FunctionId;

            // Get the first member of the collection
            var getFirstEvalInfo = GetFirstFunctionBuilder.Make(engine, taskFrame, schemaContext, collection, orderBy, filter);
            functionEvalInfo.Arguments.Add(getFirstEvalInfo);

            // Calling GetFirst() on the collection changed the schema context to refer to a member of the collection.
            var memberOfCollectionSchemaContext = schemaContext.ChangeActiveContext(getFirstEvalInfo);

            // Now we can build the memberToRetrieve arg using the new context.
            var memberEvalInfo = engine.BuildEvalInfo(taskFrame, memberOfCollectionSchemaContext, memberValue);
            functionEvalInfo.Arguments.Add(memberEvalInfo);

            // The default is built in the caller's context rather than the member's, so its field
            // names do not resolve against the collection member.
            var evalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, defaultValue);
            
            // Member and default must reconcile to one type, which then becomes the result type;
            // if they cannot, the build stops here.
            if (!EvalInfo.TryReconcileMultiplePotentialResultDataTypes(engine, memberEvalInfo.ResultDataType, evalInfo.ResultDataType, out var newResultDataType))
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("GetFirstValue() only supports returning default values which are compatible with the result value"));
            functionEvalInfo.Arguments.Add(evalInfo);

            functionEvalInfo.ResultDataType = newResultDataType;
            

            // Checked on the reconciled type, so entity or collection members are rejected even
            // when the default matched them.
            if (!functionEvalInfo.ResultDataType.IsPrimitive)
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("GetFirstValue() only supports returning primitive values"));

            return functionEvalInfo;
        }
    }
}
