/*
 * Returns the first member of a collection, or null when GetFirstMemberOrDefault yields no member
 * container; Execute is the sole candidate method.
 */
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
	internal class GetFirstFunction : AggregateFunctionBase
	{
		#region Fields

		private static readonly MethodInfo[] _candidateMethodInfos = new[] { new EvaluateAggregateFunctionResultDelegate<StateContainer>(Execute).Method };

		public static System.Guid FunctionId = GetFirstFunctionBuilder.FunctionId;
		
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

		public static StateContainer Execute(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack)
		{
			// The member arrives wrapped in a CollectionMemberContainer; a null wrapper maps to a
			// null result rather than an exception, so callers must handle null when there is no
			// first member.
			CollectionMemberContainer<StateContainer> memberContainer = collection.GetFirstMemberOrDefault();
			return memberContainer != null ? memberContainer.MemberValue : null;
		}

		#endregion
	}
}
