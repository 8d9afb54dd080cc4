/*
 * Serves engine state by reading and writing members of a bound object directly. Primitive,
 * collection and container values go through getter and setter delegates fetched from the
 * DelegateCache on each call and applied to _boundValue.Value. Collection membership operations
 * forward to the IBoundValue and convert the engine's one-based indexes to zero-based.
 * Default-value creation also forwards to the bound value, and TryGetDefaultValueForField treats
 * certain EngineException codes as success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Providers
{
	internal class DirectToObjectBoundStateProvider : IBoundStateProvider
	{
		/// <summary>
		/// Protected so that subclasses such as DefaultBoundStateProvider can read the bound object
		/// directly.
		/// </summary>
		protected IBoundValue _boundValue;
		private readonly Type _boundType;
		protected readonly BoundStateSettings _boundStateSettings;
		private readonly DelegateCache _delegateCache;

		public DirectToObjectBoundStateProvider(IBoundValue boundValue, Type boundType, BoundStateSettings boundStateSettings, DelegateCache delegateCache, bool isPrimitiveCollection)
		{
			IsPrimitiveCollection = isPrimitiveCollection;
			_boundValue = boundValue;
			_boundType = boundType;
			_boundStateSettings = boundStateSettings;
			_delegateCache = delegateCache;

			// The element type is taken from the runtime type of the bound value at construction,
			// so boundValue.Value must be non-null when isPrimitiveCollection is true.
			if (isPrimitiveCollection)
			{
				ContractedMemberType = TypeUtils.GetMemberType(boundValue.Value.GetType());
			}
		}

		/// <summary>
		/// The getter is looked up in the delegate cache on every call from the info, the bound
		/// type, the bound value and the settings; GetSetter does the same for setters.
		/// </summary>
		protected BoundGetterInfo GetGetter(IValueInfo info)
		{
			return _delegateCache.GetGetterForBoundType(info, _boundType, _boundValue, _boundStateSettings);
		}

		protected Action<object, object> GetSetter(IValueInfo info)
		{
			return _delegateCache.GetSetterForBoundType(info, _boundType, _boundValue, _boundStateSettings);
		}

		public virtual void Initialize(StateContainer container)
		{

		}

		public IBoundValue BoundMember => _boundValue;

		public bool IsPrimitiveCollection { get; }

		public bool IsBackedByNullArray(IFieldInfo info)
		{
			return BoundMember.IsBackedByNullArray(info);
		}

		public virtual bool IsSameBoundValue(object candidate)
		{
			return _boundValue.IsSameValue(candidate);
		}

		public virtual object GetDefaultValueForField(IFieldInfo fieldInfo, int? length = null)
		{
			// Rethrows the exception the bound value reported when it could not produce a default.
			if (!BoundMember.TryGetDefaultValueForField(fieldInfo, out object defaultValue, out Type _, out Exception ex, length))
			{
				throw ex;
			}

			return defaultValue;
		}

		public virtual bool TryGetDefaultValueForField(IFieldInfo fieldInfo, out object defaultValue, out Type boundType, int? initialCollectionCapacity = null)
		{
			if (BoundMember.TryGetDefaultValueForField(fieldInfo, out defaultValue, out boundType, out Exception ex, initialCollectionCapacity))
			{
				return true;
			}

			EngineException engEx = ex as EngineException;

			// Failures with no exception, or with an exception that is not an EngineException,
			// report false.
			if (engEx == null)
			{
				return false;
			}

			// Provide specific knowledge of fields being unable to create an actual object.  
			switch (engEx.RuntimeErrorCode)
			{
				// These codes mean the field's type cannot be instantiated. They return true with
				// whatever defaultValue and boundType the failed call set, instead of reporting
				// failure.
				case RuntimeErrorCode.UnableToInitializeBoundField:
				case RuntimeErrorCode.UnableToGetOrCreateCreateBoundCollectionWithInitialCapacity:
				case RuntimeErrorCode.RuntimeCannotCreateInstanceWithImplicitConstructor:
				case RuntimeErrorCode.NoDefaultCtorForBoundType:
				case RuntimeErrorCode.BoundArrayCreatedWithZeroLengthNotSupported: return true;
			}

			return false;
		}

		public virtual object GetDefaultValueForMember(IDataTypeInfo dataTypeInfo)
		{
			return BoundMember.GetDefaultValueForMember(dataTypeInfo);
		}

		public virtual bool HasValue(IValueInfo info)
		{
			// A member counts as present whenever its getter returns non-null, so a boxed zero or
			// false still counts.
			return GetGetter(info).Getter(_boundValue.Value) != null;
		}

		public virtual object GetPrimitiveValue<T>(IValueInfo info, bool isInitialized, StateElementBase<T> element)
		{
			// Always reads live from the bound object and ignores isInitialized; the element cache
			// is updated only when the rule application refreshes fields.
			object result = GetGetter(info).Getter(_boundValue.Value);
			if (info.ParentContainer.RuleApplicationInfo.RefreshesFields)
			{
				element.SetCachedValue(result);
			}

			return result;
		}

		public virtual object GetUninitializedPrimitiveValueWithoutSetting(IValueInfo info)
		{
			return GetGetter(info).Getter(_boundValue.Value);
		}

		public virtual void SetPrimitiveValue<T>(IValueInfo info, object value, StateElementBase<T> element)
		{
			// Writes through to the object first, then updates the element's cache without
			// changing its dirty status.
			GetSetter(info)(_boundValue.Value, value);
			element.SetCachedValueWithoutUpdatingDirtyStatus(value);
		}

		public virtual object GetCollectionValue(IValueInfo info, out Type contractedType)
		{
			BoundGetterInfo getter = GetGetter(info);

			// The contracted type comes from the getter info and is returned alongside the raw
			// collection object.
			contractedType = getter.ContractedType;

			return getter.Getter(_boundValue.Value);
		}

		public virtual void SetCollectionValue(IValueInfo info, object value)
		{
			GetSetter(info)(_boundValue.Value, value);
		}

		public virtual object GetContainerValue(IValueInfo info)
		{
			return GetGetter(info).Getter(_boundValue.Value);
		}

		public virtual void SetContainerValue(IValueInfo info, object value)
		{
			GetSetter(info)(_boundValue.Value, value);
		}

		public virtual void AddCollectionMember(object newMember)
		{
			_boundValue.AddCollectionMember(newMember);
		}

		public virtual void SetCollectionMember(int oneBasedIndex, object member)
		{
			// oneBasedIndex 1 maps to element 0 of the bound collection; the logical add and
			// remove methods below convert the same way.
			_boundValue.SetCollectionMember(oneBasedIndex - 1, member);
		}

		public virtual void LogicalAddCollectionMember(int oneBasedIndex, object member)
		{
			_boundValue.LogicalAddCollectionMember(oneBasedIndex - 1, member);
		}

		/// <summary>
		/// Only the index is used; the context lists and boundMemberObject are not read here.
		/// </summary>
		public virtual void RemoveCollectionMember(List<CollectionElement> stateCollectionParentContexts, IEnumerable<IContainerContext> collectionMemberParentContexts, int oneBasedIndex, object boundMemberObject)
		{
			_boundValue.RemoveCollectionMember(oneBasedIndex - 1);
		}

		public virtual IEnumerable<object> GetCollectionMembers()
		{
			return _boundValue.GetCollectionMembers();
		}

		public virtual void ClearCollectionMembers()
		{
			_boundValue.ClearCollectionMembers();
		}

		public virtual bool LogicalClearCollectionMembers()
		{
			// Returns true after forwarding and discards the bound value's own result; with
			// DelegateStateValue the forwarded call throws.
			_boundValue.LogicalClearCollectionMembers();
			return true;
		}

		public virtual void ReorderCollectionMembers(int[] newSortOrder)
		{
			// Each index is shifted down by one, for example [2, 1, 3] reaches the bound value as
			// [1, 0, 2].
			_boundValue.ReorderCollectionMembers(newSortOrder.Select(index => index - 1).ToArray());
		}

		/// <summary>
		/// Set only in the constructor for primitive collections; otherwise it stays null.
		/// </summary>
		public Type ContractedMemberType { get; }
	}
}
