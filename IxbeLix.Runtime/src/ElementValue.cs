/*
 * Wraps one field value behind lazily run delegates so it can be read as a primitive, a bound
 * value or an entity, and converts it to and from .NET types through implicit operators. A factory
 * picks which delegates are real and records the kind in _valueType. The constructor fills any
 * missing delegate with one that throws, so asking for a shape the value lacks fails when it is
 * read, not when it is built. Equality, hashing, arithmetic and comparison branch on that kind,
 * and typed reads go through ToInternal, which passes the primitive delegate's result to
 * ImplicitCaster.Convert.
 */
using System;
using System.Diagnostics;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime
{
	[DebuggerTypeProxy(typeof(ElementValueDebuggerProxy))]
	public sealed partial class ElementValue
	{
		/// <summary>
		/// The operators read this to require Primitive on both sides before doing arithmetic or
		/// comparison.
		/// </summary>
		internal ElementValue.ValueType Type
		{
			get
			{
				return this._valueType;
			}
		}

		/// <summary>
		/// Yields the discrete value. For an entity it yields the ElementId, and for a value built
		/// by ForBoundValue it throws.
		/// </summary>
		private readonly Func<object> _getValue;

		/// <summary>
		/// Yields the bound value. It throws for values built by ForPrimitiveValue or Create's
		/// primitive branches.
		/// </summary>
		private readonly Func<object> _getBoundValue;

		/// <summary>
		/// Yields the entity. It throws for every value not built by ForEntityValue.
		/// </summary>
		private readonly Func<Entity> _toEntity;

		/// <summary>
		/// Not readonly because each factory assigns it after the constructor returns. Nothing in
		/// this code changes it afterwards.
		/// </summary>
		private ElementValue.ValueType _valueType;

		/// <summary>
		/// Chooses the kind from the runtime type of value. An Entity becomes an entity value.
		/// Null, a Guid or a primitive-convertible type becomes a primitive. An enum that reaches
		/// the last branch becomes a primitive string. Any other type raises the
		/// invalid-source-type error.
		/// </summary>
		public static ElementValue Create(object value)
		{
			ElementValue result;
			try
			{
				if (value is Entity)
				{
					result = ElementValue.ForEntityValue(() => (Entity)value);
				}
				else
				{
					// Null counts as a primitive here, giving a Primitive value whose IsNull is
					// true.
					if (value == null || value is Guid || TypeUtils.IsPrimitiveConvertibleType(value.GetType()))
					{
						result = ElementValue.ForPrimitiveValue(() => value);
					}
					else
					{
						if (value is Enum)
						{
							// The method group is bound to this enum value, so each read yields
							// its name string rather than its number. For example,
							// DayOfWeek.Monday is stored as "Monday".
							result = ElementValue.ForPrimitiveValue(new Func<object>(value.ToString));
						}
						else
						{
							throw IntegrationExceptionFactory.SDKInvalidElementValueSourceType(value.GetType().Name);
						}
					}
				}
			}
			catch (IntegrationException)
			{
				// Rethrown unchanged so that only foreign exceptions are wrapped below. Without
				// this clause, the invalid-source-type error from the else branch would be wrapped
				// a second time.
				throw;
			}
			catch (Exception ex)
			{
				throw IntegrationExceptionFactory.SDKErrorCreatingElementValue(ex.Message, ex);
			}
			return result;
		}

		/// <summary>
		/// Only _getValue is real, so ToEntity and ToObject-on-bound paths are not available.
		/// ToObject falls through to GetValue(true) for this kind.
		/// </summary>
		internal static ElementValue ForPrimitiveValue(Func<object> getValue)
		{
			ElementValue elementValue = new ElementValue(getValue, null, null);
			elementValue._valueType = ElementValue.ValueType.Primitive;
			return elementValue;
		}

		/// <summary>
		/// _getValue and _toEntity throw for these, so typed conversions through ToInternal fail.
		/// ToObject, IsNull, Equals and GetHashCode use only the bound getter.
		/// </summary>
		internal static ElementValue ForBoundValue(Func<object> getBoundValue)
		{
			ElementValue elementValue = new ElementValue(null, getBoundValue, null);
			elementValue._valueType = ElementValue.ValueType.BoundValue;
			return elementValue;
		}

		/// <summary>
		/// Still tagged BoundValue, so equality and ToObject use the bound getter. Typed reads
		/// through ToInternal use the primitive getter instead.
		/// </summary>
		internal static ElementValue ForBoundPrimitiveCollectionMember(Func<object> getPrimitiveValue, Func<object> getBoundValue)
		{
			ElementValue elementValue = new ElementValue(getPrimitiveValue, getBoundValue, null);
			elementValue._valueType = ElementValue.ValueType.BoundValue;
			return elementValue;
		}

		/// <summary>
		/// Both derived getters call toEntity on every access and return null for a null entity. As
		/// a result, a wrapped null entity reports IsNull without throwing.
		/// </summary>
		internal static ElementValue ForEntityValue(Func<Entity> toEntity)
		{
			Func<object> getValue = () => {
				Entity entity = toEntity();
				if (entity != null)
				{
					return entity.ElementId;
				}
				return null;
			};
			Func<object> getBoundValue = () => {
				Entity entity = toEntity();
				if (entity != null)
				{
					return entity.BoundValue;
				}
				return null;
			};
			ElementValue elementValue = new ElementValue(getValue, getBoundValue, toEntity);
			elementValue._valueType = ElementValue.ValueType.Entity;
			return elementValue;
		}

		/// <summary>
		/// Afterwards, none of the three fields is null. A missing delegate is replaced by one that
		/// throws the matching cast error when invoked.
		/// </summary>
		private ElementValue(Func<object> getValue, Func<object> getBoundValue, Func<Entity> toEntity)
		{
			this._getValue = (getValue ?? delegate ()
			{
				throw IntegrationExceptionFactory.SDKUnableToCastToDiscreteValue();
			});
			this._getBoundValue = (getBoundValue ?? delegate ()
			{
				throw IntegrationExceptionFactory.SDKUnableToCastToBoundValue();
			});
			this._toEntity = (toEntity ?? delegate ()
			{
				throw IntegrationExceptionFactory.SDKUnableToCastToEntity();
			});
		}

		/// <summary>
		/// Two null values are equal. A null and a non-null value are unequal. Otherwise the
		/// comparison depends on this instance's kind: primitives compare string forms, entities
		/// compare the Entity objects, and bound values compare bound values.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			ElementValue elementValue = obj as ElementValue;
			if (elementValue != null)
			{
				if (this.IsNull && elementValue.IsNull)
				{
					return true;
				}
				// This null check must come before the kind switch. It guarantees that
				// GetValue(false) below is non-null, so calling ToString or Equals on it cannot
				// throw.
				if (this.IsNull != elementValue.IsNull)
				{
					return false;
				}
				ElementValue.ValueType valueType = this._valueType;
				if (valueType != ElementValue.ValueType.Primitive)
				{
					if (valueType != ElementValue.ValueType.Entity)
					{
						if (valueType == ElementValue.ValueType.BoundValue)
						{
							return this._getBoundValue().Equals(elementValue._getBoundValue());
						}
					}
					else
					{
						return this.GetValue(false).Equals(elementValue.GetValue(false));
					}
				}
				else
				{
					// Comparing string forms makes values of different CLR types match. For
					// example, int 5 and long 5 both give "5" and are equal, and so does the
					// string "5".
					return this.GetValue(false).ToString() == elementValue.GetValue(false).ToString();
				}
			}
			// Handles a plain object such as an int or a string. A null wrapper never equals a
			// non-null obj.
			if (this.IsNull)
			{
				return false;
			}
			ElementValue.ValueType valueType2 = this._valueType;
			if (valueType2 != ElementValue.ValueType.Primitive)
			{
				if (valueType2 != ElementValue.ValueType.Entity)
				{
					if (valueType2 == ElementValue.ValueType.BoundValue)
					{
						return this._getBoundValue().Equals(obj);
					}
				}
				else
				{
					return this.GetValue(false).Equals(obj);
				}
			}
			else
			{
				// Dates are converted to DateTime unless obj is itself a Date. This way the string
				// forms of a Date-held value and a DateTime argument come from the same type.
				return this.GetValue(!(obj is Date)).ToString() == obj.ToString();
			}
			return false;
		}

		/// <summary>
		/// Each kind hashes the same source that Equals uses for it: the bound value, the string
		/// form or the entity.
		/// </summary>
		public override int GetHashCode()
		{
			switch (this._valueType)
			{
				case ElementValue.ValueType.BoundValue:
					// The bound getter must not return null here, because GetHashCode is called on
					// its result directly.
					return this._getBoundValue().GetHashCode();
				case ElementValue.ValueType.Primitive:
					return this.ToString().GetHashCode();
				case ElementValue.ValueType.Entity:
					// A null entity hashes to zero, since ToEntity then returns null.
					Entity entity = this.ToEntity();
					return entity != null ? entity.GetHashCode() : 0;
				default:
					// Reached only if _valueType holds none of the three kinds set by the
					// factories.
					return -2147483648;
			}
		}

		/// <summary>
		/// Requesting object returns ToObject, so bound values and entities come back in their own
		/// shape. Every other T converts the discrete value, which is the ElementId for an entity.
		/// Non-integration errors are repackaged, and integration errors pass through unchanged.
		/// </summary>
		internal T ToInternal<T>()
		{
			if (typeof(T) == typeof(object))
			{
				return (T)this.ToObject();
			}
			T result;
			try
			{
				// For a ForBoundValue instance, _getValue is the throwing fallback, so the
				// discrete-cast error is raised from here.
				result = ImplicitCaster.Convert<T>(this._getValue());
			}
			catch (IntegrationException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw IntegrationExceptionFactory.PackageAsIntegrationException(ex);
			}
			return result;
		}

		/// <summary>
		/// Returns the richest available form. For an entity, that is its bound value, or the
		/// Entity itself when the bound value is null.
		/// </summary>
		public object ToObject()
		{
			ElementValue.ValueType valueType = this._valueType;
			if (valueType != ElementValue.ValueType.Entity)
			{
				if (valueType == ElementValue.ValueType.BoundValue)
				{
					return this._getBoundValue();
				}
			}
			else
			{
				return this._getBoundValue() ?? this._toEntity();
			}
			// Primitives take this path with date conversion on, so a stored Date comes back as a
			// DateTime.
			return this.GetValue(true);
		}

		/// <summary>
		/// Bound values test ToObject, because their _getValue may throw. All other kinds test
		/// GetValue(false), which for an entity is the Entity itself.
		/// </summary>
		public bool IsNull
		{
			get
			{
				if (this._valueType == ElementValue.ValueType.BoundValue)
				{
					return this.ToObject() == null;
				}
				return this.GetValue(false) == null;
			}
		}

		public static bool operator ==(ElementValue lhs, ElementValue rhs)
		{
			// The casts to object make these null tests reference checks. Testing with == on
			// ElementValue would call this operator again.
			if ((object)lhs == null && (object)rhs == null)
			{
				return true;
			}
			if ((object)lhs == null || (object)rhs == null)
			{
				return false;
			}
			return lhs.Equals(rhs);
		}

		public static bool operator !=(ElementValue lhs, ElementValue rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Two strings concatenate, for example "ab" + "c" gives "abc". Any other pair of
		/// primitives is converted to decimal and summed, for example "2" and 3 give 5m. The string
		/// or decimal result becomes an ElementValue through implicit conversion.
		/// </summary>
		public static ElementValue operator +(ElementValue lhs, ElementValue rhs)
		{
			if (lhs.Type == ElementValue.ValueType.Primitive && rhs.Type == ElementValue.ValueType.Primitive)
			{
				object obj = lhs.ToObject();
				object obj2 = rhs.ToObject();
				string text = obj as string;
				string text2 = obj2 as string;
				if (text != null && text2 != null)
				{
					return text + text2;
				}
				// A string mixed with a number reaches this line. The string must then convert to
				// decimal, or ImplicitCaster raises an error.
				decimal operand = ImplicitCaster.Convert<decimal>(obj);
				decimal operand2 = ImplicitCaster.Convert<decimal>(obj2);
				return operand + operand2;
			}
			throw new InvalidOperationException("Unable to add non-primitive values.");
		}

		/// <summary>
		/// Subtraction has no string case. Both sides always convert to decimal, and the result is
		/// decimal.
		/// </summary>
		public static ElementValue operator -(ElementValue lhs, ElementValue rhs)
		{
			if (lhs.Type == ElementValue.ValueType.Primitive && rhs.Type == ElementValue.ValueType.Primitive)
			{
				object obj = lhs.ToObject();
				object obj2 = rhs.ToObject();
				decimal operand = ImplicitCaster.Convert<decimal>(obj);
				decimal operand2 = ImplicitCaster.Convert<decimal>(obj2);
				return operand - operand2;
			}
			throw new InvalidOperationException("Unable to subtract non-primitive values.");
		}

		public static ElementValue operator *(ElementValue lhs, ElementValue rhs)
		{
			if (lhs.Type == ElementValue.ValueType.Primitive && rhs.Type == ElementValue.ValueType.Primitive)
			{
				object obj = lhs.ToObject();
				object obj2 = rhs.ToObject();
				decimal operand = ImplicitCaster.Convert<decimal>(obj);
				decimal operand2 = ImplicitCaster.Convert<decimal>(obj2);
				return operand * operand2;
			}
			throw new InvalidOperationException("Unable to multiply non-primitive values.");
		}

		/// <summary>
		/// Decimal division by zero throws DivideByZeroException, and nothing here catches it.
		/// </summary>
		public static ElementValue operator /(ElementValue lhs, ElementValue rhs)
		{
			if (lhs.Type == ElementValue.ValueType.Primitive && rhs.Type == ElementValue.ValueType.Primitive)
			{
				object obj = lhs.ToObject();
				object obj2 = rhs.ToObject();
				decimal operand = ImplicitCaster.Convert<decimal>(obj);
				decimal operand2 = ImplicitCaster.Convert<decimal>(obj2);
				return operand / operand2;
			}
			throw new InvalidOperationException("Unable to divide non-primitive values.");
		}

		/// <summary>
		/// The remainder takes the sign of the dividend. For example, -7 % 3 gives -1.
		/// </summary>
		public static ElementValue operator %(ElementValue lhs, ElementValue rhs)
		{
			if (lhs.Type == ElementValue.ValueType.Primitive && rhs.Type == ElementValue.ValueType.Primitive)
			{
				object obj = lhs.ToObject();
				object obj2 = rhs.ToObject();
				decimal operand = ImplicitCaster.Convert<decimal>(obj);
				decimal operand2 = ImplicitCaster.Convert<decimal>(obj2);
				return operand % operand2;
			}
			throw new InvalidOperationException("Unable to modulo non-primitive values.");
		}

		/// <summary>
		/// Two strings compare with string.CompareTo, which uses the current culture. Any other
		/// pair compares as decimals, so "10" &gt; 9 is true.
		/// </summary>
		public static bool operator >(ElementValue lhs, ElementValue rhs)
		{
			if (lhs.Type == ElementValue.ValueType.Primitive && rhs.Type == ElementValue.ValueType.Primitive)
			{
				object obj = lhs.ToObject();
				object obj2 = rhs.ToObject();
				string strA = obj as string;
				string strB = obj2 as string;
				if (strA != null && strB != null)
				{
					return strA.CompareTo(strB) > 0;
				}
				decimal leftOperand = ImplicitCaster.Convert<decimal>(obj);
				return leftOperand > ImplicitCaster.Convert<decimal>(obj2);
			}
			throw new InvalidOperationException("Unable to use > with non-primitive values.");
		}

		public static bool operator >=(ElementValue lhs, ElementValue rhs)
		{
			if (lhs.Type == ElementValue.ValueType.Primitive && rhs.Type == ElementValue.ValueType.Primitive)
			{
				object obj = lhs.ToObject();
				object obj2 = rhs.ToObject();
				string strA = obj as string;
				string strB = obj2 as string;
				if (strA != null && strB != null)
				{
					return strA.CompareTo(strB) >= 0;
				}
				decimal leftOperand = ImplicitCaster.Convert<decimal>(obj);
				return leftOperand >= ImplicitCaster.Convert<decimal>(obj2);
			}
			throw new InvalidOperationException("Unable to use >= with non-primitive values.");
		}

		public static bool operator <(ElementValue lhs, ElementValue rhs)
		{
			if (lhs.Type == ElementValue.ValueType.Primitive && rhs.Type == ElementValue.ValueType.Primitive)
			{
				object obj = lhs.ToObject();
				object obj2 = rhs.ToObject();
				string strA = obj as string;
				string strB = obj2 as string;
				if (strA != null && strB != null)
				{
					return strA.CompareTo(strB) < 0;
				}
				decimal leftOperand = ImplicitCaster.Convert<decimal>(obj);
				return leftOperand < ImplicitCaster.Convert<decimal>(obj2);
			}
			throw new InvalidOperationException("Unable to use < with non-primitive values.");
		}

		public static bool operator <=(ElementValue lhs, ElementValue rhs)
		{
			if (lhs.Type == ElementValue.ValueType.Primitive && rhs.Type == ElementValue.ValueType.Primitive)
			{
				object obj = lhs.ToObject();
				object obj2 = rhs.ToObject();
				string strA = obj as string;
				string strB = obj2 as string;
				if (strA != null && strB != null)
				{
					return strA.CompareTo(strB) <= 0;
				}
				decimal leftOperand = ImplicitCaster.Convert<decimal>(obj);
				return leftOperand <= ImplicitCaster.Convert<decimal>(obj2);
			}
			throw new InvalidOperationException("Unable to use <= with non-primitive values.");
		}

		/// <summary>
		/// For an entity, this returns the Entity object, not the ElementId that ToInternal
		/// conversions see. Other kinds run _getValue and wrap non-integration failures.
		/// </summary>
		internal object GetValue(bool convertDates = false)
		{
			if (this._valueType == ElementValue.ValueType.Entity)
			{
				return this._toEntity();
			}
			object result;
			try
			{
				object obj = this._getValue();
				// Only Date instances are converted. Every other value, including null, passes
				// through unchanged.
				if (obj is Date && convertDates)
				{
					obj = ((Date)obj).ToDateTime();
				}
				result = obj;
			}
			catch (IntegrationException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw IntegrationExceptionFactory.SDKErrorCreatingElementValue(ex.Message, ex);
			}
			return result;
		}

		/// <summary>
		/// Goes through the discrete getter, so an entity's ElementId is what gets converted to a
		/// ValueList.
		/// </summary>
		public ValueList ToValueList()
		{
			return this.ToInternal<ValueList>();
		}

		public static implicit operator ValueList(ElementValue value)
		{
			return value.ToValueList();
		}

		/// <summary>
		/// For non-entity kinds, this invokes the throwing fallback and raises the entity-cast
		/// error.
		/// </summary>
		public Entity ToEntity()
		{
			return this._toEntity();
		}

		public static implicit operator Entity(ElementValue value)
		{
			return value.ToEntity();
		}

		/// <summary>
		/// A null Entity still yields an Entity-kind wrapper, whose IsNull is true and whose hash
		/// is zero.
		/// </summary>
		public static implicit operator ElementValue(Entity value)
		{
			return ElementValue.ForEntityValue(() => value);
		}

		public bool ToBoolean()
		{
			return this.ToInternal<bool>();
		}

		public bool? ToNullableBoolean()
		{
			return this.ToInternal<bool?>();
		}

		public static implicit operator bool(ElementValue value)
		{
			return value.ToBoolean();
		}

		public static implicit operator bool?(ElementValue value)
		{
			return value.ToNullableBoolean();
		}

		/// <summary>
		/// The captured bool is returned on every read. The nullable overload below stores null as
		/// a null primitive.
		/// </summary>
		public static implicit operator ElementValue(bool value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(bool? value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static bool operator &(ElementValue lhs, bool rhs)
		{
			return lhs.ToInternal<bool>() && rhs;
		}

		public static bool operator &(bool lhs, ElementValue rhs)
		{
			return lhs && rhs.ToInternal<bool>();
		}

		/// <summary>
		/// The result is null whenever either side is null, even if the other side is false.
		/// Otherwise it is the plain AND of both values.
		/// </summary>
		public static bool? operator &(ElementValue lhs, bool? rhs)
		{
			bool? flag = lhs.ToInternal<bool?>();
			if (flag != null && rhs != null)
			{
				return new bool?(flag == true && rhs.Value);
			}
			return null;
		}

		public static bool? operator &(bool? lhs, ElementValue rhs)
		{
			bool? flag = rhs.ToInternal<bool?>();
			if (flag != null && lhs != null)
			{
				return new bool?(lhs == true && flag.Value);
			}
			return null;
		}

		public static bool operator |(ElementValue lhs, bool rhs)
		{
			return lhs.ToInternal<bool>() || rhs;
		}

		public static bool operator |(bool lhs, ElementValue rhs)
		{
			return lhs || rhs.ToInternal<bool>();
		}

		/// <summary>
		/// Likewise null whenever either side is null, even if the other side is true.
		/// </summary>
		public static bool? operator |(ElementValue lhs, bool? rhs)
		{
			bool? flag = lhs.ToInternal<bool?>();
			if (flag != null && rhs != null)
			{
				return new bool?(flag == true || rhs.Value);
			}
			return null;
		}

		public static bool? operator |(bool? lhs, ElementValue rhs)
		{
			bool? flag = rhs.ToInternal<bool?>();
			if (flag != null && lhs != null)
			{
				return new bool?(lhs == true || flag.Value);
			}
			return null;
		}

		/// <summary>
		/// These let a wrapper be tested directly in conditions. Both convert through
		/// ToInternal&lt;bool&gt;, so a value that cannot become bool throws.
		/// </summary>
		public static bool operator true(ElementValue value)
		{
			return value.ToInternal<bool>();
		}

		public static bool operator false(ElementValue value)
		{
			return !value.ToInternal<bool>();
		}

		/// <summary>
		/// The typed readers below all delegate to ToInternal, so range and format errors come from
		/// ImplicitCaster.Convert.
		/// </summary>
		public long ToInt64()
		{
			return this.ToInternal<long>();
		}

		public long? ToNullableInt64()
		{
			return this.ToInternal<long?>();
		}

		public int ToInt32()
		{
			return this.ToInternal<int>();
		}
		public int? ToNullableInt32()
		{
			return this.ToInternal<int?>();
		}

		public static implicit operator long(ElementValue value)
		{
			return value.ToInt64();
		}

		public static implicit operator long?(ElementValue value)
		{
			return value.ToNullableInt64();
		}

		/// <summary>
		/// These casts call ToInternal directly rather than through a ToX method, with the same
		/// result.
		/// </summary>
		public static implicit operator int(ElementValue value)
		{
			return value.ToInternal<int>();
		}

		public static implicit operator int?(ElementValue value)
		{
			return value.ToInternal<int?>();
		}

		public static implicit operator short(ElementValue value)
		{
			return value.ToInternal<short>();
		}

		public static implicit operator short?(ElementValue value)
		{
			return value.ToInternal<short?>();
		}

		public static implicit operator ulong(ElementValue value)
		{
			return value.ToInternal<ulong>();
		}

		public static implicit operator ulong?(ElementValue value)
		{
			return value.ToInternal<ulong?>();
		}

		public static implicit operator uint(ElementValue value)
		{
			return value.ToInternal<uint>();
		}

		public static implicit operator uint?(ElementValue value)
		{
			return value.ToInternal<uint?>();
		}

		public static implicit operator ushort(ElementValue value)
		{
			return value.ToInternal<ushort>();
		}

		public static implicit operator ushort?(ElementValue value)
		{
			return value.ToInternal<ushort?>();
		}

		public static implicit operator byte(ElementValue value)
		{
			return value.ToInternal<byte>();
		}

		public static implicit operator byte?(ElementValue value)
		{
			return value.ToInternal<byte?>();
		}

		public static implicit operator char(ElementValue value)
		{
			return value.ToInternal<char>();
		}

		public static implicit operator char?(ElementValue value)
		{
			return value.ToInternal<char?>();
		}

		/// <summary>
		/// Each captures its argument and produces a Primitive wrapper. Nullable overloads with no
		/// value produce a null primitive.
		/// </summary>
		public static implicit operator ElementValue(long value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(long? value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(int value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(int? value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(short value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(short? value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(ulong value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(ulong? value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(uint value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(uint? value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(ushort value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(ushort? value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(byte value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(byte? value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(char value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(char? value)
		{
			return ElementValue.ForPrimitiveValue(() => value);
		}

		/// <summary>
		/// The wrapper is converted to long first. In the default unchecked context, the sum wraps
		/// on overflow instead of throwing.
		/// </summary>
		public static long operator +(ElementValue lhs, long rhs)
		{
			return lhs.ToInternal<long>() + rhs;
		}

		public static long operator +(long lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<long>();
		}

		/// <summary>
		/// This is a lifted addition: if the converted wrapper or rhs is null, the result is null.
		/// </summary>
		public static long? operator +(ElementValue lhs, long? rhs)
		{
			return lhs.ToInternal<long?>() + rhs;
		}

		public static long? operator +(long? lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<long?>();
		}

		public static int operator +(ElementValue lhs, int rhs)
		{
			return lhs.ToInternal<int>() + rhs;
		}

		public static int operator +(int lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<int>();
		}

		public static int? operator +(ElementValue lhs, int? rhs)
		{
			return lhs.ToInternal<int?>() + rhs;
		}

		public static int? operator +(int? lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<int?>();
		}

		/// <summary>
		/// C# promotes short, ushort, byte and char operands to int, so these overloads return int
		/// or int?.
		/// </summary>
		public static int operator +(ElementValue lhs, short rhs)
		{
			return lhs.ToInternal<short>() + rhs;
		}

		public static int operator +(short lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<short>();
		}

		public static int? operator +(ElementValue lhs, short? rhs)
		{
			return lhs.ToInternal<short?>() + rhs;
		}

		public static int? operator +(short? lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<short?>();
		}

		public static ulong operator +(ElementValue lhs, ulong rhs)
		{
			return lhs.ToInternal<ulong>() + rhs;
		}

		public static ulong operator +(ulong lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<ulong>();
		}

		public static ulong? operator +(ElementValue lhs, ulong? rhs)
		{
			return lhs.ToInternal<ulong?>() + rhs;
		}

		public static ulong? operator +(ulong? lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<ulong?>();
		}

		public static uint operator +(ElementValue lhs, uint rhs)
		{
			return lhs.ToInternal<uint>() + rhs;
		}

		public static uint operator +(uint lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<uint>();
		}

		public static uint? operator +(ElementValue lhs, uint? rhs)
		{
			return lhs.ToInternal<uint?>() + rhs;
		}

		public static uint? operator +(uint? lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<uint?>();
		}

		public static int operator +(ElementValue lhs, ushort rhs)
		{
			return lhs.ToInternal<ushort>() + rhs;
		}

		public static int operator +(ushort lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<ushort>();
		}

		public static int? operator +(ElementValue lhs, ushort? rhs)
		{
			return lhs.ToInternal<ushort?>() + rhs;
		}

		public static int? operator +(ushort? lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<ushort?>();
		}

		public static int operator +(ElementValue lhs, byte rhs)
		{
			return lhs.ToInternal<byte>() + rhs;
		}

		public static int operator +(byte lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<byte>();
		}

		public static int? operator +(ElementValue lhs, byte? rhs)
		{
			return lhs.ToInternal<byte?>() + rhs;
		}

		public static int? operator +(byte? lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<byte?>();
		}

		/// <summary>
		/// The char converts to its code, so 'A' plus a wrapper holding 1 gives 66.
		/// </summary>
		public static int operator +(ElementValue lhs, char rhs)
		{
			return lhs.ToInternal<char>() + rhs;
		}

		public static int operator +(char lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<char>();
		}

		public static int? operator +(ElementValue lhs, char? rhs)
		{
			return lhs.ToInternal<char?>() + rhs;
		}
	}
}
