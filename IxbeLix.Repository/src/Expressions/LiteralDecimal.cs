/*
 * Represents a numeric constant, holding a decimal value alongside its source text. Unlike the
 * integer literal, building an expression re-renders the value instead of copying the text,
 * choosing the invariant or the requested number format from the CultureState. Equality, ordering
 * and hashing go by decimal value.
 */
using System;
using System.Globalization;
using System.Text;
using System.ComponentModel;
using IxbeLix.Common;

namespace IxbeLix.Repository.Expressions
{
	[Serializable]
	public sealed class LiteralDecimal : 
		LiteralNode
	{
		readonly decimal _value;

		public LiteralDecimal(decimal value) : this(value, GetText(value))
		{
			_value = value;
		}

		internal LiteralDecimal(decimal value, CleanedSpan source) : base(source)
		{
			_value = value;
		}

		static CleanedSpan GetText(decimal value)
		{
			// Invariant formatting keeps '.' as the decimal point, so a value of 1.5 is stored as
			// the text 1.5 whatever the current culture.
			return new CleanedSpan(value.ToString(CultureInfo.InvariantCulture));
		}

		public override DataType DataType
		{
			get { return DataType.Number; }
		}

		public decimal DecimalValue
		{
			get { return _value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string LiteralStringValue
		{
			get { return _value.ToString(); }
		}

		public override string BuildNodeExpression()
		{
			return BuildNodeExpression(CultureInfo.CurrentCulture);
		}

		public override string BuildNodeExpression(CultureInfo cultureInfo)
		{
			StringBuilder builder = new StringBuilder(ExpressionNode.AverageExpressionStringCapacity);
			CultureState cultureState = new CultureState(cultureInfo);
			BuildNodeExpression(ref builder, ref cultureState);
			return builder.ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void BuildNodeExpression(ref StringBuilder builder, ref CultureState cultureState)
		{
			Source.AppendLeadingText(builder);
			// When CultureState reports the separators as the same, the invariant form is written;
			// otherwise the format provider decides, so 1.5 becomes 1,5 under a culture with a
			// comma decimal separator. decimal.ToString keeps the scale, so 1.50 prints as 1.50.
			builder.Append(cultureState.SeparatorState.CurrentCultureSeparatorsAreTheSame
				? _value.ToString(CultureInfo.InvariantCulture)
				: _value.ToString(cultureState.FormatProvider));
			Source.AppendTrailingText(builder);
		}

		internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
		{
			builder.Append(cultureState.SeparatorState.CurrentCultureSeparatorsAreTheSame
				? _value.ToString(CultureInfo.InvariantCulture)
				: _value.ToString(cultureState.FormatProvider));
		}

		public override ExpressionNodeType NodeType
		{
			get { return ExpressionNodeType.LiteralDecimal; }
		}

		public override int CompareTo(object obj)
		{
			if (obj == null) return 1;
			if (!(obj is LiteralDecimal)) return string.CompareOrdinal(GetType().Name, obj.GetType().Name);
			LiteralDecimal objNode = (LiteralDecimal) obj;
			return decimal.Compare(_value, objNode._value);
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (!(obj is LiteralDecimal)) return false;
			return (CheckNonNullEquality(this, (LiteralDecimal) obj));
		}

		public static bool operator ==(LiteralDecimal node1, LiteralDecimal node2)
		{
			if ((object)node2 == null) return ((object)node1 == null);
			if ((object)node1 == null) return false;
			return CheckNonNullEquality(node1, node2);
		}

		public static bool operator !=(LiteralDecimal node1, LiteralDecimal node2)
		{
			return !(node1 == node2);
		}

		static bool CheckNonNullEquality(LiteralDecimal node1, LiteralDecimal node2)
		{
			// Decimal equality ignores scale, so literals holding 1.5 and 1.50 are equal and hash
			// alike even though they render differently.
			return (node1.DecimalValue == node2.DecimalValue);
		}

		internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
		{
			CleanedSpan span = Source.ReplaceLeadingTrailingCleanedSpans(leadingText, trailingText);
			// Finds the number inside the replaced span with an ordinal search for the old cleaned
			// text within the span's bounds, then keeps the old cleaned length.
			int actualStartIndex = span.Source.IndexOf(Source.CleanedValue, span.StartIndex, span.Length, StringComparison.Ordinal);
			Source = span.Substring(actualStartIndex, Source.CleanedLength, span.StartIndex, span.EndIndex);
		}
	}
}
