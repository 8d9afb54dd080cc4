/*
 * Compiles one step of a deep copy of a state container into a target field of a parent container.
 * The generated block fetches a map of containers already copied and calls
 * GetFromExistingContainersOrCreateContainer to reuse a previous copy or create a new child. The
 * compiled CopyChildrenAction runs only when a new container was made. A container is recorded in
 * the map before its children are copied, so any later step using the same map that meets it again
 * reuses that copy. The block's value is always true.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.State
{
    internal class DeepCopyContainerFunction : Function
    {
        public override Guid Id
        {
            get { return DeepCopyContainerEvalInfo.DeepCopyContainerEvalFunctionId; }
        }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var evalInfo = (DeepCopyContainerEvalInfo)targetInfo;

            Expression sourceContainerExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.SourceContainer);
            Expression parentContainerExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.TargetParentContainer);
            var existingContainersVariable = Expression.Variable(typeof(Dictionary<StateContainer, StateContainer>));
            // The map comes from the compile context under ExistingContainerLookupKey. Reuse only
            // works across steps that read the same map.
            var getExistingContainers = Expression.Assign(existingContainersVariable, compileContext.Lookup(evalInfo.ExistingContainerLookupKey));
            var fieldInfoExpr = compileContext.RegisterConstant(evalInfo.TargetField);
            var copyChildrenExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.CopyChildrenAction);

            var copyContainerResultVariable = Expression.Variable(typeof(CopyContainerResult), "copiedContainerResult");
            // The parent container must be non-null at run time, because every branch of the
            // called method writes into it.
            var copyContainerExpr = Expression.Assign(copyContainerResultVariable, DeepCopyContainerFunction.Expressions.SetFromExistingContainersOrCreateContainer(sourceContainerExpr, existingContainersVariable, parentContainerExpr, fieldInfoExpr, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr));

            // Children are copied only for a freshly created container. A null source or a reused
            // copy reports true and skips this step.
            var deepCopyExpr =
                Expression.IfThen(Expression.IsFalse(CopyContainerResult.Expressions.CopiedExistingContainer(copyContainerResultVariable)), copyChildrenExpr);

            return Expression.Block(new[] {existingContainersVariable, copyContainerResultVariable}, getExistingContainers, copyContainerExpr, deepCopyExpr, TrueExpression); // return true
        } 

        /// <summary>
        /// Runs at execution time through the MethodInfo cached in Expressions. Returns the
        /// container now stored in the target field, and whether copying its children can be
        /// skipped.
        /// </summary>
        public static CopyContainerResult GetFromExistingContainersOrCreateContainer(StateContainer sourceContainer,
            Dictionary<StateContainer, StateContainer> existingContainers, StateContainer parentContainer,
            IFieldInfo targetFieldInfo, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            // A null source clears the target field, and there is nothing below it to copy.
            if (sourceContainer == null)
            {
                parentContainer.GetElement(targetFieldInfo).SetValue(null, scope, frameId, valueStack);
                return new CopyContainerResult(null, true); //return true because there are no children to copy
            }

            StateContainer copiedContainer;
            // A hit means this source was already copied by a step sharing the map. The same copy
            // is linked here, so references that were shared stay shared.
            if (existingContainers.TryGetValue(sourceContainer, out copiedContainer))
            {
                parentContainer.GetElement(targetFieldInfo).SetValue(copiedContainer, scope, frameId, valueStack);
                return new CopyContainerResult(copiedContainer, true); //return true since we copied the container
            }
            // Otherwise a child is got or created under the field and recorded before its children
            // are copied. The TryGetValue above keeps Add from meeting a duplicate key.
            copiedContainer = parentContainer.GetOrCreateChildContainer(targetFieldInfo, null, scope, frameId, valueStack, false);
            existingContainers.Add(sourceContainer, copiedContainer);
            return new CopyContainerResult(copiedContainer, false); //return false, as we need to copy children
        }

        /// <summary>
        /// Carries the container stored in the target field (null for a null source) and whether
        /// child copying is to be skipped.
        /// </summary>
        internal class CopyContainerResult
        {
            public bool CopiedExistingContainer { get; private set; }
            public StateContainer CopiedContainer { get; private set; }

            public CopyContainerResult(StateContainer copiedContainer, bool copiedExistingContainer)
            {
                this.CopiedContainer = copiedContainer;
                this.CopiedExistingContainer = copiedExistingContainer;
            }

            public static class Expressions {
                /// <summary>
                /// Each PropertyInfo is pulled once from a lambda body, with conversion nodes
                /// stripped, so the builders below emit plain property reads.
                /// </summary>
                private static readonly System.Reflection.PropertyInfo _copiedContainer = (System.Reflection.PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<CopyContainerResult, StateContainer>>)(ccr => ccr.CopiedContainer)).Body)).Member;
                private static readonly System.Reflection.PropertyInfo _copiedExistingContainer = (System.Reflection.PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<CopyContainerResult, bool>>)(ccr => ccr.CopiedExistingContainer)).Body)).Member;

                public static Expression CopiedContainer(Expression copyContainerResultExpr) {
                    return ExpressionFactory.Property(copyContainerResultExpr, _copiedContainer);
                }

                public static Expression CopiedExistingContainer(Expression copyContainerResultExpr) {
                    return ExpressionFactory.Property(copyContainerResultExpr, _copiedExistingContainer);
                }
            }
        }

        public static class Expressions
        {
            /// <summary>
            /// The static method is bound through a delegate to get its MethodInfo.
            /// SetFromExistingContainersOrCreateContainer emits a call to it with the argument
            /// expressions in the same order.
            /// </summary>
            private static readonly System.Reflection.MethodInfo _getFromExistingContainersOrCreateContainer =
                ((Func<StateContainer, Dictionary<StateContainer, StateContainer>, StateContainer,
                    IFieldInfo, DependencyScope, long, IValueStack, CopyContainerResult>)
                    GetFromExistingContainersOrCreateContainer).Method;

            public static Expression SetFromExistingContainersOrCreateContainer(Expression sourceContainer,
                Expression existingContainers, Expression parentContainer, Expression targetFieldInfo,
                Expression scope, Expression frameId, Expression valueStack)
            {
                return ExpressionFactory.Call(_getFromExistingContainersOrCreateContainer, sourceContainer,
                    existingContainers, parentContainer, targetFieldInfo, scope, frameId, valueStack);
            }
        }
    }
}
