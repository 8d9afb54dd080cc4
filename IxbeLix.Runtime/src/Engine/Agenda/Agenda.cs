/*
 * Keeps pending rule engine work in numbered rings, each split into containers and into subrings
 * of executable elements, and hands out the next item from the lowest ring that has work. A ring
 * keeps its containers ordered by LoadSequence and its subrings ordered by IntraRingSequence. A
 * subring keeps its elements ordered by ContainerLoadSequence. Rings report back to the agenda
 * through callbacks when they gain their first item or become empty, and subrings do the same to
 * their ring. This keeps LowestRingNumber current, so GetNextItem never has to scan the rings.
 * BringToIdle moves containers past the last schedulable ring and removes every queued element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Agenda
{
	#region Agenda

	/// <summary>
	/// Encapsulates the MultiRing AgendaList and adds a few caching helper methods for fast lookups.
	/// </summary>
	internal class Agenda
	{
		/// <summary>
		/// Maps ring number to ring for rings 1 through MaxRingNumber + 2. GetNextItem and
		/// Debug_GetAgendaItems never reach rings above MaxRingNumber.
		/// </summary>
		private readonly Dictionary<int, AgendaRing> _rings;

		private int MaxRingNumber { get; set; }
		/// <summary>
		/// This is the lowest ring that currently has work. A value of MaxRingNumber + 1 means
		/// nothing schedulable is pending, and GetNextItem then returns null.
		/// </summary>
		private int LowestRingNumber { get; set; }

		public Agenda(int maxRingNumber)
		{
			_rings = new Dictionary<int, AgendaRing>();
			MaxRingNumber = maxRingNumber;
			// The agenda starts idle. For example, with maxRingNumber 3, rings 1 to 5 are built
			// and LowestRingNumber stays 4 until an item is added.
			LowestRingNumber = maxRingNumber + 1;

			for (var i = 1; i <= maxRingNumber + 2; i++)
			{
				// Each ring gets the agenda's callbacks so it can re-file containers and report
				// when it gains work or becomes empty.
				var newRing = new AgendaRing(
					ringNumber: i,
					updateContainerRing: UpdateContainerRing,
					scheduleRing: ScheduleRing,
					onRingEmpty: OnRingIsEmpty);

				_rings.Add(i, newRing);
			}
		}

		public void AddElement(IExecutableElement element)
		{
			// CurrentSubRing is non-null while the element is queued, so adding it again does
			// nothing and the element sits in at most one subring.
			if (element.CurrentSubRing != null)
				return;
			_rings[element.RingNumber].AddItem(element);
		}

		public void RemoveElement(IExecutableElement element)
		{
			if (element.CurrentSubRing == null)
				return;
			// The element's RingNumber and IntraRingSequence must still be the values it was added
			// with, because they select the ring and subring to remove it from.
			_rings[element.RingNumber].RemoveItem(element);
		}

		public void AddContainer(StateContainer container)
		{
			// A container that is already in a ring is moved rather than added a second time.
			if (container.CurrentRing == null)
				_rings[((IAgendaItem) container).RingNumber].AddContainer(container);
			else
				UpdateContainerRing(container);
		}

		public IAgendaItem GetNextItem(AgendaClearMode clearMode, int thruRingNumber)
		{
			// thruRingNumber caps the search. For example, with LowestRingNumber 2 and
			// thruRingNumber 1, the result is null even though ring 2 has work.
			if (LowestRingNumber > MaxRingNumber || LowestRingNumber > thruRingNumber)
				return null;
			return _rings[LowestRingNumber].GetNextItemInRing(clearMode);
		}

		/// <summary>
		/// Update a container's ring. This happens if the container is posted to the agendalist
		/// for a new reason thatn when it was first added. ie: when the ruleengine goes thru the
		/// conditionlist to re-evaluate it.
		/// </summary>
		/// <param name="container"></param>
		public void UpdateContainerRing(StateContainer container)
		{
			// The container must currently be in a ring. It is removed before it is added so it is
			// never in two rings at once. The removal may trigger OnRingIsEmpty before the add
			// schedules the new ring.
			var oldRing = container.CurrentRing;
			var newRing = _rings[((IAgendaItem) container).RingNumber];
			oldRing.RemoveContainer(container);
			newRing.AddContainer(container);
		}

		/// <summary>
		/// Keeps track of the first ring in the agendalist with and item.
		/// </summary>
		/// <param name="ringNumber"></param>
		private void OnRingIsEmpty(int ringNumber)
		{
			// A ring below the emptied one still has work, so the lowest ring does not change.
			if (LowestRingNumber < ringNumber)
				return;
			// The scan includes MaxRingNumber; the result is MaxRingNumber + 1 only when no
			// schedulable ring still has work.
			for (var i = ringNumber; i <= MaxRingNumber; i++)
				if (!_rings[i].IsEmpty)
				{
					LowestRingNumber = i;
					return;
				}
			LowestRingNumber = MaxRingNumber + 1;
		}

		private void ScheduleRing(int ringNumber)
		{
			// This only ever lowers the marker. For example, if ring 2 is already scheduled,
			// adding work to ring 5 leaves the marker at 2.
			if (LowestRingNumber > ringNumber)
				LowestRingNumber = ringNumber;
		}

		public void BringToIdle()
		{
			foreach (var ring in _rings.Values)
				ring.BringToIdle(MaxRingNumber);
		}

		public IEnumerable<IAgendaItem> Debug_GetAgendaItems() => _rings.Values.Where(ring => ring.RingNumber <= MaxRingNumber).SelectMany(ring => ring.Debug_GetAgendaItems());
	}

	#endregion

	#region AgendaRing

	/// <summary>
	/// Models an agenda ring. can contain StateContainer children and ExecutableElementAgendaSubRing children.
	/// </summary>
	/// 
	internal class AgendaRing
	{
		private readonly int _ring;
		private readonly Action<StateContainer> _updateContainerRing;
		private readonly Action<int> _scheduleRing;
		private readonly Action<int> _onRingEmpty;

		/// <summary>
		/// Containers are kept in ascending LoadSequence order.
		/// </summary>
		private readonly LinkedList<StateContainer> _containers;

		/// <summary>
		/// Subrings are keyed by IntraRingSequence. SortedList keeps its keys ascending, so
		/// Values[0] is always the lowest sequence.
		/// </summary>
		private readonly SortedList<Int64, AgendaSubRing> _subrings;

		public AgendaRing(
			int ringNumber,
			Action<StateContainer> updateContainerRing,
			Action<int> scheduleRing,
			Action<int> onRingEmpty)
		{
			_ring = ringNumber;
			_updateContainerRing = updateContainerRing;
			_scheduleRing = scheduleRing;
			_onRingEmpty = onRingEmpty;
			_containers = new LinkedList<StateContainer>();
			_subrings = new SortedList<Int64, AgendaSubRing>();
		}

		public int RingNumber => _ring;
		public bool IsEmpty => _containers.Count == 0 && _subrings.Count == 0;

		public void BringToIdle(int maxRingNumber)
		{
			// kick out containers (to get them out of any beyond-max-Ring
			foreach (var container in _containers.ToArray())
			{
				// NextRingToProcess is set past the max before the container is re-filed through
				// UpdateContainerRing, which takes it out of this list. The ToArray snapshot keeps
				// that removal from breaking the loop.
				container.NextRingToProcess = (maxRingNumber + 1);
				_updateContainerRing(container);
			}
			foreach (var subring in _subrings.Values.ToArray())
				subring.BringToIdle();
		}

		public void AddItem(IExecutableElement element)
		{
			AgendaSubRing subRing;
			if (!_subrings.TryGetValue(element.IntraRingSequence, out subRing))
			{
				subRing = new AgendaSubRing(RingNumber, element.IntraRingSequence, OnIntraRingIsEmpty);
				_subrings.Add(element.IntraRingSequence, subRing);
				// A new subring schedules the ring only when there are no containers. If there are
				// containers, the ring was already non-empty and scheduled.
				if (_containers.Count == 0)
					_scheduleRing(RingNumber);
			}
			subRing.AddItem(element);
		}

		public IAgendaItem GetNextItemInRing(AgendaClearMode clearMode)
		{
			// we have to make sure that we maintain adherence to ruleneginefocused agenda clearing.
			if (_containers.Count > 0 && clearMode != AgendaClearMode.NoContainers)
				return _containers.First.Value;
			// A container is returned without being removed, while an element is popped from the
			// lowest-sequence subring. With NoContainers, a ring that holds only containers yields
			// null, and Agenda.GetNextItem does not look at later rings.
			return _subrings.Count == 0 ? null : (IAgendaItem) _subrings.Values[0].PopNextItem();
		}

		public IEnumerable<IAgendaItem> Debug_GetAgendaItems()
		{
			foreach (var container in _containers)
				yield return container;
			foreach (var subringPair in _subrings)
				foreach (var item in subringPair.Value.Debug_GetAgendaItems())
					yield return item;
		}

		/// <summary>
		/// This throws if no subring exists for the sequence. Agenda.RemoveElement calls it only
		/// for elements that have a CurrentSubRing.
		/// </summary>
		public void RemoveItem(IExecutableElement element) { _subrings[element.IntraRingSequence].RemoveItem(element); }

		public void RemoveContainer(StateContainer container)
		{
			// A container that is not in this ring is ignored, and its CurrentRing is left as it
			// is.
			if (!_containers.Remove(container))
				return;
			container.CurrentRing = null;
			if (IsEmpty)
				_onRingEmpty(RingNumber);
		}

		private void OnIntraRingIsEmpty(AgendaSubRing subring)
		{
			// A subring is dropped as soon as it empties, so every stored subring holds at least
			// one element.
			_subrings.Remove(subring.Sequence);
			if (IsEmpty)
				_onRingEmpty(RingNumber);
		}

		public void AddContainer(StateContainer container)
		{
			// The loop scans from the tail for the last container with a smaller LoadSequence, so
			// a new container goes ahead of existing ones with an equal value. For example, with
			// [1, 3, 3], a new 3 lands after the 1, giving [1, 3new, 3, 3].
			for (var node = _containers.Last; node != null; node = node.Previous)
			{
				if (node.Value.LoadSequence < container.LoadSequence)
				{
					_containers.AddAfter(node, container);
					container.CurrentRing = this;
					return;
				}
			}
			_containers.AddFirst(container);
			container.CurrentRing = this;
			// Scheduling is needed only when this container makes an empty ring non-empty.
			if (_containers.Count == 1 && _subrings.Count == 0)
				_scheduleRing(RingNumber);
		}
	}

	#endregion

	#region AgendaSubRing

	internal class AgendaSubRing
	{
		private readonly int _ring;
		private readonly Int64 _sequence;
		private readonly Action<AgendaSubRing> _onEmpty;
		private readonly LinkedList<IExecutableElement> _items;

		public AgendaSubRing(int ring, Int64 sequence, Action<AgendaSubRing> onEmpty)
		{
			_ring = ring;
			_sequence = sequence;
			_onEmpty = onEmpty;
			_items = new LinkedList<IExecutableElement>();
		}

		public int RingNumber => _ring;
		public Int64 Sequence => _sequence;

		public IEnumerable<IAgendaItem> Debug_GetAgendaItems() => _items.Cast<IAgendaItem>();

		public void AddItem(IExecutableElement element)
		{
			// The <= test keeps elements with an equal ContainerLoadSequence in arrival order. For
			// example, [2, 5] plus a new 5 gives [2, 5, 5new].
			for (var node = _items.Last; node != null; node = node.Previous)
			{
				if (node.Value.ContainerLoadSequence <= element.ContainerLoadSequence)
				{
					_items.AddAfter(node, element);
					element.CurrentSubRing = this;
					return;
				}
			}
			_items.AddFirst(element);
			element.CurrentSubRing = this;
		}

		/// <summary>
		/// This needs at least one item. The ring calls it only on a stored subring, and stored
		/// subrings are never empty.
		/// </summary>
		public IExecutableElement PopNextItem()
		{
			var node = _items.First;
			// Clearing CurrentSubRing lets Agenda.AddElement queue the element again later.
			node.Value.CurrentSubRing = null;
			_items.Remove(node);
			if (_items.Count == 0)
				_onEmpty(this);
			return node.Value;
		}

		public void RemoveItem(IExecutableElement element)
		{
			_items.Remove(element);
			element.CurrentSubRing = null;
			if (_items.Count == 0)
				_onEmpty(this);
		}

		public void BringToIdle() {
			// This works on a copy because RemoveItem changes the list. The last removal fires the
			// empty callback, which detaches this subring from its ring.
			Array.ForEach(_items.ToArray(), RemoveItem);
		}
	}

	#endregion
}
