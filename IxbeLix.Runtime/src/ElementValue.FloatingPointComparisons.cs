/*
 * Lets rule code compare an ElementValue directly with decimal, double and float values, plain or
 * nullable, and with strings, and converts it to and from string. Every operator first unwraps the
 * ElementValue through ToInternal<T> at the operand's type and then applies the built-in C#
 * comparison. The nullable overloads copy the C# lifted-operator rule: when either side has no
 * value the result is false. A debugger proxy at the end shows an ElementValue's kind and payload,
 * one property per kind.
 */
namespace IxbeLix.Runtime
{
	using System;
	using System.CodeDom;
	using System.Collections.Generic;
	using System.ComponentModel.Design;
	using System.Data;
	using System.Resources;
	using System.Xml.Serialization;
	using global::IxbeLix.Common;
	using global::IxbeLix.Common.Utilities;
	using global::IxbeLix.Repository;
	using global::IxbeLix.Repository.DecisionTables;
	using global::IxbeLix.Repository.Expressions;
	using global::IxbeLix.Repository.RuleElements;
	using global::IxbeLix.Repository.Serialization;
	using global::IxbeLix.Repository.Vocabulary;

	/// <summary>
	/// Special handle to an entity instance. Only under very special circumstances
	/// should user code attempt to execute methods directly on this object.
	/// </summary>
	public sealed partial class ElementValue
	{
		/// <summary>
		/// The nullable overloads all use one pattern: compare the GetValueOrDefault values, then
		/// require both HasValue flags.
		/// </summary>
		public static bool operator <(decimal? lhs, ElementValue rhs)
		{
			decimal? a = lhs;
			decimal? b = rhs.ToInternal<decimal?>();
			// Example: lhs null and rhs holding 5 compares 0 < 5, which is true, but a.HasValue is
			// false, so the result is false.
			return (a.GetValueOrDefault() < b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		/// <summary>
		/// The non-nullable overloads hand the conversion to ToInternal&lt;double&gt; and have no
		/// null check of their own.
		/// </summary>
		public static bool operator <(ElementValue lhs, double rhs)
		{
			return lhs.ToInternal<double>() < rhs;
		}
		
		public static bool operator <(double lhs, ElementValue rhs)
		{
			return lhs < rhs.ToInternal<double>();
		}
		
		/// <summary>
		/// Unlike the decimal form above, this one can also get false from a value: a NaN on either
		/// side fails every &lt; test under IEEE rules.
		/// </summary>
		public static bool operator <(ElementValue lhs, double? rhs)
		{
			double? a = lhs.ToInternal<double?>();
			double? b = rhs;
			return (a.GetValueOrDefault() < b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator <(double? lhs, ElementValue rhs)
		{
			double? a = lhs;
			double? b = rhs.ToInternal<double?>();
			return (a.GetValueOrDefault() < b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		/// <summary>
		/// The float overloads follow the same plain and nullable patterns as the double ones.
		/// </summary>
		public static bool operator <(ElementValue lhs, float rhs)
		{
			return lhs.ToInternal<float>() < rhs;
		}
		
		public static bool operator <(float lhs, ElementValue rhs)
		{
			return lhs < rhs.ToInternal<float>();
		}
		
		public static bool operator <(ElementValue lhs, float? rhs)
		{
			float? a = lhs.ToInternal<float?>();
			float? b = rhs;
			return (a.GetValueOrDefault() < b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator <(float? lhs, ElementValue rhs)
		{
			float? a = lhs;
			float? b = rhs.ToInternal<float?>();
			return (a.GetValueOrDefault() < b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator >=(ElementValue lhs, decimal rhs)
		{
			return lhs.ToInternal<decimal>() >= rhs;
		}
		
		public static bool operator >=(decimal lhs, ElementValue rhs)
		{
			return lhs >= rhs.ToInternal<decimal>();
		}
		
		/// <summary>
		/// A null on either side gives false even here. So for nullable operands, a &gt;= b is not
		/// the same as !(a &lt; b): null &gt;= null is false, and so is null &lt; null.
		/// </summary>
		public static bool operator >=(ElementValue lhs, decimal? rhs)
		{
			decimal? a = lhs.ToInternal<decimal?>();
			decimal? b = rhs;
			return (a.GetValueOrDefault() >= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator >=(decimal? lhs, ElementValue rhs)
		{
			decimal? a = lhs;
			decimal? b = rhs.ToInternal<decimal?>();
			return (a.GetValueOrDefault() >= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator >=(ElementValue lhs, double rhs)
		{
			return lhs.ToInternal<double>() >= rhs;
		}
		
		public static bool operator >=(double lhs, ElementValue rhs)
		{
			return lhs >= rhs.ToInternal<double>();
		}
		
		public static bool operator >=(ElementValue lhs, double? rhs)
		{
			double? a = lhs.ToInternal<double?>();
			double? b = rhs;
			// If either double is NaN the result is false, even when both sides hold a value.
			return (a.GetValueOrDefault() >= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator >=(double? lhs, ElementValue rhs)
		{
			double? a = lhs;
			double? b = rhs.ToInternal<double?>();
			return (a.GetValueOrDefault() >= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator >=(ElementValue lhs, float rhs)
		{
			return lhs.ToInternal<float>() >= rhs;
		}
		
		public static bool operator >=(float lhs, ElementValue rhs)
		{
			return lhs >= rhs.ToInternal<float>();
		}
		
		public static bool operator >=(ElementValue lhs, float? rhs)
		{
			float? a = lhs.ToInternal<float?>();
			float? b = rhs;
			return (a.GetValueOrDefault() >= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator >=(float? lhs, ElementValue rhs)
		{
			float? a = lhs;
			float? b = rhs.ToInternal<float?>();
			return (a.GetValueOrDefault() >= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator <=(ElementValue lhs, decimal rhs)
		{
			return lhs.ToInternal<decimal>() <= rhs;
		}
		
		public static bool operator <=(decimal lhs, ElementValue rhs)
		{
			return lhs <= rhs.ToInternal<decimal>();
		}
		
		/// <summary>
		/// &lt;= keeps the same rule: two nulls do not count as equal, so the result is false.
		/// </summary>
		public static bool operator <=(ElementValue lhs, decimal? rhs)
		{
			decimal? a = lhs.ToInternal<decimal?>();
			decimal? b = rhs;
			return (a.GetValueOrDefault() <= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator <=(decimal? lhs, ElementValue rhs)
		{
			decimal? a = lhs;
			decimal? b = rhs.ToInternal<decimal?>();
			return (a.GetValueOrDefault() <= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator <=(ElementValue lhs, double rhs)
		{
			return lhs.ToInternal<double>() <= rhs;
		}
		
		public static bool operator <=(double lhs, ElementValue rhs)
		{
			return lhs <= rhs.ToInternal<double>();
		}
		
		public static bool operator <=(ElementValue lhs, double? rhs)
		{
			double? a = lhs.ToInternal<double?>();
			double? b = rhs;
			return (a.GetValueOrDefault() <= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator <=(double? lhs, ElementValue rhs)
		{
			double? a = lhs;
			double? b = rhs.ToInternal<double?>();
			return (a.GetValueOrDefault() <= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator <=(ElementValue lhs, float rhs)
		{
			return lhs.ToInternal<float>() <= rhs;
		}
		
		public static bool operator <=(float lhs, ElementValue rhs)
		{
			return lhs <= rhs.ToInternal<float>();
		}
		
		public static bool operator <=(ElementValue lhs, float? rhs)
		{
			float? a = lhs.ToInternal<float?>();
			float? b = rhs;
			return (a.GetValueOrDefault() <= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		public static bool operator <=(float? lhs, ElementValue rhs)
		{
			float? a = lhs;
			float? b = rhs.ToInternal<float?>();
			return (a.GetValueOrDefault() <= b.GetValueOrDefault()) && (a.HasValue && b.HasValue);
		}
		
		/// <summary>
		/// If the internal string is null, the method returns an empty string, so callers never get
		/// null back.
		/// </summary>
		public override string ToString()
		{
			string primeStr = this.ToInternal<string>();
			return primeStr ?? string.Empty;
		}
		
		/// <summary>
		/// Calls the instance ToString, so the ElementValue reference itself must not be null. A
		/// null internal string still comes out as "".
		/// </summary>
		public static implicit operator string(ElementValue value)
		{
			return value.ToString();
		}
		
		public static implicit operator ElementValue(string value)
		{
			// ForPrimitiveValue receives a delegate that returns the captured string, not the
			// string itself.
			return ElementValue.ForPrimitiveValue(() => value);
		}
		
		/// <summary>
		/// C# string concatenation treats a null operand as empty, so a null internal string adds
		/// nothing to the result.
		/// </summary>
		public static string operator +(ElementValue lhs, string rhs)
		{
			return lhs.ToInternal<string>() + rhs;
		}
		
		public static string operator +(string lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<string>();
		}
		
		/// <summary>
		/// String.CompareTo compares by the current culture, not by ordinal. With the ElementValue
		/// on the left, its internal string is the receiver and must not be null.
		/// </summary>
		public static bool operator >(ElementValue lhs, string rhs)
		{
			return lhs.ToInternal<string>().CompareTo(rhs) > 0;
		}

		/// <summary>
		/// With a plain string on the left, a null internal string is allowed: any non-null string
		/// compares greater than null, so "a" &gt; null is true.
		/// </summary>
		public static bool operator >(string lhs, ElementValue rhs)
		{
			return lhs.CompareTo(rhs.ToInternal<string>()) > 0;
		}

		public static bool operator >=(ElementValue lhs, string rhs)
		{
			return lhs.ToInternal<string>().CompareTo(rhs) >= 0;
		}

		public static bool operator >=(string lhs, ElementValue rhs)
		{
			return lhs.CompareTo(rhs.ToInternal<string>()) >= 0;
		}
		
		/// <summary>
		/// Example: under culture comparison "apple".CompareTo("Banana") is negative, so this
		/// returns true. An ordinal comparison would order them the other way.
		/// </summary>
		public static bool operator <(ElementValue lhs, string rhs)
		{
			return lhs.ToInternal<string>().CompareTo(rhs) < 0;
		}
		
		public static bool operator <(string lhs, ElementValue rhs)
		{
			return lhs.CompareTo(rhs.ToInternal<string>()) < 0;
		}

		public static bool operator <=(ElementValue lhs, string rhs)
		{
			return lhs.ToInternal<string>().CompareTo(rhs) <= 0;
		}
		
		public static bool operator <=(string lhs, ElementValue rhs)
		{
			return lhs.CompareTo(rhs.ToInternal<string>()) <= 0;
		}
		
		/// <summary>
		/// This nested enum hides System.ValueType inside ElementValue, which is why the debugger
		/// proxy writes it as ElementValue.ValueType.
		/// </summary>
		internal enum ValueType
		{
			/// <summary>
			/// object value is already the type declared by the FieldDataType
			/// </summary>
			Primitive,
			/// <summary>
			/// object value is an InternalEntity instance
			/// (May be a concrete entity or a typed entity reference)
			/// </summary>
			Entity,
			/// <summary>
			/// object value is a bound value wrapper which should be passed through
			/// the bound value conversion pipeline.
			/// </summary>
			BoundValue
		}
	}

	#region Debugger support

	/// <summary>
	/// Wraps one ElementValue and shows its state as separate properties. A property that does not
	/// match the value's kind returns a message object from CommonMessages and does not throw.
	/// </summary>
	internal sealed class ElementValueDebuggerProxy
	{
		private readonly ElementValue _value;

		public ElementValueDebuggerProxy(ElementValue value)
		{
			_value = value;
		}

		public string ValueType
		{
			get { return _value.Type.ToString(); }
		}

		public bool IsNull
		{
			get { return _value.IsNull; }
		}

		public object PrimitiveValue
		{
			get
			{
				// GetValue is called only when the kind is Primitive. Other kinds show the
				// not-primitive message.
				return _value.Type == ElementValue.ValueType.Primitive
					? _value.GetValue(false)
					: CommonMessages.SDKPrimitiveValueDefaultValueNotPrimitive;
			}
		}

		public object BoundValue
		{
			get
			{
				// Any kind other than Primitive goes through ToObject, so an Entity value shows a
				// result here as well as under Entity.
				return _value.Type == ElementValue.ValueType.Primitive
					? CommonMessages.SDKBoundValueValueIsPrimitiveNoBoundValue
					: _value.ToObject();
			}
		}

		public object Entity
		{
			get
			{
				// ToEntity is called only for the Entity kind. Primitive and BoundValue show the
				// not-an-entity message.
				return _value.Type == ElementValue.ValueType.Entity
					? _value.ToEntity()
					: CommonMessages.SDKEntityDefaultValueNotAnEntity;
			}
		}
	}

	#endregion
}
