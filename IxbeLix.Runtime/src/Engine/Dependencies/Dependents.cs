using System.Collections.Generic;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Dependencies
{
	/// <summary>
	/// Collects the elements reached by one dirty sweep: which elements were already visited, and
	/// which executable elements asked for conditional re-evaluation instead of being dirtied.
	/// </summary>
	internal sealed class Dependents
	{
		private readonly HashSet<IStateElement> _processed = new HashSet<IStateElement>();
		private readonly List<IExecutableElement> _conditionalAgendaDependents = new List<IExecutableElement>();

		/// <summary>
		/// True the first time an element is offered, false afterwards, so a cycle ends the sweep.
		/// </summary>
		public bool ShouldProcess(IStateElement element)
		{
			return _processed.Add(element);
		}

		public void AddConditionalAgendaDependent(IExecutableElement element)
		{
			if (!_conditionalAgendaDependents.Contains(element))
				_conditionalAgendaDependents.Add(element);
		}

		public bool NeedsReconciliation
		{
			get { return _conditionalAgendaDependents.Count > 0; }
		}

		/// <summary>
		/// Re-evaluates each collected element's condition, in the order they were collected; each
		/// one goes on the agenda only when its result changed (or, while the session is idle, always).
		/// </summary>
		public void Reconcile(DependencyScope scope, long frameId, IValueStack valueStack)
		{
			foreach (var element in _conditionalAgendaDependents.ToArray())
				element.ConditionalAgenda(scope, frameId, valueStack);

			_conditionalAgendaDependents.Clear();
		}
	}
}
