/*
 * Holds two kinds of recorded dependency. DependencyValue<T> keeps a typed element with the value
 * seen, and CollectionDependencyValue keeps a collection element with the member ids seen. IsDirty
 * reports true when the container-removed flag is set, or when the element no longer matches what
 * was kept.
 */
using System.Linq;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using System;

namespace IxbeLix.Runtime.Engine.Dependencies
{
	internal sealed class DependencyValue<T> : DependencyValue
	{
		private readonly StateElementBase<T> _element;
		private readonly T _value;

		public DependencyValue(int sequenceId, StateElementBase<T> element, DependencyRelationship relationship, T value)
			: base(sequenceId, relationship)
		{
			_element = element;
			_value = value;
		}

		public override IStateElement Element
		{
			get { return _element; }
		}

		public object Value
		{
			get { return _value; }
		}

		public override string ToString()
		{
			// Example: sequence 3 with EqualTo and value 5 prints "#3: ", then the element id,
			// then " == 5".
			return string.Format("#{0}: {1} {2} {3}", SequenceId, _element.GetElementId(), Relationship.GetString(), _value);
		}

		public override bool IsDirty(DependencyScope scope, long frameId, IValueStack valueStack)
		{
			return _isDirtyFromRemovedContainer || _element.HasChanged(scope, frameId, valueStack, _value);
		}
	}

	internal sealed class CollectionDependencyValue : DependencyValue
	{
		private readonly CollectionElement _element;
		private readonly Guid[] _memberIds;

		public CollectionDependencyValue(int sequenceId, CollectionElement element, DependencyRelationship relationship, Guid[] memberIds)
			: base(sequenceId, relationship)
		{
			_element = element;
			_memberIds = memberIds;
		}

		public override IStateElement Element
		{
			get { return _element; }
		}

		public Guid[] MemberIds
		{
			get { return _memberIds; }
		}

		public override string ToString()
		{
			return string.Format("#{0}: {1} {2} {3}", SequenceId, _element.GetElementId(), Relationship.GetString(), string.Join(", ", _memberIds));
		}

		public override bool IsDirty(DependencyScope scope, long frameId, IValueStack valueStack)
		{
			var value = _element.GetTypedValue(scope, frameId, valueStack);

			// The length test is a quick reject. SequenceEqual then compares in order, so the same
			// members reordered, such as [a, b] against [b, a], count as dirty.
			return _isDirtyFromRemovedContainer || value.MemberIds.Length != _memberIds.Length
				|| value.MemberIds.SequenceEqual(_memberIds) == false;
		}
	}
}
