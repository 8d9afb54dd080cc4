/*
 * Resolves one data type's equality test and collection operations from a BoundStateSettings, and
 * hands reads and writes of named values to the engine's delegate cache. Each operation is looked
 * up only once, through a Lazy whose factory calls the matching TryGet method on the settings. A
 * collection method calls the resolved delegate when it is non-null and otherwise calls the
 * handler its caller supplies. Equality falls back to reference equality instead. Default values
 * come from the settings' bound object factory, or are null when no factory exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents the set of state type settings applicable to a specific data type.
	/// </summary>
	internal sealed class BoundStateDataTypeSettings
	{
		private readonly BoundStateSettings _stateSettings;
		private readonly IDataTypeInfo _dataTypeInfo;

		/// <summary>
		/// Resolved on the first IsSameValue call. Because Lazy keeps its first value, settings
		/// registered after that call are not seen by this instance; the same holds for every Lazy
		/// field below.
		/// </summary>
		private readonly Lazy<Func<object, object, bool>> _testEquality;
		private readonly Lazy<Func<object, int>> _getCount;
		private readonly Lazy<Action<object, object>> _addMember;
		private readonly Lazy<Action<object, int>> _removeMember;
		private readonly Lazy<Action<object, int, object>> _setMember;
		private readonly Lazy<Func<object, int, object>> _getMember;
		private readonly Lazy<Func<object, IEnumerable<object>>> _getMembers;
		private readonly Lazy<Action<object>> _clear;
		private readonly Lazy<Action<object, int[]>> _reorder;

		public BoundStateDataTypeSettings(IDataTypeInfo dataTypeInfo, BoundStateSettings stateSettings)
		{
			this._dataTypeInfo = dataTypeInfo;
			this._stateSettings = stateSettings;
			_testEquality = new Lazy<Func<object, object, bool>>(() =>
			{
				Func<object, object, bool> result;
				if (!_stateSettings.TryGetEqualityFunc(this._dataTypeInfo, out result))
				{
					// Method group conversion of object.ReferenceEquals. Two separately boxed
					// value types therefore compare unequal, even when their contents match.
					result = ReferenceEquals;
				}
				return result;
			});
			_getCount = new Lazy<Func<object, int>>(() =>
			{
				Func<object, int> result;
				// The returned flag is ignored and whatever the out parameter holds is cached. A
				// null result makes GetCollectionCount use its handler argument, and the other
				// collection lambdas below work the same way.
				_stateSettings.TryGetCollectionCountFunc(this._dataTypeInfo, out result);
				return result;
			});
			_addMember = new Lazy<Action<object, object>>(() =>
			{
				Action<object, object> result;
				_stateSettings.TryGetCollectionAddMemberFunc(this._dataTypeInfo, out result);
				return result;
			});
			_removeMember = new Lazy<Action<object, int>>(() =>
			{
				Action<object, int> result;
				_stateSettings.TryGetCollectionRemoveMemberFunc(this._dataTypeInfo, out result);
				return result;
			});
			_getMember = new Lazy<Func<object, int, object>>(() =>
			{
				Func<object, int, object> result;
				_stateSettings.TryGetCollectionGetMemberFunc(this._dataTypeInfo, out result);
				return result;
			});
			_getMembers = new Lazy<Func<object, IEnumerable<object>>>(() =>
			{
				Func<object, IEnumerable<object>> result;
				_stateSettings.TryGetCollectionGetMembersFunc(this._dataTypeInfo, out result);
				return result;
			});
			_clear = new Lazy<Action<object>>(() =>
			{
				Action<object> result;
				_stateSettings.TryGetClearCollectionFunc(this._dataTypeInfo, out result);
				return result;
			});
			_reorder = new Lazy<Action<object, int[]>>(() =>
			{
				Action<object, int[]> result;
				_stateSettings.TryGetReorderCollectionFunc(this._dataTypeInfo, out result);
				return result;
			});
			_setMember = new Lazy<Action<object, int, object>>(() =>
			{
				Action<object, int, object> result;
				_stateSettings.TryGetSetCollectionMemberFunc(this._dataTypeInfo, out result);
				return result;
			});
		}

		public BoundStateSettings StateSettings { get { return this._stateSettings; } }
		public IDataTypeInfo DataTypeInfo { get { return this._dataTypeInfo; } }

		public bool IsSameValue(object value, object candidate)
		{
			return this._testEquality.Value(value, candidate);
		}

		public object GetDefaultValueForField(IFieldInfo fieldInfo)
		{
			// Keyed by the field's own data type, not by the type this instance wraps; a null
			// factory yields a null default rather than an exception.
			var factory = this._stateSettings.GetBoundObjectFactoryForDataTypeInfo(fieldInfo.DataType);
			return factory == null ? null : factory();
		}

		public object GetDefaultValueForMember(IDataTypeInfo memberDataTypeInfo)
		{
			var factory = this._stateSettings.GetBoundObjectFactoryForDataTypeInfo(memberDataTypeInfo);
			return factory == null ? null : factory();
		}

		public object GetValue(string name, DelegateStateValue stateValue, Runtime.Engine.RuleEngine engine)
		{
			// The cast throws if the wrapped type is not an IContainerInfo. Names compare
			// ordinally, so case matters, and unnamed values are skipped. SingleOrDefault throws
			// if two values share the name.
			var valueInfo = ((IContainerInfo)this._dataTypeInfo).Values.SingleOrDefault(val => val.Name != null && val.Name.Equals(name, StringComparison.Ordinal));
			if (valueInfo == null)
			{
				throw IntegrationExceptionFactory.StateUnableToResolveValueOnBoundObject(name);
			}
			// The getter is looked up by the runtime type of stateValue.Value, so a null Value
			// fails at GetType before any getter runs.
			var getter = engine.DelegateCache.GetGetterForBoundType(valueInfo, stateValue.Value.GetType(), stateValue, this._stateSettings);
			var getterMethod = getter.Getter;
			var result = getterMethod(stateValue.Value);
			return result;
		}

		public void SetValue(string name, object value, DelegateStateValue stateValue, Runtime.Engine.RuleEngine engine)
		{
			var valueInfo = ((IContainerInfo)this._dataTypeInfo).Values.SingleOrDefault(val => val.Name != null && val.Name.Equals(name, StringComparison.Ordinal));
			if (valueInfo == null)
			{
				throw IntegrationExceptionFactory.StateUnableToResolveValueOnBoundObject(name);
			}

			// Same lookup as GetValue, here for the setter; the setter receives the bound object
			// first and the new value second.
			var setter = engine.DelegateCache.GetSetterForBoundType(valueInfo, stateValue.Value.GetType(), stateValue, this._stateSettings);
			setter(stateValue.Value, value);
		}

		public int GetCollectionCount(object value, Func<object, int> handler)
		{
			// A registered count delegate always wins. For example, with none registered,
			// GetCollectionCount(list, h) returns h(list), and h is never consulted when one
			// exists.
			var lambda = _getCount.Value;
			if (lambda != null)
			{
				return lambda(value);
			}
			return handler(value);
		}

		public void AddCollectionMember(object value, object newMember, Action<object, object> handler)
		{
			// Returns right after the registered delegate runs, so the handler and the delegate
			// never both apply the same add.
			var lambda = _addMember.Value;
			if (lambda != null)
			{
				lambda(value, newMember);
				return;
			}
			handler(value, newMember);
		}

		public void RemoveCollectionMember(object value, int index, Action<object, int> handler)
		{
			// The index is passed through unchecked; range handling belongs to whichever delegate
			// runs.
			var lambda = _removeMember.Value;
			if (lambda != null)
			{
				lambda(value, index);
				return;
			}
			handler(value, index);
		}

		public void SetCollectionMember(object value, int index, object member, Action<object, int, object> handler)
		{
			var lambda = _setMember.Value;
			if (lambda != null)
			{
				lambda(value, index, member);
				return;
			}
			handler(value, index, member);
		}

		public object GetCollectionMember(object value, int index, Func<object, int, object> handler)
		{
			var lambda = _getMember.Value;
			if (lambda != null)
			{
				return lambda(value, index);
			}
			return handler(value, index);
		}

		public IEnumerable<object> GetCollectionMembers(object value, Func<object, IEnumerable<object>> handler)
		{
			var lambda = _getMembers.Value;
			if (lambda != null)
			{
				// The sequence is returned as produced, so any deferred enumeration runs later at
				// the caller.
				return lambda(value);
			}
			return handler(value);
		}

		public void ClearCollectionMembers(object value, Action<object> handler)
		{
			var lambda = _clear.Value;
			if (lambda != null)
			{
				lambda(value);
				return;
			}
			handler(value);
		}

		public void ReorderCollectionMembers(object value, int[] newSortOrder, Action<object, int[]> handler)
		{
			var lambda = _reorder.Value;
			if (lambda != null)
			{
				// newSortOrder reaches the delegate or handler unchanged, with no length or
				// content check here.
				lambda(value, newSortOrder);
				return;
			}
			handler(value, newSortOrder);
		}
	}
}
