/*
 * Base for one recorded dependency: a sequence id, the relationship it checks and a flag marking
 * that the element's container was removed. Subclasses implement IsDirty, and in both subclasses
 * here a set flag makes IsDirty true whatever the current value.
 */
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Dependencies
{
	internal abstract class DependencyValue
	{
		public static readonly DependencyValue NoValue = new DependencyValue<object>(-1, null, DependencyRelationship.EqualTo, null);

		private readonly DependencyRelationship _relationship;
		private readonly int _sequenceId;
		protected bool _isDirtyFromRemovedContainer;

		protected DependencyValue(int sequenceId, DependencyRelationship relationship)
		{
			_sequenceId = sequenceId;
			_relationship = relationship;
		}

		public int SequenceId
		{
			get { return _sequenceId; }
		}

		public DependencyRelationship Relationship
		{
			get { return _relationship; }
		}

		public abstract IStateElement Element { get; }

		public abstract bool IsDirty(DependencyScope scope, long frameId, IValueStack valueStack);

		public void FlagParentContainerRemoved()
		{
			_isDirtyFromRemovedContainer = true;
		}
	}
}
