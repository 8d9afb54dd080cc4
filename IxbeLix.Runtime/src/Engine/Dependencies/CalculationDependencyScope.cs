/*
 * Collects, in one flat set, each state element a calculated field reads or assigns, and passes
 * that set to the root element when dependencies are persisted.
 * DependencyScope.CreateScopeAndStartExecute creates it for calculated fields. It shares the
 * caller's engine, ring and RuleSet stack but gets a new scope id. EndExecute empties the set, so
 * PersistInFlightDependencies must run before EndExecute for the recorded elements to reach the
 * root.
 */
using System.Collections.Generic;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository.Infos;
using System;

namespace IxbeLix.Runtime.Engine.Dependencies
{
	internal sealed class CalculationDependencyScope : DependencyScope
	{
		/// <summary>
		/// A set, so an element touched several times is recorded once, and the order of recording
		/// is not kept.
		/// </summary>
		private readonly HashSet<IStateElement> _dependencies;

		public CalculationDependencyScope(IExecutableElement root, DependencyScope currentScope)
			: base(root, currentScope.Engine, currentScope.Ring, currentScope.RuleSetStack, Guid.NewGuid())
		{
			_dependencies = new HashSet<IStateElement>();
		}

		public override void StartExecute(IExecutableInfo executableInfo, StateContainer parentContainer, long frameId, IValueStack stack)
		{
			// do nothing, calculated fields are owned by their parent container and do not maintain a new/transient RuleSet
		}

		public override void EndExecute(IExecutableInfo executableInfo, StateContainer parentContainer, long frameId, IValueStack valueStack)
		{
			// Unlike the base, nothing is popped or persisted here; the set is just emptied.
			_dependencies.Clear();
		}

		public override void AddCreatedContainer(StateContainer container)
		{
			// do nothing, calculated fields cannot create state containers
		}

		public override void AddCollectionValueDependency(CollectionElement element, StateCollection collection)
		{
			_dependencies.Add(element);
		}

		public override void AddValueDependency<T>(IStateElement element, T value)
		{
			_dependencies.Add(element);
		}

		public override void RegisterInlineAssignment(IStateElement element, object assignedValue)
		{
			_dependencies.Add(element);
		}

		public override void BeginValueAssignment(IStateElement element)
		{
			_dependencies.Add(element);
		}

		public override void PersistInFlightDependencies(long frameId, IValueStack valueStack)
		{
			RootExecutableElement.PersistDependencies(new List<IStateElement>(_dependencies), false, this, frameId, valueStack);
		}

		public override void OnContainerRemoved(StateContainer removedContainer, long frameId)
		{
			// do nothing, calculated fields don't care
		}
	}
}
