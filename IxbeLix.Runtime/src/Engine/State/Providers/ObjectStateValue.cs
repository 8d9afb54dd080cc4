/*
 * Wraps an arbitrary CLR object as a state value and compiles getter and setter delegates for
 * named members whenever the base class provides none. Binding tries a public property or field
 * first, then a dynamic object through the C# runtime binder, then a string-keyed indexer method
 * pair, and compiles the first that succeeds. Default values for fields and members come from the
 * base class first, then from authored container defaults, then from reflection over the wrapped
 * object's runtime type. Every collection operation hands `_dataTypeSettings` a callback that
 * requires the wrapped value to implement `IList`. A nested meta-object extends dynamic invocation
 * to the public methods of the wrapped object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Repository.Infos;
using Microsoft.CSharp.RuntimeBinder;

namespace IxbeLix.Runtime.Engine.State.Providers
{
	/// <summary>
	/// Value is the wrapped object; nearly every member below resolves names against
	/// `Value.GetType()`, so bindings follow the runtime type rather than a declared one.
	/// </summary>
	internal sealed class ObjectStateValue : DelegateStateValue
	{
		private static bool IsDynamicType(Type type)
		{
			// Matches by interface name with case-sensitive lookup, so types implementing
			// `IDynamicMetaObjectProvider`, such as `ExpandoObject`, count as dynamic.
			return type.GetInterface("IDynamicMetaObjectProvider", false) != null;
		}

		private static bool IsIndexerType(Type type)
		{
			// A type counts as indexer-backed only when both the getter and the setter methods
			// resolve; one of the two alone is not enough.
			return GetGetIndexer(type) != null && GetSetIndexer(type) != null;
		}

		private static MethodInfo GetGetIndexer(Type type)
		{
			// Looks up a public method with this name that takes exactly one string; `GetMethod`
			// yields null when there is none.
			return type.GetMethod(ReflectedNames.GetIndexer, new[] {typeof(string)});
		}

		private static MethodInfo GetSetIndexer(Type type)
		{
			// `SingleOrDefault` yields null when no overload fits and throws
			// `InvalidOperationException` when more than one public two-parameter overload has a
			// string first parameter.
			return type.GetMethods().SingleOrDefault(m =>
				m.Name.Equals(ReflectedNames.SetIndexer, StringComparison.Ordinal) &&
				m.IsPublic &&
				m.GetParameters().Length == 2 &&
				m.GetParameters()[0].ParameterType == typeof(string)
			);
		}

		private bool TryBindGetterToIndexer(ParameterExpression boundValueExpr, Type boundValueType, string boundMemberName, out Expression resultExpr)
		{
			resultExpr = null;
			var getIndexer = GetGetIndexer(boundValueType);
			if (getIndexer != null)
			{
				// Produces `((T)boundValue).getIndexer("memberName")`, with the member name baked
				// in as a constant.
				resultExpr = boundValueExpr
					.Convert(boundValueType)
					.Call(getIndexer, Expression.Constant(boundMemberName));
				// Handlers are tried in order, so `RuntimeException` must come before `Exception`
				// to propagate; any other failure, such as a missing key, reads as the default of
				// the indexer's return type.
				var catches = new List<CatchBlock>
				{
					Expression.Catch(typeof(RuntimeException),
						Expression.Rethrow(getIndexer.ReturnType)),
					Expression.Catch(typeof(Exception),
						new DefaultValueExpression(getIndexer.ReturnType)),
				};
				resultExpr = Expression.TryCatch(
					Expression.Block(resultExpr),
					catches.ToArray()
				);
			}
			return resultExpr != null;
		}

		private bool TryBindGetterToDynamicObject(ParameterExpression boundValueExpr, Type boundValueType, string boundMemberName, out Expression resultExpr)
		{
			resultExpr = null;
			if (IsDynamicType(boundValueType))
			{
				// The single argument info describes the receiver; the binder resolves the member
				// at call time against whatever object is passed.
				var getMember = Microsoft.CSharp.RuntimeBinder.Binder.GetMember(CSharpBinderFlags.None, boundMemberName, null,
					new[] {CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)});
				resultExpr = BindingUtils.MakeDynamicExpression(null, getMember, typeof (object), boundValueExpr);
				// Same catch policy as the indexer getter: a missing dynamic member yields null
				// (the default of object), while `RuntimeException` still propagates.
				var catches = new List<CatchBlock>
				{
					Expression.Catch(typeof(RuntimeException),
						Expression.Rethrow(typeof(object))),
					Expression.Catch(typeof(Exception),
						new DefaultValueExpression(typeof(object))),
				};
				resultExpr = Expression.TryCatch(
					Expression.Block(resultExpr),
					catches.ToArray()
				);
			}
			return resultExpr != null;
		}

		/// <summary>
		/// A property wins over a field with the same name; `memberInfo` is reported so the caller
		/// can record the member's declared type.
		/// </summary>
		private bool TryBindGetterToProperty(Expression boundValueExpr, Type boundValueType, string boundMemberName, out Expression resultExpr, out MemberInfo memberInfo)
		{
			var propertyInfo = boundValueType.GetProperty(boundMemberName);
			if (propertyInfo != null)
			{
				resultExpr = boundValueExpr
					.Convert(boundValueType)
					.Property(propertyInfo);
				memberInfo = propertyInfo;
				return true;
			}
			var fieldInfo = boundValueType.GetField(boundMemberName);
			if (fieldInfo != null)
			{
				resultExpr = Expression.Field(boundValueExpr.Convert(boundValueType), fieldInfo);
				memberInfo = fieldInfo;
				return true;
			}
			resultExpr = null;
			memberInfo = null;
			return false;
		}

		/// <summary>
		/// Unlike the getter, this call is not wrapped in try/catch, so indexer failures reach the
		/// caller; the value is cast to the type of the setter's last parameter.
		/// </summary>
		private bool TryBindSetterToIndexer(Expression boundValueExpr, Type boundValueType, string boundMemberName, Expression valueExpr, out Expression setterExpr)
		{
			setterExpr = null;
			var setIndexer = GetSetIndexer(boundValueType);
			if (setIndexer != null)
			{
				setterExpr = boundValueExpr
					.Convert(boundValueType)
					.Call(setIndexer, Expression.Constant(boundMemberName), valueExpr.EnsureCastTo(setIndexer.GetParameters().Last().ParameterType));
			}
			return setterExpr != null;
		}

		private bool TryBindSetterToDynamicObject(Expression boundValueExpr, Type boundValueType, string boundMemberName, Expression valueExpr, out Expression setterExpr)
		{
			setterExpr = null;
			if (IsDynamicType(boundValueType))
			{
				// Two argument infos are required, one for the receiver and one for the assigned
				// value; no catch wrapping is added.
				var setIndexer = Microsoft.CSharp.RuntimeBinder.Binder.SetMember(CSharpBinderFlags.None, boundMemberName, null,
					new[]
					{
						CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
						CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
					});
				setterExpr = BindingUtils.MakeDynamicExpression(null, setIndexer, typeof (object), boundValueExpr, valueExpr);
			}
			return setterExpr != null;
		}

		/// <summary>
		/// Same precedence as the getter: property first, then field, with the value cast to the
		/// member's declared type.
		/// </summary>
		private bool TryBindSetterToProperty(Expression boundValueExpr, Type boundValueType, string boundMemberName, Expression valueExpr, out Expression setterExpr)
		{
			setterExpr = null;
			var propertyInfo = boundValueType.GetProperty(boundMemberName);
			if (propertyInfo != null)
			{
				var propertyExpr = boundValueExpr.Convert(boundValueType).Property(propertyInfo);
				var propertyValueExpr = valueExpr.EnsureCastTo(propertyInfo.PropertyType);
				setterExpr = Expression.Assign(propertyExpr, propertyValueExpr);
			}
			else
			{
				var fieldInfo = boundValueType.GetField(boundMemberName);
				if (fieldInfo != null)
				{
					var fieldExpr = Expression.Field(boundValueExpr.Convert(boundValueType), fieldInfo);
					var fieldValueExpr = valueExpr.EnsureCastTo(fieldInfo.FieldType);
					setterExpr = Expression.Assign(fieldExpr, fieldValueExpr);
				}
			}
			return setterExpr != null;
		}

		/// <summary>
		/// Tries the base binding first; only when it returns null does this method try, in order,
		/// property or field, dynamic object, and indexer.
		/// </summary>
		protected override BoundGetterInfo _MakeGetter(IValueInfo info, BoundStateSettings settings)
		{
			var boundGetterInfo = base._MakeGetter(info, settings);
			if (boundGetterInfo == null)
			{
				var boundValueExpr = Expression.Parameter(typeof(object), "boundValue");
				var boundValueType = Value.GetType();
				var boundMemberName = settings.GetBoundMemberNameForValueInfo(info);
				Expression getterExpr;
				MemberInfo memberInfo;
				// The nested ifs form a fallback chain; each attempt runs only when the previous
				// one failed, and null is returned when all three fail. For a type with both a
				// public property X and the indexer pair, member X binds to the property.
				if (!TryBindGetterToProperty(boundValueExpr, boundValueType, boundMemberName, out getterExpr, out memberInfo))
				if (!TryBindGetterToDynamicObject(boundValueExpr, boundValueType, boundMemberName, out getterExpr))
				if (!TryBindGetterToIndexer(boundValueExpr, boundValueType, boundMemberName, out getterExpr))
					return null;
				// Primitive data types are cast to their CLR type so the stored result matches the
				// declared state type rather than the member's own type.
				if (info.DataType.IsPrimitive)
					getterExpr = getterExpr.EnsureCastTo(info.DataType.ToCLRType(true));
				// Boxes the result so the body fits `Func<object, object>`.
				getterExpr = BindingUtils.EnsureObjectResult(getterExpr);
				// The compiled delegate converts its argument to the runtime type seen now, so it
				// is tied to that type.
				var getter = Expression.Lambda<Func<object, object>>(getterExpr, boundValueExpr).Compile();
				// Stays null for dynamic and indexer bindings, because `memberInfo` is set only by
				// the property/field path.
				Type propertyOrFieldType = null;
				if (memberInfo != null)
				{
					switch (memberInfo.MemberType)
					{
						case MemberTypes.Field:
							propertyOrFieldType = ((System.Reflection.FieldInfo)memberInfo).FieldType;
							break;
						case MemberTypes.Property:
							propertyOrFieldType = ((System.Reflection.PropertyInfo)memberInfo).PropertyType;
							break;
						default:
							// `TryBindGetterToProperty` only yields fields or properties, so this
							// branch is reached only if that changes.
							throw new ArgumentOutOfRangeException();
					}
				}
				boundGetterInfo = new BoundGetterInfo(getter, propertyOrFieldType);
			}

			return boundGetterInfo;
		}

		protected override Action<object, object> _MakeSetter(IValueInfo info, BoundStateSettings settings)
		{
			// Mirrors `_MakeGetter`: the base binding wins, and otherwise the chain below runs in
			// the same order.
			var boundSetter = base._MakeSetter(info, settings);
			if (boundSetter == null)
			{
				var boundValueExpr = Expression.Parameter(typeof(object), "boundValue");
				var valueExpr = Expression.Parameter(typeof(object), "value");
				var boundValueType = Value.GetType();
				var boundMemberName = settings.GetBoundMemberNameForValueInfo(info);
				Expression setterExpr;
				if (!TryBindSetterToProperty(boundValueExpr, boundValueType, boundMemberName, valueExpr, out setterExpr))
				if (!TryBindSetterToDynamicObject(boundValueExpr, boundValueType, boundMemberName, valueExpr, out setterExpr))
				if (!TryBindSetterToIndexer(boundValueExpr, boundValueType, boundMemberName, valueExpr, out setterExpr))
					return null;
				// Compiled against the current runtime type of Value, like the getter.
				boundSetter = Expression.Lambda<Action<object, object>>(setterExpr, boundValueExpr, valueExpr).Compile();
			}
			return boundSetter;
		}

		public ObjectStateValue(object value, BoundStateDataTypeSettings dataTypeSettings)
			: base(value, dataTypeSettings)
		{
		}

		public override Boolean UsesAuthoredBoundType
		{
			get 
			{
				// True only for an object-bound container whose bound type name resolves to
				// exactly the wrapped object's runtime type; a subclass instance gives false
				// because `==` compares exact types.
				if (!(_dataTypeSettings.DataTypeInfo is IContainerInfo))
					return false;
				var containerInfo = (IContainerInfo)_dataTypeSettings.DataTypeInfo;
				if (!containerInfo.IsObjectBound)
					return false;
				var authoredBoundType = TypeUtils.GetType(containerInfo.BoundTypeName);
				return Value.GetType() == authoredBoundType;
			}
		}

		public override bool IsBackedByNullArray(IFieldInfo fieldInfo)
		{
			// Example: a collection bound to an `int[]` property that currently holds null gives
			// true, while a null `List<int>` property gives false. Dynamic and indexer types
			// always give false, and an unresolvable member throws instead of returning false.
			if (!fieldInfo.IsCollection)
				return false;
			if (base.GetDefaultValueForField(fieldInfo) != null) // via explicit scope initializer
				return false;
			if (IsDynamicType(Value.GetType()))
				return false;
			if (IsIndexerType(Value.GetType()))
				return false;

			var boundMemberName = _dataTypeSettings.StateSettings.GetBoundMemberNameForValueInfo(fieldInfo);
			var propertyInfo = Value.GetType().GetProperty(boundMemberName);
			Type type;
			object value;
			if (propertyInfo != null)
			{
				type = propertyInfo.PropertyType;
				value = propertyInfo.GetValue(Value, null);
			}
			else
			{
				var fieldInfoProp = Value.GetType().GetField(boundMemberName);
				if (fieldInfoProp == null)
					throw EngineExceptionFactory.UnableToResolveFieldOnBoundType(boundMemberName, Value.GetType().FullName);
				type = fieldInfoProp.FieldType;
				value = fieldInfoProp.GetValue(Value);
			}
			// we will only support null bindings for .NET arrays
			return type.IsArray && value == null;
		}

		public override object GetDefaultValueForField(IFieldInfo fieldInfo, int? length = null)
		{
			Exception ex;
			object defaultValue;
			Type boundType;
			// Delegates to the Try form and throws the exception it produced.
			if (!TryGetDefaultValueForField(fieldInfo, out defaultValue, out boundType, out ex, length))
				throw ex;
			return defaultValue;
		}

		public override bool TryGetDefaultValueForField(IFieldInfo fieldInfo, out object defaultValue, out Type boundType, out Exception ex, int? initialCollectionCapacity = null)
		{
			// Resolution order: base initializer, then authored container default, then a type
			// chosen from the wrapped object, then creation with or without a capacity.
			if (Value == null)
			{
				ex = EngineExceptionFactory.BoundValueCannotBeNull();
				defaultValue = null;
				boundType = null;
				return false;
			}

			//explicit initializer on coll property
			var defaultValueBase = base.GetDefaultValueForField(fieldInfo); // this method does not take initial collection size into account
			// An explicit initializer wins even when a capacity was requested, because the base
			// call ignores it.
			if (defaultValueBase != null)
			{
				ex = null;
				defaultValue = defaultValueBase;
				boundType = defaultValueBase.GetType();
				return true;
			}

			if (fieldInfo.DataType.IsContainer && UsesAuthoredBoundType)
			{
				var defaultAuthoredValueForContainer = StateContainer.GetDefaultAuthoredValueForContainer((IContainerInfo)fieldInfo.DataType);
				if (defaultAuthoredValueForContainer != null)
				{
					ex = null;
					defaultValue = defaultAuthoredValueForContainer;
					boundType = defaultAuthoredValueForContainer.GetType();
					return true;
				}
			}

			if (IsDynamicType(Value.GetType()))
			{
				// Dynamic and indexer types have no declared member type, so collections get
				// `List<>` of the wrapped object's own type and other members get that type
				// itself.
				boundType = fieldInfo.DataType is ICollectionInfo
					? typeof (List<>).MakeGenericType(Value.GetType())
					: Value.GetType();
			}
			else if (IsIndexerType(Value.GetType()))
			{
				boundType = fieldInfo.DataType is ICollectionInfo
					? typeof (List<>).MakeGenericType(Value.GetType())
					: Value.GetType();
			}
			else
			{
				var boundMemberName = _dataTypeSettings.StateSettings.GetBoundMemberNameForValueInfo(fieldInfo);
				var propertyInfo = Value.GetType().GetProperty(boundMemberName);
				if (propertyInfo != null)
				{
					boundType = propertyInfo.PropertyType;
				}
				else
				{
					var fieldInfoProp = Value.GetType().GetField(boundMemberName);
					if (fieldInfoProp == null)
					{
						ex = EngineExceptionFactory.UnableToResolveFieldOnBoundType(boundMemberName, Value.GetType().FullName);
						defaultValue = null;
						boundType = null;
						return false;
					}
					boundType = fieldInfoProp.FieldType;
				}
				// An array needs a length; without a capacity this fails. `boundType` stays set
				// here, unlike on the other failure paths.
				if (boundType.IsArray && !initialCollectionCapacity.HasValue)
				{
					ex = EngineExceptionFactory.BoundArrayCreatedWithZeroLengthNotSupported(boundType.FullName, fieldInfo.Name);
					defaultValue = null;
					return false;
				}
			}
			// Any capacity sends every bound type to `CreateArray`, not only arrays. Example: a
			// `string[]` member with capacity 3 calls `CreateArray(typeof(string[]), 3)`.
			if (initialCollectionCapacity.HasValue)
			{
				defaultValue = TypeUtils.CreateArray(boundType, initialCollectionCapacity);
				ex = null;
				return true;
			}
			// `TryCreateInstance` reports construction failure through `ex` instead of throwing.
			return TypeUtils.TryCreateInstance(boundType, out defaultValue, out ex);
		}

		public override object GetDefaultValueForMember(IDataTypeInfo memberDataTypeInfo)
		{
			// Follows the same precedence as the field version, but throws on failure and ends by
			// creating the type `TypeUtils.GetMemberType` derives from the wrapped object's
			// runtime type.
			if (Value == null)
				throw EngineExceptionFactory.BoundValueCannotBeNull();

			var defaultValue = base.GetDefaultValueForMember(memberDataTypeInfo);
			if (defaultValue != null)
				return defaultValue;

			if (memberDataTypeInfo.IsContainer && UsesAuthoredBoundType)
			{
				var defaultAuthoredValueForContainer = StateContainer.GetDefaultAuthoredValueForContainer((IContainerInfo)memberDataTypeInfo);
				if (defaultAuthoredValueForContainer != null)
					return defaultAuthoredValueForContainer;
			}

			return TypeUtils.CreateInstance(TypeUtils.GetMemberType(Value.GetType()));
		}

		public override int GetCollectionCount()
		{
			// Each collection operation passes a callback to `_dataTypeSettings` together with
			// Value. Arrays implement `IList`, so count, get and set work on them as well as on
			// lists.
			return _dataTypeSettings.GetCollectionCount(Value, new Func<object, int>(value =>
			{
				var valueList = value as IList;
				if (!(value is IList)) throw IntegrationExceptionFactory.ObjectCollectionMustImplementIList();
				return valueList.Count;
			}));
		}

		public override void AddCollectionMember(object newMember)
		{
			_dataTypeSettings.AddCollectionMember(Value, newMember, new Action<object, object>((value, member) =>
			{
				if (!(value is IList)) throw IntegrationExceptionFactory.ObjectCollectionMustImplementIList();
				((IList)value).Add(member);
			}));
		}

		public override void RemoveCollectionMember(int index)
		{
			// Arrays are rejected by an explicit check before the `IList` test, because arrays
			// pass that test.
			_dataTypeSettings.RemoveCollectionMember(Value, index, new Action<object, int>((value, idx) =>
			{
				if (value is Array)
					throw new InvalidOperationException("Bound fixed-length arrays do not support collection write operations.");
				if (!(value is IList)) throw IntegrationExceptionFactory.ObjectCollectionMustImplementIList();
				((IList)value).RemoveAt(idx);
			}));
		}

		public override void SetCollectionMember(int index, object member)
		{
			_dataTypeSettings.SetCollectionMember(Value, index, member, new Action<object, int, object>((value, idx, mem) =>
			{
				if (!(value is IList)) throw IntegrationExceptionFactory.ObjectCollectionMustImplementIList();
				((IList)value)[idx] = mem;
			}));
		}

		public override void LogicalAddCollectionMember(int index, object member)
		{
			// Fixed-length arrays get slot `index` overwritten; lists append at the end and ignore
			// `index`. Example: with index 1, an `int[3]` has element 1 replaced, while a `List`
			// grows by one.
			_dataTypeSettings.AddCollectionMember(Value, member, new Action<object, object>((value, mem) =>
			{
				if (!(value is IList)) throw IntegrationExceptionFactory.ObjectCollectionMustImplementIList();
				var valueList = (IList)value;
				if (valueList is Array) // list with fixed length
					valueList[index] = mem;
				else
					valueList.Add(mem);
			}));
		}

		public override object GetCollectionMember(int index)
		{
			return _dataTypeSettings.GetCollectionMember(Value, index, new Func<object, int, object>((value, idx) =>
			{
				if (!(value is IList)) throw IntegrationExceptionFactory.ObjectCollectionMustImplementIList();
				return ((IList)value)[idx];
			}));
		}

		public override IEnumerable<object> GetCollectionMembers()
		{
			return _dataTypeSettings.GetCollectionMembers(Value, new Func<object, IEnumerable<object>>(value =>
			{
				if (!(value is IList)) throw IntegrationExceptionFactory.ObjectCollectionMustImplementIList();
				return ((IList)value).Cast<object>();
			}));
		}

		public override void ClearCollectionMembers()
		{
			_dataTypeSettings.ClearCollectionMembers(Value, new Action<object>(value =>
			{
				// A null collection is treated as already empty.
				if (value == null)
					return;
				if (value is Array)
					throw new InvalidOperationException("Bound fixed-length arrays do not support collection write operations.");
				if (!(value is IList)) throw IntegrationExceptionFactory.ObjectCollectionMustImplementIList();
				((IList)value).Clear();
			}));
		}

		public override Boolean LogicalClearCollectionMembers()
		{
			var wasCleared = true;
			// `wasCleared` is captured by the closure and stays true if the callback never runs.
			// For an array the flag goes false, but `IList.Clear` still resets every element to
			// its default and keeps the length.
			_dataTypeSettings.ClearCollectionMembers(Value, new Action<object>(value =>
			{
				if (value is Array) // list with fixed length, cannot be cleared
					wasCleared = false;
				if (!(value is IList)) throw IntegrationExceptionFactory.ObjectCollectionMustImplementIList();
				((IList)value).Clear();
			}));
			return wasCleared;
		}

		public override void ReorderCollectionMembers(int[] newSortOrder)
		{
			// An empty order is a no-op and never reaches the settings.
			if (newSortOrder.Length == 0) return;
			_dataTypeSettings.ReorderCollectionMembers(Value, newSortOrder, new Action<object, int[]>((value, sortOrder) =>
			{
				if (!(value is IList)) throw IntegrationExceptionFactory.ObjectCollectionMustImplementIList();
				var valueList = (IList)value;
				// Snapshots the members first so that overwriting positions cannot corrupt later
				// reads. Example: [a,b,c] with order [2,0,1] becomes [c,a,b]; only the first
				// `sortOrder.Length` slots are written.
				var originalMembers = valueList.Cast<object>().ToArray();
				var position = 0;
				foreach (var sortIndex in sortOrder)
					valueList[position++] = originalMembers[sortIndex];
			}));
		}

		public override DynamicMetaObject GetMetaObject(Expression parameter)
		{
			// Routes dynamic operations on this state value through the nested meta-object below.
			return new ObjectStateMetaObject(this, parameter);
		}

		private class ObjectStateMetaObject : DelegateStateMetaObject
		{
			public ObjectStateMetaObject(ObjectStateValue obj, Expression expr)
				: base(obj, expr)
			{
			}

			/// <summary>
			/// Base bindings take priority; only otherwise is a public method of the wrapped
			/// object's runtime type sought, and null is returned when no method has that name.
			/// </summary>
			protected override DynamicMetaObject Invoke(InvokeMemberBinder binder, DynamicMetaObject[] args)
			{
				var result = base.Invoke(binder, args);
				if (result != null) return result;
				var methodName = binder.Name;
				var boundValueType = ((ObjectStateValue)Value).Value.GetType();
				if (!TryBindInvokeToMethod(methodName, boundValueType, args, out result))
					return null;
				return result;
			}

			private bool TryBindInvokeToMethod(string methodName, Type boundValueType, DynamicMetaObject[] args, out DynamicMetaObject resultMO)
			{
				resultMO = null;
				// Collects every public method with this exact name, across all overloads.
				var methods = boundValueType.GetMethods().Where(m => m.Name == methodName).ToArray();
				if (!methods.Any())
					return false;
				// Chooses among the overloads by the arguments' runtime types; a name that exists
				// with no fitting overload throws rather than falling back.
				var method = TypeUtils.SelectBestMethodMatch(args.Select(arg => arg.LimitType).ToArray(), methods);
				if (method == null)
					throw EngineExceptionFactory.NoInstanceMethodMatchForConfiguredArgumentTypes(methodName);

				// Calls the method on Value, cast to its current runtime type, and boxes the
				// result to object.
				var resultExpr = TypeUtils.CallMethod(method, ExpressionFactory.Property<ObjectStateValue>(BindingUtils.GetLimitExpression(this), val => val.Value).EnsureCastTo(boundValueType), args.Select(arg => arg.Expression).ToArray()).EnsureObjectResult();
				// The restrictions tie the cached rule to this meta-object's type, the wrapped
				// object's runtime type and each argument's type, plus the arguments' own
				// restrictions, so the compiled call is reused only while all those types match.
				var restr = BindingUtils.GetTypeRestriction(this);
				restr = restr.Merge(BindingRestrictions.GetTypeRestriction(ExpressionFactory.Property<ObjectStateValue>(BindingUtils.GetLimitExpression(this), val => val.Value), boundValueType));
				restr = args.Aggregate(restr, (current, arg) => current.Merge(BindingUtils.GetTypeRestriction(arg)));
				restr = restr.Merge(BindingRestrictions.Combine(args));


				resultMO = new DynamicMetaObject(resultExpr, restr);
				return true;
			}
		}
	}
}
