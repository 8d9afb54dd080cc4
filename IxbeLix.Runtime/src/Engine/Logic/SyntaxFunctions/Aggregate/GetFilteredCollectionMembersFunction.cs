/*
 * Builds a filtered view of a collection. BuildArgumentList compiles the second argument into a
 * bool member-filter lambda and appends it. Execute wraps the collection in a FilteredCollection
 * whose predicate runs that lambda on each member it is given.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
	internal class GetFilteredCollectionMembersFunction : AggregateFunctionBase
	{
		#region Fields

		private static readonly MethodInfo[] _candidateMethodInfos = new[] { new EvaluateAggregateFunctionFilteredResultDelegate<bool, IEngineCollection<StateContainer>>(Execute).Method };

		public static System.Guid FunctionId = FunctionIds.GetFilteredCollectionMembersFunction;

		#endregion
		#region Properties

		protected override MethodInfo[] CandidateMethods
		{
			get { return _candidateMethodInfos; }
		}

		public override System.Guid Id
		{
			get { return FunctionId; }
		}

		#endregion
		#region Methods

		protected override IEnumerable<Expression> BuildArgumentList(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			// Base arguments fill Execute's first five parameters; the filter lambda fills the
			// sixth, filterFunc.
			Expression[] coreArgs = base.BuildArgumentList(targetInfo, compileContext).ToArray();
			
			var funcInfo = (FunctionEvalInfo)targetInfo;
			FunctionEvalInfoArgumentsCollection funcArgs = funcInfo.Arguments;
			
			// Build expression for member filter.
			return coreArgs.Concat(new[] { CompileMemberExpression(funcArgs[1], compileContext, InstrumentationPayloadNames.MemberFilterEx, typeof(bool)) /*Member filter lambda expression*/ });
		}

		public static IEngineCollection<StateContainer> Execute(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<bool> filterFunc)
		{
			// Execute evaluates no member itself. The predicate captures this call's scope and
			// frame id and uses the lambda's OuterValueStack, so those values apply whenever
			// FilteredCollection invokes it.
			return new FilteredCollection<StateContainer>(collection, memberContainer => filterFunc.GetResult(memberContainer, collection, scope, frameId, filterFunc.OuterValueStack) /*The member predicate returns a bool*/);
		}
		
		#endregion
	}
}
