/*
 * Binds one primitive member of a collection. Its bound value is a Tuple holding the current raw
 * value and a setter callback that takes the member's container. Reads unwrap XElement text.
 * Writes call the callback, update the element's cache without marking it dirty, then store a new
 * tuple with the same setter. Initialize must run before any write, since it captures the
 * container the callback needs. Every container and collection operation throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Providers.Collections
{
	internal class PrimitiveCollectionMemberDirectToObjectBoundStateProvider : DirectToObjectBoundStateProvider
	{
		/// <summary>
		/// This is the member's authored field named "value", matched case-insensitively. Single
		/// throws if there is none or more than one.
		/// </summary>
		private readonly IFieldInfo _memberValueFieldInfo;
		/// <summary>
		/// Set in Initialize and handed to the setter callback on every write.
		/// </summary>
		private StateContainer _memberContainer;

		private object GetValue()
		{
			// Assumes the bound value has the (value, setter) tuple shape; any other shape makes
			// the cast throw.
			var setter = (Tuple<object, Action<StateContainer, object>>)_boundValue.Value;
			var value = setter.Item1;

			var xValue = value as XElement;
			if(xValue != null)
			{
				//Pull value out of the xelement.
				value = ((XElement)setter.Item1).Value;
			}

			return value;
		}

		public PrimitiveCollectionMemberDirectToObjectBoundStateProvider(IBoundValue boundValue, Type boundType, IContainerInfo memberInfo, BoundStateSettings boundStateSettings, DelegateCache delegateCache) : 
			base(boundValue, boundType, boundStateSettings, delegateCache, false)
		{
			// Looked up once here, so defaults and type information always refer to this one
			// field.
			_memberValueFieldInfo = (IFieldInfo)memberInfo.AuthoredFields.Single(f=>f.Name.ToLowerInvariant() == "value");
		}

		public override void Initialize(StateContainer container)
		{
			_memberContainer = container;
			base.Initialize(container);
		}

		public override object GetDefaultValueForField(IFieldInfo fieldInfo, int? length = null)
		{
			// The requested field and length are ignored; the result is the default of the value
			// field's CLR type, for example 0 for an int.
			return TypeUtils.GetDefault(_memberValueFieldInfo.DataType.ToCLRType(false));
		}

		public override bool IsSameBoundValue(object candidate)
		{
			// Compares the unwrapped value, so an XElement counts as the same bound value as a
			// candidate equal to its text.
			return object.Equals(GetValue(), candidate);
		}

		public override bool HasValue(IValueInfo info)
		{
			// A null raw value, or a missing unwrapped value, counts as no value.
			return GetValue() != null;
		}

		public override object GetPrimitiveValue<T>(IValueInfo info, bool isInitialized, StateElementBase<T> element)
		{
			// Each read goes back to the tuple; the cache is only updated when the rule
			// application refreshes fields.
			var value = GetValue();

			//Clear the dirty status to prevent excessive schedules
			if(info.ParentContainer.RuleApplicationInfo.RefreshesFields)
				element.SetCachedValue(value);

			return value;
		}

		public override object GetUninitializedPrimitiveValueWithoutSetting(IValueInfo info)
		{
			return GetValue();
		}

		public override void SetPrimitiveValue<T>(IValueInfo info, object value, StateElementBase<T> element)
		{
			var setter = ((Tuple<object, Action<StateContainer, object>>)_boundValue.Value);
			// Order matters. The callback writes to the real member first, then the cache is set
			// without a dirty flag. The tuple is replaced last so GetValue sees the new value;
			// otherwise it would keep returning the old Item1.
			setter.Item2.Invoke(_memberContainer, value);
			element.SetCachedValueWithoutUpdatingDirtyStatus(value);
			_boundValue.UpdatePrimitiveValue(Tuple.Create(value, setter.Item2));
		}

		public override object GetDefaultValueForMember(IDataTypeInfo dataTypeInfo)
		{
			// Only the primitive value of the member is handled; member, container and collection
			// access below is not.
			throw new NotSupportedException();
		}

		public override object GetContainerValue(IValueInfo info)
		{
			throw new NotSupportedException();
		}

		public override void SetContainerValue(IValueInfo info, object value)
		{
			throw new NotSupportedException();
		}

		public override object GetCollectionValue(IValueInfo info, out Type contractedType)
		{
			throw new NotSupportedException();
		}

		public override void SetCollectionValue(IValueInfo info, object value)
		{
			throw new NotSupportedException();
		}

		public override void AddCollectionMember(object newMember)
		{
			throw new NotSupportedException();
		}

		public override void ClearCollectionMembers()
		{
			throw new NotSupportedException();
		}

		public override bool LogicalClearCollectionMembers()
		{
			throw new NotSupportedException();
		}

		public override IEnumerable<object> GetCollectionMembers()
		{
			throw new NotSupportedException();
		}

		public override void RemoveCollectionMember(List<CollectionElement> stateCollectionParentContexts, IEnumerable<IContainerContext> collectionMemberParentContexts, int oneBasedIndex, object boundMemberObject)
		{
			throw new NotSupportedException();
		}

		public override void ReorderCollectionMembers(int[] newSortOrder)
		{
			throw new NotSupportedException();
		}

		public override void SetCollectionMember(int index, object member)
		{
			throw new NotSupportedException();
		}

		public override void LogicalAddCollectionMember(int index, object member)
		{
			throw new NotSupportedException();
		}
	}
}
