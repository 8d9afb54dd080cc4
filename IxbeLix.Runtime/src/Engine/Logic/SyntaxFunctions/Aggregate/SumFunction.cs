/*
 * Computes the sum of a per-member expression over a collection, with one non-generic method per
 * supported value type: decimal, long, double, and string, which is summed as decimal. The static
 * constructor collects those four methods into CandidateMethodInfos in the same order as
 * AllSupportedAggregrationTypes. BuildArgumentList compiles Arguments[1] against that type list
 * and appends it after the base arguments. Unlike the max and min aggregates, DateTime is not in
 * the list. Every method returns zero for an empty collection.
 */
namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
    using IxbeLix.Common.Instrumentation;
    using IxbeLix.Repository;
    using IxbeLix.Repository.Infos;
    using IxbeLix.Repository.Infos.Builders;
    using IxbeLix.Runtime.Engine.Dependencies;
    using IxbeLix.Runtime.Engine.State;
    using ImplicitCasting;
    using Compiler;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    internal class SumFunction : AggregateFunctionBase
    {
        private static readonly MethodInfo[] CandidateMethodInfos;
        private static readonly Type[] AllSupportedAggregrationTypes;

        static SumFunction()
        {
            EvaluateAggregateFunctionFilteredResultDelegate<decimal, decimal> decimalDelegate = ExecuteDecimal;
            EvaluateAggregateFunctionFilteredResultDelegate<long, long> longDelegate = ExecuteLong;
            EvaluateAggregateFunctionFilteredResultDelegate<double, double> doubleDelegate = ExecuteDouble;
            // The string variant returns decimal rather than string, so a sum over string members
            // comes out numeric.
            EvaluateAggregateFunctionFilteredResultDelegate<string, decimal> stringDelegate = ExecuteString;

            // The order here must stay aligned with AllSupportedAggregrationTypes below: decimal,
            // long, double, string.
            CandidateMethodInfos = new[] { decimalDelegate.Method, longDelegate.Method, doubleDelegate.Method, stringDelegate.Method };
            AllSupportedAggregrationTypes = new[] { typeof(decimal), typeof(long), typeof(double), typeof(string) };
        }

        public override Guid Id
        {
            get
            {
                return SumFunctionBuilder.FunctionId;
            }
        }

        protected override MethodInfo[] CandidateMethods
        {
            get
            {
                return CandidateMethodInfos;
            }
        }

        protected override IEnumerable<Expression> BuildArgumentList(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var standardAggregateFunctionArguments = base.BuildArgumentList(targetInfo, compileContext).ToArray();
            var specificAggregateFunctionArguments = ((IFunctionEvalInfo)targetInfo).Arguments;
            var memberExpression = CompileMemberExpression(specificAggregateFunctionArguments[1], compileContext, InstrumentationPayloadNames.SpecificFunctionParameter, typeof(decimal), AllSupportedAggregrationTypes);
            return standardAggregateFunctionArguments.Concat(new[] { memberExpression });
        }

        public static decimal ExecuteDecimal(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<decimal> memberValueFunc)
        {
            // The sum is seeded with decimal.Zero, so an empty collection gives 0. Decimal
            // addition throws OverflowException once the total passes decimal.MaxValue.
            return collection.GetMembers().Select(memberContainer => memberValueFunc.GetResult(memberContainer, collection, scope, frameId, memberValueFunc.OuterValueStack)).Aggregate(decimal.Zero, (x, y) => x + y);
        }

        public static long ExecuteLong(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<long> memberValueFunc)
        {
            // Enumerable.Sum over long is checked, so it throws OverflowException rather than
            // wrapping. For example, 2, 3, 5 gives 10.
            return collection.GetMembers().Sum(memberContainer => memberValueFunc.GetResult(memberContainer, collection, scope, frameId, memberValueFunc.OuterValueStack));
        }

        public static double ExecuteDouble(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<double> memberValueFunc)
        {
            // Double addition never throws: an overflow yields infinity, and a NaN member makes
            // the total NaN.
            return collection.GetMembers().Sum(memberContainer => memberValueFunc.GetResult(memberContainer, collection, scope, frameId, memberValueFunc.OuterValueStack));
        }

        public static decimal ExecuteString(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<string> memberValueFunc)
        {
            // Each string is converted to a non-nullable decimal and then added from a zero seed.
            // If the members convert to 1.5 and 2, the result is 3.5.
            return collection.GetMembers().Select(memberContainer => ImplicitCaster.Convert<string, decimal>(memberValueFunc.GetResult(memberContainer, collection, scope, frameId, memberValueFunc.OuterValueStack))).Aggregate(decimal.Zero, (x, y) => x + y);
        }
    }
}
