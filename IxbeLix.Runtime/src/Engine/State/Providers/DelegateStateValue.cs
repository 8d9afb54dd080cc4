/*
 * Wraps a bound object and routes equality, default values, named get and set, and collection
 * operations through a BoundStateDataTypeSettings instance instead of working on the object
 * itself. Getter and setter delegates come from BoundStateSettings. The Make methods throw a
 * binding error when none is registered, while TryMakeGetter returns false. Each collection call
 * hands the settings the wrapped Value and a fallback that throws StateNoDelegateMapping naming
 * the operation. The nested meta object supports dynamic member calls, and Expressions builds
 * expression trees that read IBoundValue.Value.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.State.Providers
{
	internal class DelegateStateValue : IBoundValue, IDynamicMetaObjectProvider
	{
		/// <summary>
		/// Supplies every value, default and collection behaviour for this wrapper.
		/// </summary>
		protected readonly BoundStateDataTypeSettings _dataTypeSettings;

		public DelegateStateValue(object value, BoundStateDataTypeSettings dataTypeSettings)
		{
			_dataTypeSettings = dataTypeSettings;
			Value = value;
		}

		public object Value { get; private set; }

		/// <summary>
		/// Value becomes the tuple itself, not its first item, so afterwards Value holds the pair
		/// of value and setter action.
		/// </summary>
		public void UpdatePrimitiveValue(Tuple<object, Action<StateContainer, object>> value)
		{
			Value = value;
		}

		public virtual bool UsesAuthoredBoundType => false;

		public virtual bool IsBackedByNullArray(IFieldInfo info)
		{
			return false;
		}

		public virtual bool IsSameValue(object candidate)
		{
			return _dataTypeSettings.IsSameValue(Value, candidate);
		}

		/// <summary>
		/// The length argument is ignored; the default comes from the settings alone.
		/// </summary>
		public virtual object GetDefaultValueForField(IFieldInfo fieldInfo, int? length = null)
		{
			return _dataTypeSettings.GetDefaultValueForField(fieldInfo);
		}

		/// <summary>
		/// Reports success unconditionally with ex set to null and boundType taken from the
		/// default's runtime type; initialCollectionCapacity is not used.
		/// </summary>
		public virtual bool TryGetDefaultValueForField(IFieldInfo fieldInfo, out object defaultValue, out Type boundType, out Exception ex, int? initialCollectionCapacity = null)
		{
			defaultValue = _dataTypeSettings.GetDefaultValueForField(fieldInfo);
			boundType = defaultValue.GetType();
			ex = null;
			return true;
		}

		public virtual object GetDefaultValueForMember(IDataTypeInfo memberDataTypeInfo)
		{
			return _dataTypeSettings.GetDefaultValueForMember(memberDataTypeInfo);
		}

		/// <summary>
		/// Passes this wrapper to the settings so the named lookup can work against the wrapped
		/// value.
		/// </summary>
		public object GetValue(string name, RuleEngine engine)
		{
			return _dataTypeSettings.GetValue(name, this, engine);
		}

		public void SetValue(string name, object value, RuleEngine engine)
		{
			_dataTypeSettings.SetValue(name, value, this, engine);
		}

		/// <summary>
		/// Succeeds only when _MakeGetter returns non-null; unlike MakeGetter it never throws for a
		/// missing getter.
		/// </summary>
		public bool TryMakeGetter(IValueInfo info, BoundStateSettings settings, out BoundGetterInfo getter)
		{
			getter = _MakeGetter(info, settings);
			return getter != null;
		}

		public BoundGetterInfo MakeGetter(IValueInfo info, BoundStateSettings settings)
		{
			BoundGetterInfo boundGetterInfo = _MakeGetter(info, settings);

			if (boundGetterInfo != null)
			{
				return boundGetterInfo;
			}

			// The error names the member that the settings' StateSettings resolves for this info.
			throw IntegrationExceptionFactory.StateUnableToBindToMember(_dataTypeSettings.StateSettings.GetBoundMemberNameForValueInfo(info));
		}

		/// <summary>
		/// Default lookup returns the getter registered in BoundStateSettings for the info, or null
		/// when none is registered; subclasses may build getters differently.
		/// </summary>
		protected virtual BoundGetterInfo _MakeGetter(IValueInfo info, BoundStateSettings settings)
		{
			settings.TryGetGetterForValueInfo(info, out BoundGetterInfo getter);
			return getter;
		}

		public Action<object, object> MakeSetter(IValueInfo info, BoundStateSettings settings)
		{
			Action<object, object> setter = _MakeSetter(info, settings);
			if (setter != null)
			{
				return setter;
			}

			throw IntegrationExceptionFactory.StateUnableToBindToMember(_dataTypeSettings.StateSettings.GetBoundMemberNameForValueInfo(info));
		}

		protected virtual Action<object, object> _MakeSetter(IValueInfo info, BoundStateSettings settings)
		{
			settings.TryGetSetterForValueInfo(info, out Action<object, object> setter);
			return setter;
		}

		public virtual int GetCollectionCount()
		{
			// The lambda is a fallback handed to the settings that throws StateNoDelegateMapping
			// naming this operation; the same pattern repeats for each collection method below.
			return _dataTypeSettings.GetCollectionCount(Value, _ => { throw IntegrationExceptionFactory.StateNoDelegateMapping("GetCollectionCount"); });
		}

		public virtual void AddCollectionMember(object newMember)
		{
			_dataTypeSettings.AddCollectionMember(Value, newMember, (ignore1, ignore2) => { throw IntegrationExceptionFactory.StateNoDelegateMapping("AddCollectionMember"); });
		}

		public virtual void RemoveCollectionMember(int index)
		{
			_dataTypeSettings.RemoveCollectionMember(Value, index, (ignore1, ignore2) => { throw IntegrationExceptionFactory.StateNoDelegateMapping("RemoveCollectionMember"); });
		}

		public virtual void SetCollectionMember(int index, object member)
		{
			_dataTypeSettings.SetCollectionMember(Value, index, member, (ignore1, ignore2, ignore3) => { throw IntegrationExceptionFactory.StateNoDelegateMapping("SetCollectionMember"); });
		}

		/// <summary>
		/// There is no delegate path for logical add in this class, so it throws unconditionally
		/// unless a subclass overrides it; LogicalClearCollectionMembers behaves the same way.
		/// </summary>
		public virtual void LogicalAddCollectionMember(int index, object member)
		{
			throw IntegrationExceptionFactory.StateNoDelegateMapping("LogicalAddCollectionMember");
		}

		public virtual object GetCollectionMember(int index)
		{
			return _dataTypeSettings.GetCollectionMember(Value, index, (ignore1, ignore2) => { throw IntegrationExceptionFactory.StateNoDelegateMapping("GetCollectionMember"); });
		}

		public virtual IEnumerable<object> GetCollectionMembers()
		{
			return _dataTypeSettings.GetCollectionMembers(Value, _ => { throw IntegrationExceptionFactory.StateNoDelegateMapping("GetCollectionMembers"); });
		}

		public virtual void ClearCollectionMembers()
		{
			_dataTypeSettings.ClearCollectionMembers(Value, _ => { throw IntegrationExceptionFactory.StateNoDelegateMapping("ClearCollectionMembers"); });
		}

		public virtual bool LogicalClearCollectionMembers()
		{
			throw IntegrationExceptionFactory.StateNoDelegateMapping("LogicalClearCollectionMembers");
		}

		public virtual void ReorderCollectionMembers(int[] newSortOrder)
		{
			_dataTypeSettings.ReorderCollectionMembers(Value, newSortOrder, (ignore1, ignore2) => { throw IntegrationExceptionFactory.StateNoDelegateMapping("ReorderCollectionMembers"); });
		}

		/// <summary>
		/// Each request creates a new meta object that wraps this instance with empty binding
		/// restrictions.
		/// </summary>
		public virtual DynamicMetaObject GetMetaObject(Expression parameter)
		{
			return new DelegateStateMetaObject(this, parameter);
		}

		protected class DelegateStateMetaObject : DynamicMetaObject
		{
			public DelegateStateMetaObject(DelegateStateValue obj, Expression expr)
				: base(expr, BindingRestrictions.Empty, obj)
			{
			}

			/// <summary>
			/// Invoke returns null in this class, so every dynamic member call throws unless a
			/// subclass overrides Invoke. The message casts args[0].Value to string, so the first
			/// argument must be the member name.
			/// </summary>
			public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
			{
				DynamicMetaObject result = Invoke(binder, args);

				if (result == null)
				{
					throw IntegrationExceptionFactory.StateUnableToBindToMember((string)args[0].Value);
				}

				return result;
			}

			protected virtual DynamicMetaObject Invoke(InvokeMemberBinder binder, DynamicMetaObject[] args)
			{
				return null;
			}
		}

		public static class Expressions
		{
			private static readonly PropertyInfo _iBoundValueValuePropertyInfo;

			static Expressions()
			{
				// Takes the PropertyInfo of IBoundValue.Value from a lambda once per type load,
				// unwrapping any conversion node around the member access before the cast to
				// MemberExpression.
				_iBoundValueValuePropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(((System.Linq.Expressions.Expression<Func<IBoundValue, object>>)(value => value.Value)).Body)).Member;
			}

			/// <summary>
			/// Builds an expression that reads Value from the given bound-value expression, for use
			/// in compiled code.
			/// </summary>
			public static System.Linq.Expressions.Expression Value(System.Linq.Expressions.Expression boundValue)
			{
				return Compiler.ExpressionFactory.Property(boundValue, _iBoundValueValuePropertyInfo);
			}
		}
	}
}
