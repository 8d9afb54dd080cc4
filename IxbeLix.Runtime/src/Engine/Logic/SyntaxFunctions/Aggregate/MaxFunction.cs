/*
 * Computes the maximum of a per-member expression over a collection. Keys of type long, decimal,
 * double or DateTime go through the generic Execute closed over that type. String keys go through
 * ExecuteWithString, which compares their decimal conversions, so the result follows numeric order
 * rather than text order. The static constructor builds these five candidates. BuildArgumentList
 * compiles Arguments[1] against the same five types and appends it after the base arguments.
 */
namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
    using IxbeLix.Common.Instrumentation;
    using IxbeLix.Repository;
    using IxbeLix.Repository.Infos;
    using IxbeLix.Repository.Infos.Builders;
    using ImplicitCasting;
    using IxbeLix.Runtime.Engine.Dependencies;
    using IxbeLix.Runtime.Engine.State;
    using Compiler;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    internal class MaxFunction : AggregateFunctionBase
    {
        private static readonly Type[] AllSupportedAggregrationTypes;
        private static readonly MethodInfo[] CandidateMethodInfos;

        static MaxFunction()
        {
            var typedAggregateFunction = new[] {typeof (long), typeof (decimal), typeof (double), typeof(DateTime)};
            // Union keeps first-seen order and drops duplicates, giving long, decimal, double,
            // DateTime, string. The string entry pairs with ExecuteWithString, which is added last
            // below.
            AllSupportedAggregrationTypes = typedAggregateFunction.Union(new [] {typeof (string)}).ToArray();

            EvaluateAggregateFunctionFilteredResultDelegate<object, object> singleTypedResultDefinition = Execute;
            EvaluateAggregateFunctionFilteredResultDelegate<string, string> stringResultDefnition = ExecuteWithString;

            var methodInfos = new List<MethodInfo>();
            for (int i = 0; i < typedAggregateFunction.Length; i++)
            {
                // Each pass closes the open definition over one type, giving Execute<long>,
                // Execute<decimal>, Execute<double> and Execute<DateTime> in that order.
                methodInfos.Add(singleTypedResultDefinition.Method.GetGenericMethodDefinition().MakeGenericMethod(typedAggregateFunction[i]));
            }
            methodInfos.Add(stringResultDefnition.Method);

            CandidateMethodInfos = methodInfos.ToArray();
        }

        public override Guid Id
        {
            get
            {
                return MaxFunctionBuilder.FunctionId;
            }
        }

        protected override IEnumerable<Expression> BuildArgumentList(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var standardAggregateFunctionArguments = base.BuildArgumentList(targetInfo, compileContext).ToArray();
            var specificAggregateFunctionArguments = ((FunctionEvalInfo)targetInfo).Arguments;
            var memberExpression = CompileMemberExpression(specificAggregateFunctionArguments[1], compileContext, InstrumentationPayloadNames.SpecificFunctionParameter, typeof(decimal), AllSupportedAggregrationTypes);
            return standardAggregateFunctionArguments.Concat(new[] { memberExpression });
        }

        protected override MethodInfo[] CandidateMethods
        {
            get
            {
                return CandidateMethodInfos;
            }
        }

        public static TResult Execute<TResult>(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<TResult> memberValueFunc)
        {
            // Values are materialized so an empty collection can be caught before Max, which
            // throws InvalidOperationException on an empty sequence of a non-nullable type. For
            // example, 3, 7, 5 gives 7, and DateTime values compare chronologically.
            var results = collection.GetMembers().Select(memberContainer => memberValueFunc.GetResult(memberContainer, collection, scope, frameId, memberValueFunc.OuterValueStack)).ToArray();
            if (results.Length == 0)
                return TypeUtils.GetDefault<TResult>();
            return results.Max();
        }

        public static string ExecuteWithString(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<string> memberValueFunc)
        {
            // Each string is converted to decimal? and the largest is kept: if the members convert
            // to 2, 10 and 9, the result is 10, where a text comparison would pick "9". Nulls sort
            // last in descending order, so null wins only when every value is null. An empty
            // collection also yields null before the conversion back to string.
            var result = collection.GetMembers().Select(memberContainer => ImplicitCaster.Convert<string, decimal?>(memberValueFunc.GetResult(memberContainer, collection, scope, frameId, memberValueFunc.OuterValueStack))).OrderByDescending(value => value).FirstOrDefault();
            return ImplicitCaster.Convert<decimal?, string>(result);
        }
    }
}
