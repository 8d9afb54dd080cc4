/*
 * Binds engine collection state to a CLR collection held by an IBoundValue, doing member edits
 * through BoundCollectionDelegates, compiled delegates that take the collection as an object.
 * CollectionBoundStateProvider implements IBoundStateProvider for that role: value-level getters
 * and setters throw NotSupportedException, and the member operations forward to the delegates on
 * _boundValue.Value, turning one-based indexes into zero-based ones. ArrayBoundStateProvider
 * compiles only an index setter for fixed-size arrays, throws on add, remove and clear, and turns
 * logical adds, sets and reorders into writes at existing slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Providers.Collections
{
	internal class ArrayBoundStateProvider : CollectionBoundStateProvider
	{
		public ArrayBoundStateProvider(IBoundValue boundValue, Type contractedCollectionType, DelegateCache delegateCache)
			: base(boundValue, CreateCollectionDelegates(contractedCollectionType, delegateCache))
		{
			this.ContractedType = contractedCollectionType;
			// The base constructor has already stored _delegates, so MemberType, the array's
			// element type, can be read here.
			this.ContractedMemberType = _delegates.MemberType;
		}

		/// <summary>
		/// Asks the DelegateCache for this array type's delegates and passes a factory that builds
		/// them from the type it receives.
		/// </summary>
		private static BoundCollectionDelegates CreateCollectionDelegates(Type contractedType, DelegateCache cache)
		{
			var getDelegates = cache.GetBoundCollectionDelegatesForType(contractedType, collectionType =>
			{
				var memberType = collectionType.GetElementType();
				ParameterExpression arrayExpression = Expression.Parameter(typeof(object), "array");
				ParameterExpression memberExpression = Expression.Parameter(typeof(object), "member");
				ParameterExpression indexExpression = Expression.Parameter(typeof(int), "index");

				// Block locals hold the typed casts; if the array or member has the wrong type,
				// for example a string given to an int[] setter, Convert throws
				// InvalidCastException when the delegate runs.
				var convertedArrayExpression = Expression.Variable(collectionType, "castedCollection");
				var convertedMemberExpression = Expression.Variable(memberType, "castedMember");

				// An index outside 0 to Length - 1 throws IndexOutOfRangeException when the
				// delegate runs.
				var indexExpr = Expression.ArrayAccess(convertedArrayExpression, new[] { indexExpression });

				// Expression.Empty gives the block the type void, so the untyped lambda compiles
				// to a delegate that the as-cast to Action<object, int, object> accepts.
				var setMemberByIndex = Expression.Lambda(Expression.Block(
					new[] { convertedArrayExpression, convertedMemberExpression },
					Expression.Assign(convertedArrayExpression, Expression.Convert(arrayExpression, collectionType)),
					Expression.Assign(convertedMemberExpression, Expression.Convert(memberExpression, memberType)),
					Expression.Assign(indexExpr, convertedMemberExpression),
					Expression.Empty()),
					arrayExpression, indexExpression, memberExpression)
					.Compile() as Action<object, int, object>;

				// Only the index setter is supplied; the add, remove and clear delegates stay
				// null, and the overrides below throw instead of calling them.
				return new BoundCollectionDelegates(
					memberType,
					addMember: null,
					removeMember: null,
					clear: null,
					setMemberByIndex: setMemberByIndex);
			});

			return getDelegates;
		}

		public override void RemoveCollectionMember(List<CollectionElement> stateCollectionParentContexts,
			IEnumerable<IContainerContext> collectionMemberParentContexts, int oneBasedIndex, object boundMemberObject)
		{
			throw IntegrationExceptionFactory.UnsupportedBoundCollectionRemoveByIndex();
		}

		public override void LogicalAddCollectionMember(int oneBasedIndex, object member)
		{
			// Writes into an existing slot (one-based 1 is array index 0), so a logical add cannot
			// extend the array.
			_delegates.SetMemberByIndex(_boundValue.Value, oneBasedIndex - 1, member);
		}

		public override void AddCollectionMember(object newMember)
		{
			throw IntegrationExceptionFactory.UnsupportedBoundCollectionAddMember();
		}

		public override void SetCollectionMember(int oneBasedIndex, object member)
		{
			_delegates.SetMemberByIndex(_boundValue.Value, oneBasedIndex - 1, member);
		}

		public override void ClearCollectionMembers()
		{
			throw IntegrationExceptionFactory.UnsupportedBoundCollectionClear();
		}

		public override void ReorderCollectionMembers(int[] newOneBasedSortOrder)
		{
			// Copies the current members first so that writes in the loop don't overwrite values
			// still to be read. Example: [a, b, c] with order [3, 1, 2] becomes [c, a, b]. Slots
			// beyond the order's length keep their values.
			var array = ((System.Collections.IEnumerable)_boundValue.Value).Cast<object>().ToArray();
			for (var i = 0; i < newOneBasedSortOrder.Length; i++)
				_delegates.SetMemberByIndex(_boundValue.Value, i, array[newOneBasedSortOrder[i] - 1]);
		}
	}

	/// <summary>
	/// Operations on an untyped collection object; a provider may pass null for those its
	/// collection type lacks. The index arguments are zero-based.
	/// </summary>
	internal sealed class BoundCollectionDelegates
	{
		public BoundCollectionDelegates(Type memberType, Action<object, object> addMember, Action<object, int, object> removeMember, Action<object> clear, Action<object, int, object> setMemberByIndex)
		{
			this.MemberType = memberType;
			this.AddMember = addMember;
			this.RemoveMember = removeMember;
			this.Clear = clear;
			this.SetMemberByIndex = setMemberByIndex;
		}

		public Type MemberType { get; }
		public Action<object, object> AddMember { get; }
		public Action<object, int, object> RemoveMember { get; }
		public Action<object> Clear { get; }
		public Action<object, int, object> SetMemberByIndex { get; }
	}

	internal abstract class CollectionBoundStateProvider : IBoundStateProvider
	{
		/// <summary>
		/// Value is read on each call, so operations act on whatever collection the bound value
		/// holds at that moment.
		/// </summary>
		protected IBoundValue _boundValue;
		protected readonly BoundCollectionDelegates _delegates;

		protected CollectionBoundStateProvider(IBoundValue boundValue, BoundCollectionDelegates collectionDelegates)
		{
			this._boundValue = boundValue;
			this._delegates = collectionDelegates;
			// Computed once from the delegates' MemberType.
			this.IsPrimitiveCollection = ReflectionUtils.IsTypeIntrinsicTypeOrEnum(_delegates.MemberType);
		}

		#region IBoundStateProvider Members - Common

		public void Initialize(StateContainer container) { }

		public IBoundValue BoundMember
		{
			get { return this._boundValue; }
		}

		public bool IsBackedByNullArray(IFieldInfo info)
		{
			return this._boundValue.IsBackedByNullArray(info);
		}

		public bool IsSameBoundValue(object candidate)
		{
			return this._boundValue.IsSameValue(candidate);
		}

		public object GetDefaultValueForField(IFieldInfo fieldInfo, int? length = null)
		{
			throw new NotSupportedException();
		}

		public bool TryGetDefaultValueForField(IFieldInfo fieldInfo, out object defaultValue, out Type boundType,
			int? initialCollectionCapacity = null)
		{
			throw new NotSupportedException();
		}

		public object GetDefaultValueForMember(IDataTypeInfo dataTypeInfo)
		{
			return this.BoundMember.GetDefaultValueForMember(dataTypeInfo);
		}

		#endregion

		#region IBoundStateProvider Members - Primitives

		public bool HasValue(IValueInfo info)
		{
			throw new NotSupportedException();
		}

		public object GetPrimitiveValue<T>(IValueInfo info, bool isInitialized, StateElementBase<T> element)
		{
			throw new NotSupportedException();
		}

		public object GetUninitializedPrimitiveValueWithoutSetting(IValueInfo info)
		{
			throw new NotSupportedException();
		}

		public void SetPrimitiveValue<T>(IValueInfo info, object value, StateElementBase<T> element)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IBoundStateProvider Members - Entities

		public object GetContainerValue(IValueInfo info)
		{
			throw new NotSupportedException();
		}

		public void SetContainerValue(IValueInfo info, object value)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IBoundStateProvider Members - Collections

		public object GetCollectionValue(IValueInfo info, out Type contractedType)
		{
			throw new NotSupportedException();
		}

		public void SetCollectionValue(IValueInfo info, object value)
		{
			throw new NotSupportedException();
		}

		public virtual void AddCollectionMember(object newMember)
		{
			_delegates.AddMember(this._boundValue.Value, newMember);
		}

		public virtual void RemoveCollectionMember(List<CollectionElement> stateCollectionParentContexts,
			IEnumerable<IContainerContext> collectionMemberParentContexts, int oneBasedIndex, object boundMemberObject)
		{
			// Passes both the zero-based index and the member object to the delegate.
			_delegates.RemoveMember(this._boundValue.Value, oneBasedIndex - 1, boundMemberObject);
		}

		public IEnumerable<object> GetCollectionMembers()
		{
			// Cast is deferred, so each enumeration reads the collection as it is then. A null
			// value makes Cast throw ArgumentNullException.
			return ((System.Collections.IEnumerable)this._boundValue.Value).Cast<object>();
		}

		public virtual void ClearCollectionMembers()
		{
			// A null collection counts as already empty.
			if (this._boundValue.Value == null)
				return;
			this._delegates.Clear(this._boundValue.Value);
		}

		public bool LogicalClearCollectionMembers()
		{
			// Clears without the null check and always reports true.
			this._delegates.Clear(this._boundValue.Value);
			return true;
		}

		#endregion

		/// <summary>
		/// Indexes and sort orders given to these are one-based, as the array override shows.
		/// </summary>
		public abstract void LogicalAddCollectionMember(int oneBasedIndex, object member);

		public abstract void SetCollectionMember(int oneBasedIndex, object member);

		public abstract void ReorderCollectionMembers(int[] newOneBasedSortOrder);

		public bool IsPrimitiveCollection { get; }
		public Type ContractedType { get; protected set; }
		public Type ContractedMemberType { get; protected set; }
	}
}
