/*
 * Chooses, from a value's data type, a delegate that builds a typed state element and calls
 * Initialize on it before returning it. The type checks run once in Create, and the returned
 * delegate is then called with the container, value info, bound provider and settings. The first
 * check that matches decides the element, so the order of the checks matters. A type with no
 * dedicated element falls back to a generic element built by reflection over the nullable CLR
 * type.
 */
using System;
using System.Text;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.State.Elements
{
	internal static class PrimitiveElementFactory
	{
		/// <summary>
		/// The delegate builds its element from the info passed to it at call time, while the
		/// choice of element class was made from the info given here.
		/// </summary>
		public static Func<StateContainer, IValueInfo, IBoundStateProvider, BoundStateSettings, IStateElement> Create(IValueInfo info)
		{
			if (info.DataType.IsString)
				return (c, i, bp, ss) =>
				{
					var ele = new StringElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};

			if (info.DataType.IsDecimal)
				return (c, i, bp, ss) =>
				{
					var ele = new DecimalElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};
			if (info.DataType.IsInteger)
				return (c, i, bp, ss) =>
				{
					var ele = new IntegerElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};
			if (info.DataType.IsBoolean)
				return (c, i, bp, ss) =>
				{
					var ele = new BooleanElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};

			if (info.DataType.IsDateTime)
				return (c, i, bp, ss) =>
				{
					var ele = new DateTimeElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};

			if (info.DataType.IsDate)
				return (c, i, bp, ss) =>
				{
					var ele = new DateElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};

			// Nullable CLR types are used, so the generic element can hold null for value types.
			var f = TypeUtils.ToCLRType(info.DataType, true);
			var t = typeof(StateElementBase<>).MakeGenericType(new[] { f });
			return (c, i, bp, ss) =>
			{
				var ele = (IStateElement) TypeUtils.CreateInstance(t, c, i);
				ele.Initialize(bp, ss);
				return ele;
			};
		}
	}

	internal static class ExecutableElementFactory
	{

		/// <summary>
		/// Same pattern for executable elements, with extra cases for decision tables and value
		/// lists.
		/// </summary>
		public static Func<StateContainer, IValueInfo, IBoundStateProvider, BoundStateSettings, IStateElement> Create(IValueInfo info)
		{
			if (info.DataType.IsString)
				return (c, i, bp, ss) =>
				{
					var ele = new ExecutableStringElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};
			if (info.DataType.IsDecimal)
				return (c, i, bp, ss) =>
				{
					var ele = new ExecutableDecimalElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};
			if (info.DataType.IsInteger)
				return (c, i, bp, ss) =>
				{
					var ele = new ExecutableIntegerElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};
			// Checked after string, decimal and integer, so a decision table with one of those
			// data types gets the typed executable element instead.
			if (info is DecisionTableInfo)
				return (c, i, bp, ss) =>
				{
					var ele = new DecisionTableElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};
			if (info.DataType.IsBoolean)
				return (c, i, bp, ss) =>
				{
					var ele = new ExecutableBooleanElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};
			if (info.DataType.IsDateTime)
				return (c, i, bp, ss) =>
				{
					var ele = new ExecutableDateTimeElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};

			if (info.DataType.IsDate)
				return (c, i, bp, ss) =>
				{
					var ele = new ExecutableDateElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};

			var f = TypeUtils.ToCLRType(info.DataType, true);
			// Value lists get a dedicated element instead of the generic one.
			if (f == typeof (ValueList))
				return (c, i, bp, ss) =>
				{
					var ele = new ExecutableValueListElement(c, i);
					ele.Initialize(bp, ss);
					return ele;
				};

			var t = typeof(ExecutableStateElement<>).MakeGenericType(new[] { f });
			return (c, i, bp, ss) =>
			{
				var ele = (IStateElement)TypeUtils.CreateInstance(t, c, i);
				ele.Initialize(bp, ss);
				return ele;
			};

		}
	}

	internal class StringElement : StateElementBase<string>
	{
		public StringElement(StateContainer container, IValueInfo info)
			: base(container, info)
		{
		}

		/// <summary>
		/// Strings and null are returned as they are; any other value goes to the base conversion.
		/// </summary>
		protected override string Convert(object value)
		{
			var str = value as string;
			if (str != null || value == null)
				return str;
			return base.Convert(value);
		}

		/// <summary>
		/// Ordinal, case-sensitive comparison; two nulls count as equal.
		/// </summary>
		protected override bool Equals(string one, string two)
		{
			return one == two;
		}

		public override bool IsPrimitive
		{
			get { return true; }
		}
	}

}
