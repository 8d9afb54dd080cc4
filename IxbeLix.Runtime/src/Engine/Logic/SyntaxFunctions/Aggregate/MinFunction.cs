/*
 * Computes the minimum of a per-member expression over a collection. Keys of type long, decimal,
 * double or DateTime use the generic Execute closed over that type. String keys use
 * ExecuteWithString, which compares their decimal conversions. The static constructor builds the
 * five candidate methods in the same order as AllSupportedAggregrationTypes. BuildArgumentList
 * compiles Arguments[1] against those types and appends it after the base arguments.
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

    internal class MinFunction : AggregateFunctionBase
    {
        private static readonly Type[] AllSupportedAggregrationTypes;
        private static readonly MethodInfo[] CandidateMethodInfos;

        static MinFunction()
        {
            var typedAggregateFunction = new[] { typeof(long), typeof(decimal), typeof(double), typeof(DateTime) };
            AllSupportedAggregrationTypes = typedAggregateFunction.Union(new[] { typeof(string) }).ToArray();

            // The object-closed delegate exists only to reach the open generic definition. String
            // gets no generic instance because ExecuteWithString handles it.
            EvaluateAggregateFunctionFilteredResultDelegate<object, object> singleTypedResultDefinition = Execute;
            EvaluateAggregateFunctionFilteredResultDelegate<string, string> stringResultDefnition = ExecuteWithString;

            var methodInfos = new List<MethodInfo>();
            for (int i = 0; i < typedAggregateFunction.Length; i++)
            {
                methodInfos.Add(singleTypedResultDefinition.Method.GetGenericMethodDefinition().MakeGenericMethod(typedAggregateFunction[i]));
            }
            methodInfos.Add(stringResultDefnition.Method);

            CandidateMethodInfos = methodInfos.ToArray();
        }

        public override Guid Id
        {
            get
            {
                return MinFunctionBuilder.FunctionId;
            }
        }

        protected override IEnumerable<Expression> BuildArgumentList(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var standardAggregateFunctionArguments = base.BuildArgumentList(targetInfo, compileContext).ToArray();
            var specificAggregateFunctionArguments = ((FunctionEvalInfo)targetInfo).Arguments;
            // Every type in AllSupportedAggregrationTypes has a matching candidate method built in
            // the static constructor.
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
            // Materializing the values lets an empty collection return TypeUtils.GetDefault
            // instead of reaching Min, which throws InvalidOperationException on an empty
            // non-nullable sequence. For example, 4, -2, 9 gives -2.
            var results = collection.GetMembers().Select(memberContainer => memberValueFunc.GetResult(memberContainer, collection, scope, frameId, memberValueFunc.OuterValueStack)).ToArray();
            if (results.Length == 0)
                return TypeUtils.GetDefault<TResult>();
            return results.Min();
        }

        public static string ExecuteWithString(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<string> memberValueFunc)
        {
            // Enumerable.Min over decimal? skips nulls and returns null when no value is non-null,
            // which includes an empty collection. If the members convert to 10 and 9, the result
            // is 9, whereas the text minimum would be "10".
            var result = collection.GetMembers().Select(memberContainer => ImplicitCaster.Convert<string, decimal?>(memberValueFunc.GetResult(memberContainer, collection, scope, frameId, memberValueFunc.OuterValueStack))).Min();
            return ImplicitCaster.Convert<decimal?, string>(result);
        }
    }
}
