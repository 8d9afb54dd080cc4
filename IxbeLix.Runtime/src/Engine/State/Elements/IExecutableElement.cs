/*
 * Declares what the engine's agenda works with for an element that can run. This covers where the
 * element sits by ring and sequence, how often it has run, and calls to store condition and result
 * values and persist dependencies. ExecuteStart, which receives the engine, and ExecuteEnd bracket
 * a run.
 */
using System.Collections.Generic;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Agenda;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.State.Elements
{
	internal interface IExecutableElement
	{
		int GetExecutionCount();
		void ResetExecutionCount();
		bool CanExecute(DependencyScope scope);
		void OnActivated();
		void StoreConditionResult(bool result, DependencyScope scope, long frameId, IValueStack stack);
		void StoreResult(bool result, DependencyScope scope, long frameId, IValueStack stack);
		void ExecuteStart(RuleEngine engine);
		void ExecuteEnd();
		void ConditionalAgenda(DependencyScope scope, long frameId, IValueStack valueStack);

		int RingNumber { get; }
		long IntraRingSequence { get; }
		int ContainerLoadSequence { get; }

		IExecutableInfo ExecutableInfo { get; }

		AgendaSubRing CurrentSubRing { get; set; }
		void PersistDependencies(List<IStateElement> dependenciesToPersist, bool isDirtyFromAssignment, DependencyScope scope, long frameId, IValueStack stack);

		StateContainer Container { get; }
		System.Guid ContainerId { get; }

		int InfoId { get; }
	}
}
