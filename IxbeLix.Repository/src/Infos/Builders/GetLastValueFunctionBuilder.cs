/*
 * Builds GetLastValue(collection, member, default[, orderBy[, filter]]) for the IxbeLix platform
 * as a member-value node under GetMemberValueFunctionBuilder's id. GetLast picks the member, and
 * the member expression is built in that member's context while the default is built in the
 * caller's. The two types are reconciled into the result type, which must be primitive. Arguments
 * are stored as last-member source, member expression, default.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class GetLastValueFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("a362b41b-8d66-40d9-a769-147a47641379");
        public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionNode = sourceNode.Assert_FunctionNode(engine, this, 3, 5);

            var functionEvalInfo = engine.NewInfo<AggregateFunctionEvalInfo>();

            functionEvalInfo.FunctionSyntax = "GetLastValue";
            functionEvalInfo.FunctionId = GetMemberValueFunctionBuilder.FunctionId;

            var collectionNode = functionNode.Arguments[0];
            // Positions 3 and 4 are optional, and a filter can only be supplied after an order-by.
            var orderBy = functionNode.Arguments.Count > 3 ? functionNode.Arguments[3] : null;
            var filter = functionNode.Arguments.Count > 4 ? functionNode.Arguments[4] : null;

            var getLastEvalInfo = GetLastFunctionBuilder.BuildEvalToGetLast(engine, taskFrame, schemaContext, collectionNode, orderBy, filter);
            functionEvalInfo.Arguments.Add(getLastEvalInfo);

            // Calling GetLast() on the collection changed the schema context to refer to a member of the collection.
            var memberOfCollectionSchemaContext = schemaContext.ChangeActiveContext(getLastEvalInfo);

            // Now we can build the memberToRetrieve arg using the new context.
            var memberToReturn = functionNode.Arguments[1];
            var memberToReturnEvalInfo = engine.BuildEvalInfo(taskFrame, memberOfCollectionSchemaContext, memberToReturn);
            functionEvalInfo.Arguments.Add(memberToReturnEvalInfo);

            var defaultValue = functionNode.Arguments[2];
            // Built in the outer context, not the member's, so its field names refer to the
            // caller's record.
            var defaultValueEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, defaultValue);

            if (!EvalInfo.TryReconcileMultiplePotentialResultDataTypes(engine, memberToReturnEvalInfo.ResultDataType, defaultValueEvalInfo.ResultDataType, out var newResultDataType))
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("GetLastValue() only supports returning default values which are compatible with the result value"));
            functionEvalInfo.Arguments.Add(defaultValueEvalInfo);

            // The reconciled type replaces the member's own type as the result type.
            functionEvalInfo.ResultDataType = newResultDataType;

            if (!functionEvalInfo.ResultDataType.IsPrimitive)
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("GetLastValue() only supports returning primitive values"));

            return functionEvalInfo;
        }
    }
}
