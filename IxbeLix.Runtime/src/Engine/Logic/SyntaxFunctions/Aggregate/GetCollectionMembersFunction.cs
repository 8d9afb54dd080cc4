/*
 * Aggregate that returns the incoming collection unchanged; Execute is its only candidate method,
 * and no member is evaluated.
 */
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
	internal class GetCollectionMembersFunction : AggregateFunctionBase
	{
		#region Fields

		private static readonly MethodInfo[] _candidateMethodInfos = new[] { new EvaluateAggregateFunctionResultDelegate<IEngineCollection<StateContainer>>(Execute).Method };

		public static System.Guid FunctionId = FunctionIds.GetCollectionMembersFunction;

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

		/// <summary>
		/// Returns the same instance, not a copy, so later changes to the collection are visible
		/// through the result.
		/// </summary>
		public static IEngineCollection<StateContainer> Execute(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack)
		{
			return collection;
		}

		#endregion
	}
}
