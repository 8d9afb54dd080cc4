using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Providers
{
	/// <summary>
	/// Specifies the type of binding to be used by <see cref="StateContainer"/> and <see cref="StateCollection"/>
	/// for <see cref="StateCollection"/> and <see cref="PrimitiveElement{T}"/> instances.
	/// </summary>
	internal enum BoundStateValueBehavior
	{
		/// <summary>
		/// Do NOT use any object binding mechanism. References to state represented in this mode are called "unbound" since
		/// there is no 1:1 relationship from element name to property/field name on a type.
		/// </summary>
		Unbound = 1,

		/// <summary>
		/// If a data element (<see cref="PrimitiveElement{T}"/> is detected (i.e. has known information type and value type), it will be bound.
		/// For <see cref="StateCollection"/> no binding occurs in this mode, incurring marshaling costs when converting them to/from
		/// another state type. References to state represented in this mode are called "explicitly bound" (vs. "unbound") since the 1:1 relationship
		/// between state name and type property or field name must be explicity created, as opposed to detecting an identical
		/// same-named property to use during state access. Class and type property names DO NOT have to match in this mode, neither
		/// do casing requirements need to match.
		/// </summary>
		BoundWithNoParentStorage = 2,

		/// <summary>
		/// Data and <see cref="StateCollection"/> use binding in this mode. This mode attempts to optimize/minimize memory usage, 
		/// and by default, only state modified at runtime will ever be allocated to a value, lazily. A primary advatange of this option
		/// is no 'shadow copy' memory structure is created for objects of this mode. It is very lightweight.
		/// </summary>
		BoundWithParentStorage = 3,

		/// <summary>
		/// Data element access are not lazy. Used when we know there are no custom types involved (most things beind this value
		/// are elements returned from the CompileInformationForCollectionMemberAccess) and we can call setters and getters directly.
		/// </summary>
		BoundPrimitiveCollectionMember = 4
	}

	/// <summary>
	/// Supplies values for a container from a bound object, according to the
	/// BoundStateValueBehavior in use.
	/// </summary>
	internal interface IBoundStateProvider
	{
		void Initialize(StateContainer container);
		/// <summary>
		/// The same bound member serves for entity values, data type values and function return
		/// values.
		/// </summary>
		IBoundValue BoundMember { get; }		// FYI...EntityState.Value, DataTypeState.Value, FunctionState.Return, etc...these are the same thing

		bool IsBackedByNullArray(IFieldInfo info);

		bool IsSameBoundValue(object candidate);

		/// <summary>
		/// length gives the size when the default value is an array.
		/// </summary>
		object GetDefaultValueForField(IFieldInfo fieldInfo, int? length = null);
		/// <summary>
		/// Returns false when no default can be made; boundType then reports the bound type that
		/// was resolved.
		/// </summary>
		bool TryGetDefaultValueForField(IFieldInfo fieldInfo, out object defaultValue, out Type boundType, int? initialCollectionCapacity = null);
		object GetDefaultValueForMember(IDataTypeInfo dataTypeInfo);

		bool HasValue(IValueInfo info);

		/// <summary>
		/// isInitialized tells whether the element already holds a value.
		/// </summary>
		object GetPrimitiveValue<T>(IValueInfo info, bool isInitialized, StateElementBase<T> element);
		/// <summary>
		/// Reads the value without storing it, so nothing is allocated for it.
		/// </summary>
		object GetUninitializedPrimitiveValueWithoutSetting(IValueInfo info);
		void SetPrimitiveValue<T>(IValueInfo info, object value, StateElementBase<T> element);

		object GetContainerValue(IValueInfo info);
		void SetContainerValue(IValueInfo info, object value);

		/// <summary>
		/// contractedType returns the member type declared by the contract.
		/// </summary>
		object GetCollectionValue(IValueInfo info, out Type contractedType);
		void SetCollectionValue(IValueInfo info, object value);
		void AddCollectionMember(object newMember);
		/// <summary>
		/// Logical add and clear change the collection's membership without changing the bound
		/// object itself.
		/// </summary>
		void LogicalAddCollectionMember(int oneBasedIndex, object member);
		void SetCollectionMember(int index, object member);
		/// <summary>
		/// The parent contexts are passed so they can be detached from the removed member.
		/// </summary>
		void RemoveCollectionMember(List<CollectionElement> stateCollectionParentContexts, IEnumerable<IContainerContext> collectionMemberParentContexts, int oneBasedIndex, object boundMemberObject);
		IEnumerable<object> GetCollectionMembers();
		void ClearCollectionMembers();
		bool LogicalClearCollectionMembers();
		/// <summary>
		/// The array lists the new one-based order; it should contain each member exactly once.
		/// </summary>
		void ReorderCollectionMembers(int[] newOneBasedSortOrder);
		bool IsPrimitiveCollection { get; }
		Type ContractedMemberType { get; }
	}

	/// <summary>
	/// Dynamic wrapper around a bound object value; it supports dynamic member access through
	/// IDynamicMetaObjectProvider.
	/// </summary>
	internal interface IBoundValue : IDynamicMetaObjectProvider
	{
		object Value { get; }

		/// <param name="value">Item1 = new primitive value; Item2 - An optional remediation action to take IF the type stored by this object was changed. This is generally
		/// only needed in the case where we need to support an implementation class change, AND we need to marshall the current value into the new implementation</param>
		void UpdatePrimitiveValue(Tuple<object, Action<StateContainer, object>> value);

		bool IsBackedByNullArray(IFieldInfo info);

		bool IsSameValue(object candidate);

		/// <summary>
		/// Indicates whether or not this value is being bound to an authored .NET type or not.
		/// </summary>
		bool UsesAuthoredBoundType { get; }

		object GetDefaultValueForField(IFieldInfo fieldInfo, int? length = null);
		/// <summary>
		/// Unlike the provider form, this returns the failure through ex and does not throw.
		/// </summary>
		bool TryGetDefaultValueForField(IFieldInfo fieldInfo, out object defaultValue, out Type boundType, out Exception ex, int? initialCollectionCapacity = null);
		object GetDefaultValueForMember(IDataTypeInfo dataTypeInfo);

		/// <summary>
		/// Gets or sets a member of the bound object by name.
		/// </summary>
		object GetValue(string name, RuleEngine engine);
		void SetValue(string name, object value, RuleEngine engine);

		/// <summary>
		/// Try form of MakeGetter; returns false when no getter can be built.
		/// </summary>
		bool TryMakeGetter(IValueInfo info, BoundStateSettings settings, out BoundGetterInfo getter);
		
		BoundGetterInfo MakeGetter(IValueInfo info, BoundStateSettings settings);

		Action<object, object> MakeSetter(IValueInfo info, BoundStateSettings settings);

		int GetCollectionCount();
		void AddCollectionMember(object newMember);
		/// <summary>
		/// The provider takes a one-based index here, so callers need to be clear which base
		/// applies.
		/// </summary>
		void LogicalAddCollectionMember(int index, object member);
		void RemoveCollectionMember(int index);
		object GetCollectionMember(int index);
		IEnumerable<object> GetCollectionMembers();
		void ClearCollectionMembers();
		bool LogicalClearCollectionMembers();
		void ReorderCollectionMembers(int[] newSortOrder);
		void SetCollectionMember(int index, object member);
	}
}
