/*
 * Computes a sorted view of a collection, ordered by a key expression evaluated on each member.
 * BuildArgumentList compiles the key argument into a typed member expression. At run time, Execute
 * wraps the input collection in a SortedCollection keyed by that expression. The static
 * constructor closes the generic Execute over each supported key type, and those closed methods
 * are exposed through CandidateMethods. The same type array is passed to CompileMemberExpression,
 * so every type in it has a matching method.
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

    internal class GetSortedCollectionMembersFunction : AggregateFunctionBase
    {
        /// <summary>
        /// Hides the base class's static FunctionId through new; it is set once in the static
        /// constructor and returned by Id.
        /// </summary>
        public static new Guid FunctionId;

        private static readonly Type[] _supportedGenericSortTypes;
        private static readonly MethodInfo[] _candidateMethods;
        static GetSortedCollectionMembersFunction()
        {
            FunctionId = FunctionIds.GetSortedCollectionMembersFunction;
            _supportedGenericSortTypes = new[] { typeof(string), typeof(DateTime), typeof(long), typeof(decimal), typeof(double) };
            // Binding the generic method group to a delegate closed over object reaches Execute's
            // MethodInfo without looking it up by name. GetGenericMethodDefinition then reopens it
            // so it can be closed over each sort type, such as Execute<string> or
            // Execute<DateTime>.
            EvaluateAggregateFunctionFilteredResultDelegate<object, IEngineCollection<StateContainer>> singleTypedFuncDefinition = Execute;
            var genericMethodDefinition = singleTypedFuncDefinition.Method.GetGenericMethodDefinition();
            var candidateMethods = new List<MethodInfo>(_supportedGenericSortTypes.Length);
            for (int i = 0; i < _supportedGenericSortTypes.Length; i++)
            {
                candidateMethods.Add(genericMethodDefinition.MakeGenericMethod(_supportedGenericSortTypes[i]));
            }
            _candidateMethods = candidateMethods.ToArray();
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
            var specificAggregateFunctionArguments = ((IFunctionEvalInfo)targetInfo).Arguments;
            // The sort key is Arguments[1]. It is appended after the base arguments, matching
            // sortFunc's place as Execute's last parameter.
            var sortExpression = CompileMemberExpression(specificAggregateFunctionArguments[1], compileContext, InstrumentationPayloadNames.SortExpression, typeof(decimal), _supportedGenericSortTypes);
            return standardAggregateFunctionArguments.Concat(new[] { sortExpression });
        }

        protected override MethodInfo[] CandidateMethods
        {
            get
            {
                return _candidateMethods;
            }
        }

        public static IEngineCollection<StateContainer> Execute<TSort>(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<TSort> sortFunc)
        {
            // Each member's key is evaluated against the whole collection, scope and frame, using
            // sortFunc's own OuterValueStack rather than the stack parameter.
            return new SortedCollection<StateContainer, TSort>(collection, memberContainer => sortFunc.GetResult(memberContainer, collection, scope, frameId, sortFunc.OuterValueStack));
        }
    }
}
