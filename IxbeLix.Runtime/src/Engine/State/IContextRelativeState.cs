/*
 * Declares state that tracks the parent contexts it lives under. A context is either a plain
 * element or a collection member, which is identified by its collection element and index, and
 * each kind has its own add and remove overload. ResetMemberContexts takes the collections
 * together with a map of new indices, so member contexts can follow a reordering.
 */
using System.Collections.Generic;
using IxbeLix.Runtime.Engine.State.Elements;
using Dep=IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.State
{
	internal interface IContextRelativeState
	{
		void ResetWorkingMemory(bool recursive, int resetCheckpoint, Dep.DependencyScope scope, long frameId);

		void AddParentContext(IStateElement element, Dep.DependencyScope scope, long frameId);
		void AddParentContext(CollectionElement element, int index, Dep.DependencyScope scope, long frameId);

		void RemoveParentContext(IStateElement element, Dep.DependencyScope scope, long frameId);
		void RemoveParentContext(CollectionElement element, int index, Dep.DependencyScope scope, long frameId);
		void ResetMemberContexts(IEnumerable<CollectionElement> element, IEnumerable<IndexMapItem> newIndices);

		void SetImplicitParent(IStateElement element, StateContainer parent, Dep.DependencyScope scope, long frameId);
	}
}
