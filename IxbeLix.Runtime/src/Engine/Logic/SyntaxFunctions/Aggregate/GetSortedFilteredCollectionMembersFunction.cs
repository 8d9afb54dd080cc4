/*
 * Builds a filtered and sorted view of a collection. BuildArgumentList compiles a sort key
 * (Arguments[1]) and a boolean filter (Arguments[2]) into member expressions and appends them
 * after the base arguments. Execute hands both to a SortedCollection over the input as per-member
 * lambdas. The static constructor closes Execute over each supported sort key type to form the
 * candidate methods. The filter is always compiled as bool, so only the sort type varies between
 * candidates.
 */
namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
    using IxbeLix.Common.Instrumentation;
    using IxbeLix.Repository;
    using IxbeLix.Repository.Infos;
    using IxbeLix.Runtime.Engine.Dependencies;
    using IxbeLix.Runtime.Engine.State;
    using Compiler;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    internal class GetSortedFilteredCollectionMembersFunction : AggregateFunctionBase
    {
        public static new Guid FunctionId;

        private static readonly Type[] _supportedGenericSortTypes;
        private static readonly MethodInfo[] _candidateMethodInfos;
        static GetSortedFilteredCollectionMembersFunction()
        {
            FunctionId = FunctionIds.GetSortedFilteredCollectionMembersFunction;
            _supportedGenericSortTypes = new[] { typeof(string), typeof(DateTime), typeof(long), typeof(decimal), typeof(double) };
            // Closing the method group over object only serves to obtain a MethodInfo. The open
            // definition is then re-closed for the five key types, giving five candidates in the
            // order of _supportedGenericSortTypes.
            EvaluateAggregateFunctionFilteredSortedResultDelegate<object, bool, IEngineCollection<StateContainer>> singleTypedFuncDefinition = Execute;
            var candidateMethods = new List<MethodInfo>();
            for (int i = 0; i < _supportedGenericSortTypes.Length; i++)
            {
                candidateMethods.Add(singleTypedFuncDefinition.Method.GetGenericMethodDefinition().MakeGenericMethod(_supportedGenericSortTypes[i]));
            }
            _candidateMethodInfos = candidateMethods.ToArray();
        }

        public override Guid Id
        {
            get
            {
                return FunctionId;
            }
        }

        protected override IEnumerable<Expression> BuildArgumentList(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var standardAggregateFunctionArguments = base.BuildArgumentList(targetInfo, compileContext).ToArray();
            // This is a direct cast to the concrete FunctionEvalInfo, so any other IInfo
            // implementation throws InvalidCastException here.
            var specificAggregateFunctionArguments = ((FunctionEvalInfo)targetInfo).Arguments;
            var sortArgument = CompileMemberExpression(specificAggregateFunctionArguments[1], compileContext, InstrumentationPayloadNames.SortExpression, typeof(decimal), _supportedGenericSortTypes);
            var filterArgument = CompileMemberExpression(specificAggregateFunctionArguments[2], compileContext, InstrumentationPayloadNames.SelectWhereExpression, typeof(bool));
            // Sort comes before filter, matching the order of sortFunc and filterFunc in Execute's
            // signature.
            return standardAggregateFunctionArguments.Concat(new[] { sortArgument, filterArgument });
        }

        protected override MethodInfo[] CandidateMethods
        {
            get
            {
                return _candidateMethodInfos;
            }
        }

        public static IEngineCollection<StateContainer> Execute<TSort>(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<TSort> sortFunc, EvalCollectionMemberResult<bool> filterFunc)
        {
            // The constructor receives the filter predicate before the key selector. Both evaluate
            // a member against the full collection, each using its own function's OuterValueStack.
            return new SortedCollection<StateContainer, TSort>(
                collection,
                memberContainer => filterFunc.GetResult(memberContainer, collection, scope, frameId, filterFunc.OuterValueStack),
                memberContainer => sortFunc.GetResult(memberContainer, collection, scope, frameId, sortFunc.OuterValueStack)
            );
        }
    }
}
