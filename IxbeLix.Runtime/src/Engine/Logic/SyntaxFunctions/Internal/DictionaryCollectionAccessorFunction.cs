/*
 * Compiles a keyed lookup into a collection of state containers. Each configured member path is
 * compared for equality with a matching value, and the first collection member whose keys all
 * match is returned; when none does, a new member can optionally be created and filled.
 * BuildExpression turns the parallel MemberEvals and ValueEvals lists into three pieces: an array
 * of per-key comparison lambdas, an array of key values evaluated in the caller's context, and a
 * lambda that yields assignable element references on a given member. It then passes these, with
 * the target collection, to Execute through a single static call, and Execute relies on the three
 * sharing one index order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
    internal class DictionaryCollectionAccessorFunction : Function
    {
        public override Guid Id
        {
            get { return Repository.Infos.FunctionIds.DictionaryCollectionAccessorFunction; }
        }

        protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
        {
            IDictionaryCollectionAccessorEvalInfo functionEvalInfo = (IDictionaryCollectionAccessorEvalInfo) info;

            // The three lists are filled in step, so index i of each refers to the same key;
            // Execute pairs comparisons[i] with values[i] and element reference i with values[i].
            var elementExprs = new List<Func<FunctionCompileContext, Expression>>();
            var comparandExprs = new List<Expression>();
            var valueExprs = new List<Expression>();

            // ValueEvals is read by the same index as MemberEvals, so it needs at least as many
            // entries. With no keys, Execute's predicate is true for every member and the first
            // member is returned.
            for (int i = 0; i < functionEvalInfo.MemberEvals.Count; i++)
            {
                IEvalInfo memberEval = functionEvalInfo.MemberEvals.ElementAt(i);
                IEvalInfo valueEval = functionEvalInfo.ValueEvals.ElementAt(i);

                // A fresh object-typed parameter for each key carries values[i] into the
                // comparison lambda at run time. Inside the equality test it is cast to the member
                // expression's type before comparing.
                ParameterExpression comparandParameter = Expression.Parameter(typeof(object), "comparandValue");

                // The member expression is built from the lambda's own compile context rather than
                // the outer one, so the member path resolves against the container the lambda is
                // invoked with, which Execute supplies as each candidate member.
                Func<FunctionCompileContext, Expression> makeEqualExpressionTree =
                    cc =>
                    {
                        Expression target = ExpressionBuilder.BuildFunctionArgument(cc, memberEval);
                        var equalToExpr = new EqualToExpression(target,
                                                                comparandParameter.EnsureCastTo(target.Type));

                        return equalToExpr;
                    };
                // The dynamic method ordinal gives each generated comparison lambda a distinct
                // name.
                comparandExprs.Add(EvalResult.Expressions.NewEvalResult(compileContext,string.Format("DictionaryAccessMemberComparisonFunctionLambda_{0}",compileContext.DelegateCache.GetNextDynamicMethodOrdinal()),true,makeEqualExpressionTree, comparandParameter));
                // Also deferred, so the assignment target is resolved on whatever member the
                // element-reference lambda is later given, which is the newly added member in
                // Execute.
                elementExprs.Add(cc => ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(cc, memberEval));
                // Key values are built in the outer context and boxed to object, so they are
                // evaluated once before any member is compared.
                valueExprs.Add(ExpressionBuilder.BuildFunctionArgument(compileContext, valueEval).EnsureObjectResult());
            }

            NewArrayExpression comparisonsExpr =
                Expression.NewArrayInit(typeof(EvalResult<object, bool>), comparandExprs);

            // One lambda returns every key's element reference on the member it is given, in the
            // same order as valueExprs, so Execute can write values[i] into element i.
            Expression getMemberElementRefsExpr = EvalResult.Expressions.NewEvalResult(compileContext, string.Format("DictionaryAccessGetElementRefsFunctionLambda_{0}",compileContext.DelegateCache.GetNextDynamicMethodOrdinal()),true,
                                                                                        cc =>
                                                                                        Expression.NewArrayInit(
                                                                                            typeof (IStateElement),
                                                                                            elementExprs.Select(
                                                                                                func => func(cc))));

            // The target collection is converted to StateCollection, the type Execute expects; a
            // value of any other runtime type fails at this conversion.
            UnaryExpression collectionExpr =
                Expression.Convert(
                    ExpressionBuilder.BuildFunctionArgument(compileContext,
                                                            functionEvalInfo.TargetCollectionEvalInfo),
                    typeof (StateCollection));

            return Expressions.CollectionDictionaryLookup(
                compileContext,
                collectionExpr,
                comparisonsExpr,
                Expression.NewArrayInit(typeof (object), valueExprs.ToArray()),
                functionEvalInfo.CreateIfNotFound,
                getMemberElementRefsExpr);
        }

        /// <summary>
        /// Scans the collection in member order and returns the container of the first member for
        /// which every comparison is true. When none matches, it returns null unless
        /// createIfNotFound is set. In that case it adds a member, writes values[i] into that
        /// member's i-th element reference and returns the new container.
        /// </summary>
        public static StateContainer Execute(StateCollection collection, EvalResult<object, bool>[] comparisons,
                                             object[] values, bool createIfNotFound,
                                             EvalResult<IStateElement[]> getMemberElementRefs,
                                             DependencyScope scope, long frameId, IValueStack stack)
        {
            Func<CollectionMemberContainer<StateContainer>, bool> predicate = memberContainer =>
                {
                    // The scan stops at the first comparison that fails, so the remaining
                    // comparison lambdas are not run for that member.
                    for (int i = 0; i < comparisons.Length; i++)
                    {

                        if (comparisons[i].GetResult(memberContainer.MemberValue,scope,frameId,comparisons[i].OuterValueStack ,values[i]) == false)
                        {
                            return false;
                        }
                    }
                    return true;
                };

            // FirstOrDefault yields null for an empty collection or when no member matches; when
            // several members have equal keys, the first one wins.
            CollectionMemberContainer<StateContainer> existingMember =
                collection.GetMembers().FirstOrDefault(predicate);
            if (existingMember != null)
            {
                return existingMember.MemberValue;
            }

            if (createIfNotFound)
            {
                StateContainer addedMemberContainer = collection.Add(scope, frameId, stack);
                // Element references are taken on the newly added member, so the key values are
                // written to it; memberElements and values have one entry per key by construction.
                IStateElement[] memberElements = getMemberElementRefs.GetResult(addedMemberContainer, scope, frameId, getMemberElementRefs.OuterValueStack);
                for (int i = 0; i < memberElements.Length; i++)
                {
                    IStateElement elementRef = memberElements[i];
                    object value = values[i];
                    elementRef.SetValue(value, scope, frameId, stack);
                }
                return addedMemberContainer;
            }

            // Not found and creation disabled, so the caller receives null.
            return null;
        }

        public static class Expressions
        {
            /// <summary>
            /// The MethodInfo is resolved once from a delegate over Execute.
            /// CollectionDictionaryLookup must pass arguments in Execute's parameter order, with
            /// scope, frame id and value stack appended from the compile context.
            /// </summary>
            private static readonly MethodInfo _getExecuteMethodInfo =
                        new Func<StateCollection, EvalResult<object, bool>[], object[], bool, EvalResult<IStateElement[]>, DependencyScope, long,IValueStack,
                    StateContainer>(Execute).Method;


            public static Expression CollectionDictionaryLookup(FunctionCompileContext compileContext,
                                                                Expression collection, Expression comparisons,
                                                                Expression values, bool createIfNotFound,
                                                                Expression getMemberElements)
            {
                return ExpressionFactory.Call(
                    _getExecuteMethodInfo,
                    new[]
                        {
                            collection, comparisons, values, Expression.Constant(createIfNotFound), getMemberElements,
                            compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr
                        });
            }
        }
    }
}
