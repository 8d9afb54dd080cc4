/*
 * Count aggregate: Execute returns the collection's Count without evaluating any member, and its
 * MethodInfo is the single entry exposed through CandidateMethods.
 */
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
	internal class CountFunction : AggregateFunctionBase
	{
		#region Fields

		private static readonly MethodInfo[] _candidateMethodInfos = new[] { new EvaluateAggregateFunctionResultDelegate<int>(Execute).Method };

		public static System.Guid FunctionId = CountFunctionBuilder.FunctionId;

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
		/// Container, scope, frame id and stack are part of the shared aggregate signature; only
		/// the collection is read here.
		/// </summary>
		public static int Execute(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack)
		{
			return collection.Count;
		}

		#endregion
	}
}
