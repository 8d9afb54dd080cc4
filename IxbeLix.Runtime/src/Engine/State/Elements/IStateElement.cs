using System;
using System.Collections.Generic;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.State.Elements
{
	/// <summary>
	/// Base contract for engine state elements, covering value access, dirty tracking and
	/// dependencies.
	/// </summary>
	internal interface IStateElement : IEquatable<IStateElement>
	{
		IEnumerable<DependencyRecord> GetValueDependencies();
		StateContainer Container { get; }
		/// <summary>
		/// resetCheckpoint and recursive have the same meaning as on
		/// IContextRelativeState.ResetWorkingMemory.
		/// </summary>
		void ResetWorkingMemory(bool recursive, int resetCheckpoint, DependencyScope scope, long frameId);
		
		/// <param name="dependent">An element that has a dependency on this element. When this elements becomes dirty and gets executed, <paramref name="dependent"/> can also become dirty if its calculation depends on this element's new value.</param>
		void AddDependent(IStateElement dependent);
		/// <param name="dependent">An element that had a dependency on this element but that dependency is no longer relevant.</param>
		void RemoveDependent(IStateElement dependent);
		/// <returns>List of elements that were not previously dirty that are now (most likely due to this elements being marked dirty).</returns>
		IEnumerable<IStateElement> SetDirty(bool stopIfAlreadyNotCurrent, Dependents collectedDependents, DependencyScope scope, long frameId);
		/// <summary>
		/// Value reads pass scope and frameId so that the read can be recorded as a dependency of
		/// the current evaluation.
		/// </summary>
		object GetValue(DependencyScope scope, long frameId, IValueStack valueStack);
		void SetValue(object value, DependencyScope scope, long frameId, IValueStack stack);
		void SetIsInvalidFlag(bool value, DependencyScope scope, long frameId, IValueStack stack);
		void TrySetDefaultValue(Func<object> getValue, DependencyScope scope, long frameId, IValueStack stack);
		/// <summary>
		/// Returns whether the bound value was refreshed.
		/// </summary>
		bool TryRefreshBoundValue(DependencyScope scope, long frameId, IValueStack stack);

		bool IsAlive { get; }

		Guid ContainerId { get; }

		int InfoId { get; }
		/// <summary>
		/// IsCurrent and IsDirty are separate flags, and IsNotCurrent is exposed in addition to
		/// them.
		/// </summary>
		bool IsCurrent { get; set; }
		bool IsDirty { get; set; }
		/// <summary>
		/// True when it is not known what this element depends on.
		/// </summary>
		bool IsDependencyStateUnknown { get; }

		bool HasBeenAssigned { get; }
		bool IsNotCurrent { get; }

		IValueInfo ElementInfo { get; }

		Element ToSdkElement(IElementContext context);
		string GetElementId();
		string GetEntityId(DependencyScope scope, long frameId, IValueStack valueStack);
		/// <summary>
		/// sequenceId orders dependency values; relationship selects equality or collection-version
		/// comparison.
		/// </summary>
		DependencyValue CreateDependencyValue(int sequenceId, DependencyRelationship relationship, object value);

		void Initialize(IBoundStateProvider boundProvider, BoundStateSettings stateSettings);
		/// <summary>
		/// sessionEnd tells whether the element is being released because the session is ending.
		/// </summary>
		void Uninitialize(bool sessionEnd, DependencyScope scope, long frameId);

		bool CanGetValue { get; }

		bool IsRoot { get; }
		bool IsPrimitive { get; }
		bool IsCollection { get; }
		bool IsComplex { get; }
		bool IsContainerElement { get; }
		bool IsParentField { get; }
	}
}
