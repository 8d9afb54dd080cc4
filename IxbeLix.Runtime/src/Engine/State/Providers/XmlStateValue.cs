/*
 * Binds engine state to LINQ to XML. The bound Value is either an XElement for an entity or a
 * Tuple of parent XElement and member name for a collection. A collection's members are the
 * parent's children with that name, in document order. Getters, setters and defaults try the
 * DelegateStateValue base first and fall back to XML handling only when it returns null. The
 * fallback getters and setters are compiled expression trees that call the static helpers below
 * through handles held in the nested Expressions class.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Providers
{
	internal class XmlStateValue : DelegateStateValue
	{
		public XmlStateValue(object value, BoundStateDataTypeSettings dataTypeSettings) : base(value, dataTypeSettings)
		{
			// Any other value is refused here, so the later casts need only the right one of these
			// two forms.
			if (!(value is XElement) && !(value is Tuple<XElement, string>))
				throw EngineExceptionFactory.XmlBindingToXElementOnly();
		}

		public override object GetDefaultValueForField(IFieldInfo fieldInfo, int? length = default)
		{
			object baseValue = base.GetDefaultValueForField(fieldInfo);
			if (baseValue != null)
				return baseValue;

			string memberName = _dataTypeSettings.StateSettings.GetBoundMemberNameForValueInfo(fieldInfo);
			// A collection field defaults to a tuple of this element and the member name, so its
			// members sit directly under this element. Any other field gets a new XElement with
			// the member name, which is not attached here.
			return fieldInfo.IsCollection ? new Tuple<XElement, string>((XElement)Value, memberName) : new XElement(memberName);
		}

		public override bool TryGetDefaultValueForField(IFieldInfo fieldInfo, out object defaultValue, out Type boundType,
			out Exception ex, int? initialCollectionCapacity = default)
		{
			// Builds the same default as the method above. It always returns true with ex null,
			// and boundType is the runtime type of the default.
			var baseDefault = base.GetDefaultValueForField(fieldInfo);
			if (baseDefault != null)
			{
				defaultValue = baseDefault;
				boundType = baseDefault.GetType();
				ex = default;
				return true;
			}

			string memberName = _dataTypeSettings.StateSettings.GetBoundMemberNameForValueInfo(fieldInfo);
			var value = fieldInfo.IsCollection ? new Tuple<XElement, string>((XElement)Value, memberName) : (object)new XElement(memberName);
			defaultValue = value;
			boundType = defaultValue.GetType();
			ex = default;
			return true;
		}

		public override object GetDefaultValueForMember(IDataTypeInfo memberDataTypeInfo)
		{
			var baseValue = base.GetDefaultValueForMember(memberDataTypeInfo);
			if (baseValue != null)
				return baseValue;

			// Needs a tuple Value: member name Item gives a new <Item />, not yet added to the
			// parent.
			string dataTypeName = ((Tuple<XElement, string>)Value).Item2;
			return new XElement(dataTypeName);
		}
	  

		/// <summary>
		/// Returns the raw text of the attribute, or of the first child element with that name.
		/// Only a missing node uses getDefault; an empty element yields an empty string.
		/// </summary>
		public static object GetPrimitiveValue(XElement root, string member, bool isAttribute, Func<object> getDefault)
		{
			if (isAttribute)
			{
				var att = root.Attribute(member);
				if (att != null)
					return att.Value;

				return getDefault();
			}

			var elem = root.Element(member);
			return elem != null ? elem.Value : getDefault();
		}

		protected override BoundGetterInfo _MakeGetter(IValueInfo info, BoundStateSettings settings)
		{
			var getter = base._MakeGetter(info, settings);

			if (getter == null)
			{
				ParameterExpression valueExpression = Expression.Parameter(typeof(object), "boundValue");
				var boundValueExpression = Expression.Convert(valueExpression, typeof(XElement));
				string memberName = settings.GetBoundMemberNameForValueInfo(info);

				Expression memberExpression;
				if (info.DataType.IsPrimitive)
				{
					// A missing node reads as the boxed default of the field's CLR type, for
					// example 0 when that type is int.
					var getDefaultDelegate = Expression.Lambda(Expression.Default(info.DataType.ToCLRType(true)).EnsureObjectResult()).Compile();
					memberExpression = Expressions.GetPrimitiveValueFromXml(
						boundValueExpression, memberName, info is IFieldInfo { XmlIsAttribute: true },
						Expression.Constant(getDefaultDelegate))
						.EnsureCastTo(info.DataType.ToCLRType(true))
						.EnsureObjectResult();
				}
				else if (info.IsCollection)
				{
					// A collection getter doesn't touch the XML: each call returns a new tuple,
					// and members are found by name later.
					memberExpression = Expressions.CreateCollectionFromXml(boundValueExpression, memberName);
				}
				else
				{
					// For entity containers a missing child gives null; otherwise GetEntity
					// creates the child, so reading can change the document.
					memberExpression = Expressions.GetEntityFromXml(boundValueExpression, memberName, info.DataType.ValueClass == ValueClass.EntityContainer);
				}
				getter = new BoundGetterInfo(
					Expression.Lambda<Func<object, object>>(memberExpression, new[] { valueExpression }).Compile(), null);
			}

			return getter;
		}

		/// <summary>
		/// An attribute is added when missing, else its value is replaced; null becomes an empty
		/// string. A missing child element is created, and then ReplaceNodes replaces all its
		/// content with the value.
		/// </summary>
		private static void SetValueForNonCollection(XElement root, string member, bool isAttribute, object assignedValue)
		{
			if (isAttribute)
			{
				var att = root.Attribute(member);
				if (att == null)
					root.Add(new XAttribute(member, assignedValue ?? string.Empty));
				else
					att.Value = assignedValue == null ? string.Empty : assignedValue.ToString();
				return;
			}

			var root2 = root.Element(member);
			if (root2 == null)
			{
				root2 = new XElement(member);
				root.Add(root2);
			}

			root2.ReplaceNodes(assignedValue);
		}

		protected override Action<object, object> _MakeSetter(IValueInfo info, BoundStateSettings settings)
		{
			var setter = base._MakeSetter(info, settings);

			if (setter == null)
			{
				ParameterExpression valueExpression = Expression.Parameter(typeof(object), "boundValue");
				ParameterExpression parameterExpression = Expression.Parameter(typeof(object), "value");
				var boundValueExpression = Expression.Convert(valueExpression, typeof(XElement));

				string memberName = settings.GetBoundMemberNameForValueInfo(info);

				// Reached only when the base supplies no setter; collections change through the
				// member methods.
				if (info.IsCollection)
					throw EngineExceptionFactory.CannotSetValueOfCollection(info.Name);

				setter = Expression.Lambda<Action<object, object>>(Expressions.SetNonCollectionValue(boundValueExpression, memberName,
				   info is IFieldInfo { XmlIsAttribute: true }, parameterExpression), valueExpression, parameterExpression).Compile();
			}

			return setter;
		}

		public override int GetCollectionCount()
		{
			return _dataTypeSettings.GetCollectionCount(Value, value =>
			{
				var tuple = (Tuple<XElement, string>)value;
				var root = tuple.Item1;
				var memberName = tuple.Item2;
				return root.Elements(memberName).Count();
			});
		}

		public override void AddCollectionMember(object newMember)
		{
			_dataTypeSettings.AddCollectionMember(Value, newMember, (value, member) =>
			{
				var root = (value as Tuple<XElement, string>).Item1;
				var memberName = (value as Tuple<XElement, string>).Item2;

				// Adds the new member right after the last existing one so members stay together.
				// Example: children <Item/><Item/><Note/> get the new Item before <Note/>. With no
				// members, it goes at the end of the parent.
				var latestElement = root.Elements(memberName).InDocumentOrder().LastOrDefault();

				// A value that isn't already an element with the member name is wrapped, so 5
				// becomes <Item>5</Item>.
				if (!(member is XElement) || ((XElement)member).Name != memberName)
					member = new XElement(memberName, member);

				if (latestElement == null)
				{
					root.Add(member);
					return;
				}

				latestElement.AddAfterSelf(member);
			});
		}

		public override void RemoveCollectionMember(int index)
		{
			_dataTypeSettings.RemoveCollectionMember(Value, index, (value, idx) =>
			{
				var root = (value as Tuple<XElement, string>).Item1;
				var memberName = (value as Tuple<XElement, string>).Item2;
				// The zero-based idx must be below the member count, or ElementAt throws
				// ArgumentOutOfRangeException.
				root.Elements(memberName).InDocumentOrder().ElementAt(idx).Remove();
			});
		}

		public override void SetCollectionMember(int index, object member)
		{
			_dataTypeSettings.SetCollectionMember(Value, index, member, (value, idx, mem) =>
			{
				var root = (value as Tuple<XElement, string>).Item1;
				var memberName = (value as Tuple<XElement, string>).Item2;

				// idx is zero-based: the member at idx is replaced. When idx equals the count, the
				// new member is appended after the last member. Any other idx throws.
				var members = root.Elements(memberName).InDocumentOrder();
				// Example with two members: idx 2 finds elementAbove but no elementBelow, so the
				// member is appended after the second.
				var elementAbove = idx > 0 ? members.ElementAtOrDefault(idx - 1) : null;
				var elementBelow = idx >= 0 ? members.ElementAtOrDefault(idx) : null;

				if (elementAbove == null && elementBelow == null)
					throw new IndexOutOfRangeException();

				if (!(mem is XElement) || ((XElement)mem).Name != memberName)
					mem = new XElement(memberName, mem);

				if (elementBelow == null)
				{
					elementAbove.AddAfterSelf(mem);
					return;
				}
				elementBelow.ReplaceWith(mem);
			});
		}

		public override void LogicalAddCollectionMember(int index, object member)
		{
			// The index is ignored: a logical add always appends.
			AddCollectionMember(member);
		}

		public override object GetCollectionMember(int index)
		{
			return _dataTypeSettings.GetCollectionMember(Value, index, (value, idx) =>
			{
				var root = (value as Tuple<XElement, string>).Item1;
				var memberName = (value as Tuple<XElement, string>).Item2;
				// Returns the member's XElement itself, not its text.
				return root.Elements(memberName).InDocumentOrder().ElementAt(idx);
			});
		}

		public override System.Collections.Generic.IEnumerable<object> GetCollectionMembers()
		{
			return _dataTypeSettings.GetCollectionMembers(Value, value =>
			{
				var root = (value as Tuple<XElement, string>).Item1;
				var memberName = (value as Tuple<XElement, string>).Item2;

				// If we do not put these back in document order, then the returned collection will not get saved in document order.
				return root.Elements(memberName).InDocumentOrder().Cast<object>();
			});
		}

		public override void ClearCollectionMembers()
		{
			_dataTypeSettings.ClearCollectionMembers(Value, value =>
			{
				var root = (value as Tuple<XElement, string>).Item1;
				var memberName = (value as Tuple<XElement, string>).Item2;
				// Removes only the children with the member name; other children stay.
				root.Elements(memberName).Remove();
			});
		}

		public override bool LogicalClearCollectionMembers()
		{
			this.ClearCollectionMembers();
			return true;
		}

		public override void ReorderCollectionMembers(int[] newSortOrder)
		{
			_dataTypeSettings.ReorderCollectionMembers(Value, newSortOrder, (value, sortorder) =>
			{
				var root = (value as Tuple<XElement, string>).Item1;
				var memberName = (value as Tuple<XElement, string>).Item2;

				// Members are copied to an array before removal so each oldIndex still finds its
				// element. Indexes are zero-based: [2, 0, 1] on a, b, c gives c, a, b. root.Add
				// puts them after any other children, and an element whose index is absent is not
				// added back.
				var elementsOldOrder = root.Elements(memberName).InDocumentOrder().ToArray();
				root.Elements(memberName).Remove();

				foreach (var elem in sortorder.Select(oldIndex => elementsOldOrder[oldIndex]))
					root.Add(elem);
			});
		}
		
		/// <summary>
		/// For non-entity data, a missing child is created empty and attached, so later reads find
		/// it.
		/// </summary>
		public static object GetEntity(XElement root, string boundMemberName, bool isEntity)
		{
			var result = root.Element(boundMemberName);
			if (result == null && !isEntity)
			{
				result = new XElement(boundMemberName);
				root.Add(result);
			}
			return result;
		}

		/// <summary>
		/// Builds expressions that call the helpers above, with member names and flags as
		/// constants, so each compiled delegate serves one member.
		/// </summary>
		public static class Expressions
		{
			private static readonly System.Reflection.MethodInfo _getSetNonCollectionValue;
			private static readonly System.Reflection.MethodInfo _getEntity;
			private static readonly System.Reflection.MethodInfo _getPrimitiveValue;
			private static readonly System.Reflection.ConstructorInfo _xElementConstructorInfo;

			static Expressions()
			{
				// Handles are taken from method-group delegates so they match these signatures.
				// _xElementConstructorInfo holds the Tuple<XElement, string> constructor.
				_getSetNonCollectionValue = ((Action<XElement, string, bool, object>)SetValueForNonCollection).Method;
				_getEntity = ((Func<XElement, string, bool, object>)GetEntity).Method;
				_getPrimitiveValue = ((Func<XElement, string, bool, Func<object>, object>)GetPrimitiveValue).Method;

				_xElementConstructorInfo = typeof(Tuple<XElement, string>).GetConstructor(new[] { typeof(XElement), typeof(string) });
			}

			public static Expression SetNonCollectionValue(Expression root, string member, bool isAttribute, Expression value)
			{
				return ExpressionFactory.Call(_getSetNonCollectionValue, root, Expression.Constant(member), Expression.Constant(isAttribute),
					value);
			}
			public static Expression GetEntityFromXml(Expression root, string boundMemberName, bool isEntity)
			{
				return ExpressionFactory.Call(_getEntity, root, Expression.Constant(boundMemberName), Expression.Constant(isEntity));
			}

			public static Expression GetPrimitiveValueFromXml(Expression root, string boundMemberName, bool isAttribute, Expression getDefault)
			{
				return ExpressionFactory.Call(_getPrimitiveValue, root, Expression.Constant(boundMemberName), Expression.Constant(isAttribute), getDefault);
			}

			public static Expression CreateCollectionFromXml(Expression root, string boundMemberName)
			{
				return Expression.New(_xElementConstructorInfo, root, Expression.Constant(boundMemberName));
			}
		}
	}
}
