/*
 * Builds CollectionLookup(collection, member, filter[, default]) as a member-value node. The first
 * collection member passing the filter is selected, the member expression is evaluated against it,
 * and the optional default supplies the value otherwise. The node reuses
 * GetMemberValueFunctionBuilder's function id, the same id GetFirstValue and GetLastValue assign.
 * Its arguments are ordered first-member source, member expression, then the default when one is
 * given.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class CollectionLookupFunctionBuilder : IFunctionBuilder
    {
        #region Properties...

        public static readonly Guid FunctionId = new Guid("8e930b6a-16ee-4468-b312-a79b110b02a8");
        public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        #endregion


        #region Implementation...

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionNode = sourceNode.Assert_FunctionNode(engine, this, 3, 4);

            var functionEvalInfo = engine.NewInfo<AggregateFunctionEvalInfo>();
            functionEvalInfo.FunctionSyntax = "CollectionLookup";
            functionEvalInfo.FunctionId = GetMemberValueFunctionBuilder.FunctionId;

            // Get all arguments.
            var collectionReference = functionNode.Arguments[0];
            var memberToReturn = functionNode.Arguments[1];
            var collFilter = functionNode.Arguments[2];
            var defaultValue = functionNode.Arguments.Count == 4 ? functionNode.Arguments[3] : null;

            // Convert the collection arguments into a collection logically accessed via a GetFirst function.
            var getFirstEvalInfo = GetFirstFunctionBuilder.Make(engine, taskFrame, schemaContext, collectionReference, filter: collFilter);
            functionEvalInfo.Arguments.Add(getFirstEvalInfo);

            // Calling GetFirst() on the collection changed the schema context to refer to a member of the collection.
            var memberOfCollectionSchemaContext = schemaContext.ChangeActiveContext(getFirstEvalInfo);

            // Now we can build the memberToRetrieve arg using the new context.
            var memberToReturnEvalInfo = engine.BuildEvalInfo(taskFrame, memberOfCollectionSchemaContext, memberToReturn);
            functionEvalInfo.ResultDataType = memberToReturnEvalInfo.ResultDataType;
            functionEvalInfo.Arguments.Add(memberToReturnEvalInfo);

            // If the user provided a default value ...
            if (defaultValue != null)
            {
                // Built in the caller's context rather than the member's, so its field names
                // resolve against the outer record, not the selected collection member.
                var defaultValueEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, defaultValue);

                // Check compatibility of the eval infos.
                if (!EvalInfo.TryReconcileMultiplePotentialResultDataTypes(engine, functionEvalInfo.ResultDataType, defaultValueEvalInfo.ResultDataType, out var newResultDataType))
                    throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("CollectionLookup function only supports returning default values which are compatible with the result value"));
                // The reconciled type, not the member's own type, becomes the result type.
                functionEvalInfo.ResultDataType = newResultDataType;
                functionEvalInfo.Arguments.Add(defaultValueEvalInfo);
            }

            // Checked after reconciliation, so a non-primitive member fails even when a default is
            // given; with no default the member's type alone is checked.
            if (!functionEvalInfo.ResultDataType.IsPrimitive)
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("CollectionLookup function only supports returning primitive values"));

            return functionEvalInfo;
        }

        #endregion
    }
}
