/*
 * Builds a boolean expression that tells whether an entity of a named type can be reached from a
 * starting value, optionally one that passes a filter. The entity type is looked up by full name,
 * the start is built from argument 1, and the filter from argument 2 in the target entity's own
 * context. GetRecursiveLogic then walks the start's container schema depth first. For each path
 * that reaches the target it emits null checks for single fields and count-greater-than-zero tests
 * for collection fields, joining sibling paths with OR. If no path exists, the call folds to the
 * literal false at build time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class ChildEntityExistsFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("f08c0f3c-0f9e-4e83-bec8-609047b4461f");
        public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 3);

            // Argument 0 must be a field node whose name is an entity's full name; the cast fails
            // for any other node kind, and the lookup below is an exact, case-sensitive string
            // match.
            var targetEntityName = ((FieldNode)functionNode.Arguments[0]).Name;
            var targetEntity = engine.RuleAppInfo.DataTypes.Entities.FirstOrDefault(i => i.FullName == targetEntityName);
            if (targetEntity == null)
                throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToAnEntity(targetEntityName));

            var collectionEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]);

            EvalInfo filterEvalInfo;
            bool hasFilter = functionNode.Arguments.Count > 2;
            if (hasFilter)
                filterEvalInfo = engine.BuildEvalInfo(taskFrame, EvalSchemaContext.New(targetEntity), functionNode.Arguments[2]);
            else filterEvalInfo = LiteralBooleanFunctionBuilder.BuildEvalToLiteralBooleanTrue(engine);

            // Holds only the containers on the current descent path; GetRecursiveLogic pushes and
            // pops around each level to detect schemas that refer back to themselves.
            var containerRecursionStack = new Stack<ContainerInfo>();
            bool targetContainerIsCurrent;
            if (collectionEvalInfo.ResultDataType.IsContainer)
            {
                var containerInfo = collectionEvalInfo.ResultDataType.ToContainerInfo();
                if (GetRecursiveLogic(engine, containerRecursionStack, containerInfo, targetEntity, hasFilter, filterEvalInfo, out var evalInfo, out targetContainerIsCurrent))
                {
                    // The starting container is itself the target entity: it must be non-null
                    // and pass the filter.
                    if (targetContainerIsCurrent)
                        return engine.BuildEvalToAndOperator(engine.BuildEvalToNotFunction(engine.BuildEvalToIsNullFunction(collectionEvalInfo)), engine.BuildEvalToContextValueEvalInfo(collectionEvalInfo, evalInfo));
                    // The walk's expression is evaluated inside the start value; e.g. a start
                    // Order whose non-complex Customer field is the target, with no filter, yields
                    // just "Customer is not null" evaluated on that Order.
                    return engine.BuildEvalToContextValueEvalInfo(collectionEvalInfo, evalInfo);
                }
                // No field path reaches the target, so the answer is known at build time.
                return LiteralBooleanFunctionBuilder.BuildEvalToLiteralBooleanFalse(engine);
            }
            if (collectionEvalInfo.ResultDataType.IsCollection)
            {
                var collectionInfo = collectionEvalInfo.ResultDataType.ToCollectionInfo();
                var childContext = EvalSchemaContext.New(collectionEvalInfo.ResultContext);
                if (collectionInfo.MemberDataType.IsContainer)
                {
                    var containerInfo = collectionInfo.MemberDataType.ToContainerInfo();
                    if (GetRecursiveLogic(engine, containerRecursionStack, containerInfo, targetEntity, hasFilter, filterEvalInfo, out var evalInfo, out targetContainerIsCurrent))
                    {
                        // For a collection start, each member is tested with the walk's
                        // expression, and the result is true when at least one member passes.
                        return BuildEvalToReturnTrueIfMemberMatchesCriteria(engine, childContext, new CheckedEvalToCollection(collectionEvalInfo), evalInfo, targetEntity, hasFilter);
                    }
                    return LiteralBooleanFunctionBuilder.BuildEvalToLiteralBooleanFalse(engine);
                }
            }
            else
            {
                // Reached when argument 1 evaluates to neither a container nor a collection.
                throw new BuildException(AuthoringErrorMessages.Factory.InvalidStartingContextInChildentityexistsFunction(),
                    functionNode.Arguments[1]);
            }
            return null;
        }

        /// <summary>
        /// Returns true, with the expression in evalInfo, when the target can be reached from
        /// fromContainer through non-system fields. Reaching the target itself yields the filter
        /// and sets isTargetContainer, which the caller uses to decide whether a bare null check is
        /// enough. The flag is cleared before the other return. Each field that leads to the target
        /// adds one disjunct, so two routes give (route1) OR (route2).
        /// </summary>
        private static bool GetRecursiveLogic(BuildEngine engine, Stack<ContainerInfo> containerRecursionStack, ContainerInfo fromContainer, ContainerInfo targetEntity, bool hasFilter, EvalInfo filterEval, out EvalInfo evalInfo, out bool isTargetContainer)
        {
            // The target is recognised by reference identity and is tested before the recursion
            // guard, so reaching the target is never treated as a cycle.
            if (ReferenceEquals(fromContainer, targetEntity))
            {
                evalInfo = filterEval;
                isTargetContainer = true;
                return true;
            }

            // A container already on the current path means the schema refers back to itself, e.g.
            // a Person with a field of type Person; this throws even if the target lies elsewhere.
            // Because the stack is popped on the way out, a container reached through two separate
            // sibling fields is not an error.
            if (containerRecursionStack.Contains(fromContainer))
                throw new BuildException(AuthoringErrorMessages.Factory.RecursiveUseOfChildentityexistsFunctionNotSupported(fromContainer.Name));

            isTargetContainer = false;
            evalInfo = null;
            containerRecursionStack.Push(fromContainer);
            foreach (var field in fromContainer.Values.NonSystemFields)
            {
                if (field.DataType.IsContainer)
                {
                    if (GetRecursiveLogic(engine, containerRecursionStack, field.DataType.ToContainerInfo(), targetEntity, hasFilter, filterEval, out var subEvalInfo, out isTargetContainer))
                    {
                        var containerValueEvalInfo = engine.BuildEvalToValueInfo(field);

                        EvalInfo checker = null;
                        if (!field.IsComplexField)
                            checker = engine.BuildEvalToNotFunction(engine.BuildEvalToIsNullFunction(containerValueEvalInfo));

                        // With no filter, a non-complex field that is directly of the target type
                        // only has to be non-null, so the literal-true filter is dropped; complex
                        // fields never get a null check because none was built for them.
                        if (!hasFilter && isTargetContainer && !field.IsComplexField)
                        {
                            evalInfo = evalInfo == null ? checker : engine.BuildEvalToOrOperator(evalInfo, checker);
                        }
                        else
                        {
                            // Otherwise the sub-expression is evaluated inside the field's value,
                            // and for non-complex fields it is ANDed with the null check so the
                            // nested test applies only to a present value.
                            var evalInfoToContainer = engine.BuildEvalToContextValueEvalInfo(containerValueEvalInfo, subEvalInfo);
                            var checkerAndContainer = field.IsComplexField ? evalInfoToContainer : engine.BuildEvalToAndOperator(checker, evalInfoToContainer);
                            evalInfo = evalInfo == null ? checkerAndContainer : engine.BuildEvalToOrOperator(evalInfo, checkerAndContainer);
                        }
                    }
                }
                else if (field.DataType.IsCollection)
                {
                    var fieldCollection = field.DataType.ToCollectionInfo();
                    if (fieldCollection.MemberDataType.IsContainer)
                    {
                        if (GetRecursiveLogic(engine, containerRecursionStack, fieldCollection.MemberDataType.ToContainerInfo(), targetEntity, hasFilter, filterEval, out var subEvalInfo, out isTargetContainer))
                        {
                            var collectionValueEvalInfo = engine.BuildEvalToValueInfo(field);
                            var fieldValueContext = EvalSchemaContext.New(collectionValueEvalInfo.ResultContext);
                            // A collection field whose members can lead to the target becomes a
                            // count-greater-than-zero test over the members that satisfy the
                            // sub-expression.
                            var newEval = BuildEvalToReturnTrueIfMemberMatchesCriteria(engine, fieldValueContext, new CheckedEvalToCollection(collectionValueEvalInfo), subEvalInfo, targetEntity, hasFilter);
                            evalInfo = evalInfo == null ? newEval : engine.BuildEvalToOrOperator(evalInfo, newEval);
                        }
                    }
                }
            }
            // Cleared so the caller's flag reflects only whether fromContainer itself was the
            // target, not a deeper field.
            isTargetContainer = false;
            containerRecursionStack.Pop();
            return evalInfo != null;
        }

        /// <summary>
        /// Builds Count(source) &gt; 0 over a collection. Members are filtered by the per-member
        /// expression unless there is no filter and the member type is the target itself; then
        /// every member already qualifies and the plain collection is counted, e.g. Count(Orders)
        /// &gt; 0 when Order is the target.
        /// </summary>
        private static EvalInfo BuildEvalToReturnTrueIfMemberMatchesCriteria(BuildEngine engine,
            EvalSchemaContext schemaContext, CheckedEvalToCollection checkedEvalToCollection,
            EvalInfo evalToChildEntityExistsFromCollectionMember,
            ContainerInfo targetEntity,
            bool hasFilter)
        {
            var collectionSource = checkedEvalToCollection;
            if (hasFilter || !ReferenceEquals(checkedEvalToCollection.CollectionInfo.MemberDataType, targetEntity))
            {
                collectionSource = FunctionEvalInfo.MakeGetFilteredCollectionEvalInfo(engine, checkedEvalToCollection.InnerEvalInfo, evalToChildEntityExistsFromCollectionMember);
            }
            else
            {
                // the member of the collection checkedEvalToCollection.InnerEvalInfo is 
                // the same as the target entity (and it has no filter) there is no need
                // to apply any filtering to the collection
                collectionSource = FunctionEvalInfo.MakeGetCollectionEvalInfo(engine, schemaContext,
                    checkedEvalToCollection);
            }
            var countEvalInfo = CountFunctionBuilder.BuildEvalToCount(engine, schemaContext, collectionSource);
            

            return engine.BuildEvalToGreaterThanOperator(countEvalInfo, LiteralIntegerFunctionBuilder.BuildEvalToLiteralInteger(engine, 0));
        }
    }
}
