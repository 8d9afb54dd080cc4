/*
 * Compiles a For Each action into a call to Iterate or IterateWithTracing, chosen at compile time
 * by whether element execution is traced. At run time, each member of the source collection that
 * passes the optional filter is written into the iterator variable element. Every child logic info
 * is then executed in order with the same container, scope and value stack. After a passing
 * member's children have run, the collection's ModificationId is compared with the value read
 * before the loop, and a change throws a collection-modified exception. The compiled expression
 * then yields true.
 */
using System.Linq;
using System.Reflection;
using IxbeLix.Common;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using static IxbeLix.Runtime.Engine.State.StateCollection.Expressions;
using System;
using System.Linq.Expressions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal sealed class ForEachActionFunction : Function
    {
        /// <summary>
        /// The identifier comes from ForEachActionInfo.InfoFunctionId, not from FunctionIds.
        /// </summary>
        public override Guid Id { get { return ForEachActionInfo.InfoFunctionId; } }

        protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
        {
            var forEachInfo = (IForEachActionInfo)info;
            // Built as an assignment target because Iterate writes each member's value into this
            // element.
            Expression iteratorVariableElement = ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(compileContext, forEachInfo.IteratorVariableEval, LogicInfoArgument.IteratorVariable);
            Expression sourceCollection = ExpressionBuilder.BuildFunctionArgument(compileContext, forEachInfo.SourceCollectionEval, LogicInfoArgument.SourceCollection);
            Expression memberFilter;
            if (forEachInfo.MemberFilterEval != null)
            {
                // The filter is compiled into its own named delegate, evaluated per member. The
                // filter argument is cast to bool and traced under the source-collection payload
                // name when argument tracing is on.
                memberFilter = compileContext.BuildAggregateFunctionDelegate(
                    $"ForEachActionFilterLambda_{compileContext.DelegateCache.GetNextDynamicMethodOrdinal()}", 
                    compileContext.ShouldInstrument_TraceEvaluateFunctionArgument, 
                    InstrumentationPayloadNames.ForEachActionSourceCollection,
                    (cc) => ExpressionBuilder.BuildFunctionArgument(cc, forEachInfo.MemberFilterEval, LogicInfoArgument.ForEachAction_MemberFilter).EnsureCastToBool());
            }
            else
            {
                // With no filter, null is passed; Iterate's null-conditional call then falls back
                // to true, so every member passes.
                memberFilter = Expression.Default(typeof(EvalCollectionMemberResult<bool>));
            }
            
            // Tracing is decided once here, so the untraced path carries no per-child trace calls.
            Expression result = compileContext.ShouldInstrument_TraceExecuteElement
                ? Expressions.IterateCollectionWithTracing(compileContext, compileContext.RegisterConstant(forEachInfo), sourceCollection, iteratorVariableElement, memberFilter)
                : Expressions.IterateCollection(compileContext, compileContext.RegisterConstant(forEachInfo), sourceCollection, iteratorVariableElement, memberFilter);
            // Iteration returns nothing, so the block supplies TrueExpression as its value.
            return Expression.Block(result, TrueExpression);
        }

        public static void Iterate(IForEachActionInfo info, StateCollection sourceCollection, IStateElement iteratorVariableElement, EvalCollectionMemberResult<bool> memberFilter, StateContainer container, DependencyScope scope, IValueStack valueStack, long frameId )
        {
            // Precondition: the iterator element must be a ContainerElement, or this cast throws.
            var iterationVariableElement = (ContainerElement)iteratorVariableElement;
            // The child logic is materialized once, so the same list is reused for every member.
            var logicInfoList = info.ChildLogic.ToList();
            int modificationId = sourceCollection.ModificationId;
            foreach (var member in sourceCollection.GetMembers())
            {
                // The filter runs with its own OuterValueStack rather than the loop's valueStack.
                // A null filter gives null, and ?? true treats that as a pass.
                var memberPasses = memberFilter?.GetResult(member, sourceCollection, scope, frameId, memberFilter.OuterValueStack) ?? true;
                if (memberPasses)
                {
                    iterationVariableElement.SetTypedValue(member.MemberValue, scope, frameId, valueStack);
                    for (int ordinal = 0; ordinal < logicInfoList.Count; ordinal++)
                    {
                        scope.Engine.ExecuteFromInfo(logicInfoList[ordinal], container, scope, valueStack, frameId);
                    }
                    // Checked only after a passing member's children have run. If any child
                    // changes the collection's ModificationId, the loop throws before the next
                    // member is taken.
                    if (modificationId != sourceCollection.ModificationId)
                    {
                        throw EngineExceptionFactory.CollectionModifiedWhileIterating("For Each");
                    }
                }
            }
        }
        /// <summary>
        /// Same loop as Iterate, except each child execution gets a new frame id. The member
        /// assignment and filter still use the parent frameId.
        /// </summary>
        public static void IterateWithTracing(IForEachActionInfo info, StateCollection sourceCollection, IStateElement iteratorVariableElement, EvalCollectionMemberResult<bool> memberFilter, StateContainer container, DependencyScope scope, IValueStack valueStack, long frameId)
        {
            var iterationVariableElement = (ContainerElement)iteratorVariableElement;
            var logicInfoList = info.ChildLogic.ToList();
            int modificationId = sourceCollection.ModificationId;
            foreach (var member in sourceCollection.GetMembers())
            {
                var memberPasses = memberFilter?.GetResult(member, sourceCollection, scope, frameId, memberFilter.OuterValueStack) ?? true;
                if (memberPasses)
                {
                    iterationVariableElement.SetTypedValue(member.MemberValue, scope, frameId, valueStack);
                    for (int ordinal = 0; ordinal < logicInfoList.Count; ordinal++)
                    {
                        // A fresh frame per child per member; the trace links the parent frameId
                        // to it before the child runs under nextFrameId.
                        var nextFrameId = scope.Engine.TraceConsumer.GetNextFrameId();
                        scope.Engine.TraceConsumer.TraceExecuteElement(logicInfoList[ordinal], container, frameId, nextFrameId);
                        scope.Engine.ExecuteFromInfo(logicInfoList[ordinal], container, scope, valueStack, nextFrameId);
                    }
                    if (modificationId != sourceCollection.ModificationId)
                    {
                        throw EngineExceptionFactory.CollectionModifiedWhileIterating("For Each");
                    }
                }
            }
        }

        #region Expressions
        private static class Expressions
        {
            private static readonly MethodInfo GetIterateMethodInfo;
            private static readonly MethodInfo GetIterateWithTracingMethodInfo;

            static Expressions()
            {
                // The delegate types declare ContainerElement where the methods take
                // IStateElement, which the method-group conversion allows. GetMethodInfo returns
                // the methods themselves.
                GetIterateMethodInfo = ((Action<IForEachActionInfo, StateCollection, ContainerElement, EvalCollectionMemberResult<bool>, StateContainer, DependencyScope, IValueStack, long>)Iterate).GetMethodInfo();
                GetIterateWithTracingMethodInfo = ((Action<IForEachActionInfo, StateCollection, ContainerElement, EvalCollectionMemberResult<bool>, StateContainer, DependencyScope, IValueStack, long>)IterateWithTracing).GetMethodInfo();
            }

            public static Expression IterateCollection(FunctionCompileContext compileContext, Expression forEachInfo, Expression sourceCollection, Expression iteratorVariableElement, Expression memberFilter)
                => ExpressionFactory.Call(GetIterateMethodInfo, forEachInfo, sourceCollection, iteratorVariableElement, memberFilter, compileContext.ContextExpr, compileContext.ScopeExpr, compileContext.ValueStackExpr, compileContext.FrameIdExpr);
            public static Expression IterateCollectionWithTracing(FunctionCompileContext compileContext, Expression forEachInfo, Expression sourceCollection, Expression iteratorVariableElement, Expression memberFilter)
                => ExpressionFactory.Call(GetIterateWithTracingMethodInfo, forEachInfo, sourceCollection, iteratorVariableElement, memberFilter, compileContext.ContextExpr, compileContext.ScopeExpr, compileContext.ValueStackExpr, compileContext.FrameIdExpr);
        }
        #endregion
    }
}
