/*
 * Records what a sequentially executed root element reads and assigns, so that its dependencies
 * can be persisted and checked again later. Reads arrive through AddValueDependency and
 * AddCollectionValueDependency. Reads made between BeginValueAssignment and EndValueAssignment are
 * charged to the assigned element, and a later read of an assigned element is replaced by what
 * that element depended on. When a container is removed, recorded dependencies are promoted,
 * flagged, or the whole sequence is marked dirty. PersistInFlightDependencies hands the root
 * either the resulting element list or the dirty flag, and EndExecute on the root runs pending
 * auto-retractions and then clears the maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Dependencies
{
	internal class SequentialDependencyScope : DependencyScope
	{
		#region Fields

		/// <summary>
		/// When false, both retractable-action sets are left untouched and ProcessAutoRetractions
		/// does nothing.
		/// </summary>
		private readonly bool _participatesInImplicitRetraction;
		/// <summary>
		/// Retractable elements carried over for the root from session state that have not fired
		/// yet in this run; whatever is still here at the root's end is retracted.
		/// </summary>
		private readonly HashSet<IStateElement> _pendingRetractableActions;
		/// <summary>
		/// Retractable elements fired in this run; ProcessAutoRetractions stores this set in
		/// session state as the root's pending set.
		/// </summary>
		private readonly HashSet<IStateElement> _firedRetractableActions;
		/// <summary>
		/// For each element assigned in this sequence, the reads its value came from, already
		/// resolved through earlier assignments, so a list does not name an element that was
		/// assigned before it.
		/// </summary>
		private readonly Dictionary<IStateElement, List<DependencyValue>> _assignmentDependencies;
		/// <summary>
		/// Reads made outside any assignment, one entry per element, where the first read wins.
		/// </summary>
		private readonly Dictionary<IStateElement, DependencyValue> _valueDependencies;
		/// <summary>
		/// Reads collected for the assignment in progress; EndValueAssignment moves them into
		/// _assignmentDependencies and then clears this map.
		/// </summary>
		private readonly Dictionary<IStateElement, DependencyValue> _currentAssignmentValueDependencies;
		/// <summary>
		/// Assignment targets that live in containers this scope created; they are left out of the
		/// persisted element list.
		/// </summary>
		private readonly HashSet<IStateElement> _assignmentDependencyFromNewContainer;
		/// <summary>
		/// Containers created by this scope, keyed by ContainerId; reads from elements in these
		/// containers are not recorded.
		/// </summary>
		private readonly Dictionary<Guid, StateContainer> _newContainerTracker;
		/// <summary>
		/// Non-null only between BeginValueAssignment and EndValueAssignment, which switches reads
		/// into assignment mode.
		/// </summary>
		private IStateElement _currentAssignmentTarget;
		/// <summary>
		/// Pre-incremented for each new dependency, so the first SequenceId is 0 and a lower id
		/// always means an earlier read.
		/// </summary>
		private int _sequenceCounter = -1;
		/// <summary>
		/// Once set, the recorded dependencies can no longer be relied on: OnContainerRemoved stops
		/// tracking and the root is told to persist as dirty.
		/// </summary>
		private bool _sequenceIsDirty;

		#endregion

		#region Helper Methods

		/// <summary>
		/// Merges direct and assignment dependencies into one value per element, keeping the lowest
		/// SequenceId; if X was read directly with id 5 and also appears in an assignment list with
		/// id 2, the entry with id 2 is kept.
		/// </summary>
		private IEnumerable<DependencyValue> GetFlattenedDependencyValues()
		{
			var allDependencies = new Dictionary<IStateElement, DependencyValue>(_valueDependencies);
			foreach (var kvp in _assignmentDependencies)
			{
				foreach (var value in kvp.Value)
				{
					DependencyValue existing;
					if (allDependencies.TryGetValue(value.Element, out existing) == false || value.SequenceId < existing.SequenceId)
						allDependencies[value.Element] = value;
				}
			}
			return allDependencies.Values.ToArray();
		}

		/// <summary>
		/// With sequenceDirtyIfContainerRemoved true, returns true at the first dependency living
		/// in the removed container without flagging anything; with false, flags every such
		/// dependency through FlagParentContainerRemoved and returns false.
		/// </summary>
		private bool DirtyValueDependenciesOnRemovedContainer(StateContainer removedContainer, IDictionary<IStateElement, DependencyValue> valueDependencies, bool sequenceDirtyIfContainerRemoved)
		{
			foreach (var kvp in valueDependencies)
			{
				if (kvp.Key.Container.Equals(removedContainer))
				{
					if (sequenceDirtyIfContainerRemoved)
						return true;
					else
						kvp.Value.FlagParentContainerRemoved();
				}
			}
			return false;
		}

		private void MarkSequenceDirtyDueToRemovedContainer(StateContainer removedContainer)
		{
			_sequenceIsDirty = true;
			_newContainerTracker.Remove(removedContainer.ContainerId);
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Shares the engine, ring and rule set stack of the enclosing scope, but passes a new Guid
		/// to the base.
		/// </summary>
		public SequentialDependencyScope(IExecutableElement root, DependencyScope currentScope, bool participatesInImplicitRetraction)
			: base(root, currentScope.Engine, currentScope.Ring, currentScope.RuleSetStack, Guid.NewGuid())
		{
			_pendingRetractableActions = new HashSet<IStateElement>();
			_firedRetractableActions = new HashSet<IStateElement>();
			_valueDependencies = new Dictionary<IStateElement, DependencyValue>();
			_assignmentDependencies = new Dictionary<IStateElement, List<DependencyValue>>();
			_currentAssignmentValueDependencies = new Dictionary<IStateElement, DependencyValue>();
			_assignmentDependencyFromNewContainer = new HashSet<IStateElement>();
			_newContainerTracker = new Dictionary<Guid, StateContainer>();

			_participatesInImplicitRetraction = participatesInImplicitRetraction;
			// A participating scope starts from a copy of the pending actions that session state
			// holds for the root, replacing the empty set created above.
			if(participatesInImplicitRetraction)
				_pendingRetractableActions = new HashSet<IStateElement>(currentScope.Engine.SessionState.GetPendingRetractableActions((IStateElement)RootExecutableElement));
		}

		#endregion

		#region Overridden Methods

		public override void EndExecute(IExecutableInfo executableInfo, StateContainer parentContainer, long frameId, IValueStack valueStack)
		{
			// Find the closing of our sequential scope and clean up.
			base.EndExecute(executableInfo, parentContainer, frameId, valueStack);
			// Nested executables also end through this scope; only the end of the root itself
			// triggers retractions and clearing, and only after the base handling.
			if (executableInfo.InfoId != RootExecutableElement.ExecutableInfo.InfoId)
				return;

			ProcessAutoRetractions(frameId, valueStack);
			ClearDependencies();
		}

		protected void ProcessAutoRetractions(long frameId, IValueStack valueStack)
		{
			// If the RuleSet signed up for auto-retractions, and was included by a RuleSetGroup with explicit
			// consideration to auto-retractions, then we apply unresolvedRetractableSteps to anything left in _pendingRetractableActions.
			if(_participatesInImplicitRetraction == false)
				return;

			// Make some updates to SessionState to ensure our pending retractable actions are correct across rule sets.
			Engine.SessionState.SetPendingRetractableActions((IStateElement)RootExecutableElement, _firedRetractableActions);
			// Each element still pending did not fire in this run, so its RetractionLogic delegate
			// is run against its container with this scope.
			foreach (var retractableLogicElement in _pendingRetractableActions)
			{
				var container = retractableLogicElement.Container;

				var logicInfo = (ISupportAutoRetract)retractableLogicElement.ElementInfo;
				Engine.DelegateCache.GetExecuteElementDelegate(logicInfo.RetractionLogic, Engine).Invoke(container, this, frameId, valueStack);
			}
		}

		protected void ClearDependencies()
		{
			_assignmentDependencies.Clear();
			_valueDependencies.Clear();
		}

		/// <summary>
		/// Called when a retractable element fires; moving it from pending to fired spares it from
		/// retraction at the root's end and makes it pending for the next run.
		/// </summary>
		public override void AddRetractableLogicElement(IStateElement element)
		{
			if(_participatesInImplicitRetraction == false)
				return;
			_pendingRetractableActions.Remove(element);
			_firedRetractableActions.Add(element);
		}

		public override void AddCreatedContainer(StateContainer container)
		{
			// Only containers created under this scope's own ScopeId are tracked, and never
			// context containers.
			if(_newContainerTracker == null || container.ContainerInfo.IsContextContainer || container.CreateByScopeId != ScopeId)
				return;
			_newContainerTracker[container.ContainerId] = container;
		}

		public override void AddValueDependency<T>(IStateElement element, T value)
		{
			// New containers might need to wait for a possible pending RuleSet delayed-logic assignment.
			if(_newContainerTracker.ContainsKey(element.ContainerId))
				return;

			// Inside an assignment the read is charged to that assignment, unless the element is
			// already a direct dependency, whose earlier entry then suffices.
			if (_currentAssignmentTarget != null)
			{
				if (_currentAssignmentValueDependencies.ContainsKey(element) == false && _valueDependencies.ContainsKey(element) == false)
				{
					_currentAssignmentValueDependencies[element] = element.CreateDependencyValue(++_sequenceCounter, DependencyRelationship.EqualTo, value);
				}
			}
			else
			{
				List<DependencyValue> values;
				// Reading an element assigned earlier in this sequence records that assignment's
				// dependencies instead of the element itself; an inline assignment has an empty
				// list and adds nothing.
				if (_assignmentDependencies.TryGetValue(element, out values))
				{
					foreach (var dependency in values)
					{
						if (_valueDependencies.ContainsKey(dependency.Element) == false)
							_valueDependencies[dependency.Element] = dependency;
					}
				}
				else if (_valueDependencies.ContainsKey(element) == false)
				{
					_valueDependencies[element] = element.CreateDependencyValue(++_sequenceCounter, DependencyRelationship.EqualTo, value);
				}
			}
		}

		/// <summary>
		/// Follows the same rules as AddValueDependency, with the collection as the recorded value.
		/// </summary>
		public override void AddCollectionValueDependency(CollectionElement element, StateCollection collection)
		{
			// New containers might need to wait for a possible pending RuleSet delayed-logic assignment.
			if (_newContainerTracker.ContainsKey(element.ContainerId))
				return;

			if (_currentAssignmentTarget != null)
			{
				if (_currentAssignmentValueDependencies.ContainsKey(element) == false && _valueDependencies.ContainsKey(element) == false)
				{
					_currentAssignmentValueDependencies[element] = element.CreateDependencyValue(++_sequenceCounter, DependencyRelationship.EqualTo, collection);
				}
			}
			else
			{
				List<DependencyValue> values;
				if (_assignmentDependencies.TryGetValue(element, out values))
				{
					foreach (var dependency in values)
					{
						if (_valueDependencies.ContainsKey(dependency.Element) == false)
							_valueDependencies[dependency.Element] = dependency;
					}
				}
				else if (_valueDependencies.ContainsKey(element) == false)
				{
					_valueDependencies[element] = element.CreateDependencyValue(++_sequenceCounter, DependencyRelationship.EqualTo, collection);
				}
			}
		}

		/// <summary>
		/// Must come before EndValueAssignment, which uses this target as a dictionary key.
		/// </summary>
		public override void BeginValueAssignment(IStateElement element)
		{
			_currentAssignmentTarget = element;
		}

		public override void EndValueAssignment(object assignedValue)
		{
			// Chains of assignments flatten here: with B = A and then C = B, the read of B during
			// C's assignment is replaced by B's list, so C depends on A and not on B.
			var values = new List<DependencyValue>();
			foreach (var value in _currentAssignmentValueDependencies.Values)
			{
				List<DependencyValue> nestedValues;
				if (_assignmentDependencies.TryGetValue(value.Element, out nestedValues))
				{
					values.AddRange(nestedValues);
				}
				else
				{
					values.Add(value);
				}
			}
			// Assigning the same target again replaces its previous list.
			_assignmentDependencies[_currentAssignmentTarget] = values;

			if(_newContainerTracker.ContainsKey(_currentAssignmentTarget.ContainerId))
				_assignmentDependencyFromNewContainer.Add(_currentAssignmentTarget);

			_currentAssignmentTarget = null;
			_currentAssignmentValueDependencies.Clear();
		}

		/// <summary>
		/// Records an assignment with no tracked reads, so later reads of this element add no
		/// dependencies.
		/// </summary>
		public override void RegisterInlineAssignment(IStateElement element, object assignedValue)
		{
			if(_newContainerTracker.ContainsKey(element.ContainerId))
				_assignmentDependencyFromNewContainer.Add(element);

			_assignmentDependencies[element] = new List<DependencyValue>();
		}

		public override void DisconnectTransientStateFromRuleSet(StateContainer parentContainer, IRuleSetInfo ruleSetInfo, long frameId)
		{
			// When a RuleSet execution context is exited, so are all its transient sub-containers
			// (which will be recreated if the RuleSet is re-entered)
			if (ruleSetInfo.IsForDefaultValues)
				return;
			// Each listed transient child is found by ordinal in the parent container and
			// uninitialized with this scope.
			foreach (var transientChildContainer in ruleSetInfo.TransientChildContainers)
			{
				var element = parentContainer.GetElementByOrdinal(transientChildContainer.ElementOrdinal);
				element.Uninitialize(false, this, frameId);
			}
		}

		/// <summary>
		/// Once the sequence is dirty nothing more is checked; a direct read from the removed
		/// container makes it dirty straight away.
		/// </summary>
		public override void OnContainerRemoved(StateContainer removedContainer, long frameId)
		{
			base.OnContainerRemoved(removedContainer, frameId);
			if (_sequenceIsDirty == true)
				return;
			// Rules that depend on anything in the removed container are now dirty
			if(DirtyValueDependenciesOnRemovedContainer(removedContainer, _valueDependencies, true) == true)
			{
				MarkSequenceDirtyDueToRemovedContainer(removedContainer);
				return;
			}

			// Any assignment dependencies on an element in the deleted container, but with the containers parent in
			// the sequence scope, can be promoted
			foreach (var kvp in _assignmentDependencies.ToArray())
			{
				var assignmentDependent = kvp.Key;
				var parentContainer = assignmentDependent.Container;
				// True when the assignment target's container was created by this scope.
				bool assignmentWasFromNewContainer = _newContainerTracker.ContainsKey(parentContainer.ContainerId);

				if (parentContainer.Equals(removedContainer))
				{
					if (assignmentWasFromNewContainer == false)
					{
						// We assigned to a pre-existing element from within the destroyed parent, 
						MarkSequenceDirtyDueToRemovedContainer(removedContainer);
						return;
					}
					// Promote
					foreach (var value in kvp.Value)
					{
						DependencyValue existing;
						// Promotion keeps the earlier read when the element is already a direct
						// dependency.
						if (_valueDependencies.TryGetValue(value.Element, out existing) == false || value.SequenceId < existing.SequenceId)
						{
							// Promotion is not possible with the inclusion of any dependencies in the destroyed parent container
							if (value.Element.Container.Equals(removedContainer))
							{
								MarkSequenceDirtyDueToRemovedContainer(removedContainer);
								return;
							}
							_valueDependencies[value.Element] = value;
						}
					}
					// The target is gone with its container, so only its promoted reads remain.
					_assignmentDependencies.Remove(kvp.Key);
				}
				else
				{
					// Assignments outside the removed container keep their entries, but any of
					// their reads from that container are flagged.
					foreach (var value in kvp.Value)
					{
						if (value.Element.Container.Equals(removedContainer))
							value.FlagParentContainerRemoved();
					}
				}
			}

			// If there are current assignment dependencies on an element whose container has left the scope, flag it
			DirtyValueDependenciesOnRemovedContainer(removedContainer, _currentAssignmentValueDependencies, false);
		}

		/// <summary>
		/// The element list stays null when the sequence is already dirty on entry; if a value
		/// turns out dirty during the check, the list stops at that point and is passed along with
		/// the dirty flag.
		/// </summary>
		public override void PersistInFlightDependencies(long frameId, IValueStack valueStack)
		{
			List<IStateElement> currentElements = null;
			if (_sequenceIsDirty == false)
			{
				var flattenedDependencies = GetFlattenedDependencyValues();

				// validate dependencies as a whole, which will also flag anything that can no longer be relied upon.
				currentElements = new List<IStateElement>();
				// Dirty checks run under the scope from CreateNoDepsScope instead of this scope.
				var scope = CreateNoDepsScope();
				foreach (var value in flattenedDependencies)
				{
					if (value.IsDirty(scope, frameId, valueStack))
					{
						_sequenceIsDirty = true;
						break;
					}
					currentElements.Add(value.Element);
				}

				if (_sequenceIsDirty == false)
				{
					var assignments = new List<IStateElement>();
					foreach (var element in _assignmentDependencies.Keys)
					{
						// Assignment targets in containers this scope created are not persisted.
						if (_assignmentDependencyFromNewContainer.Contains(element))
							continue;
						assignments.Add(element);
					}
					currentElements.AddRange(assignments);
				}
			}
			RootExecutableElement.PersistDependencies(currentElements, _sequenceIsDirty, this, frameId, valueStack);
		}

		#endregion

		/// <summary>
		/// Returns the live dictionary, so changes made by callers alter which reads this scope
		/// ignores.
		/// </summary>
		public override Dictionary<Guid, StateContainer> NewContainerTracker
		{
			get
			{
				return _newContainerTracker;
			}
		}
	}
}
