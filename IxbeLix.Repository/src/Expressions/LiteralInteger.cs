/*
 * Represents a whole-number constant as a long plus its source text. Every build method reproduces
 * the stored text as is, so output never depends on the culture passed in. Equality, ordering and
 * hashing use the numeric value.
 */
using System;
using System.Globalization;
using System.Text;
using System.ComponentModel;
using IxbeLix.Common;

namespace IxbeLix.Repository.Expressions
{
	[Serializable]
	public sealed class LiteralInteger :
		LiteralNode
	{
		readonly long _value;

		public LiteralInteger(long value) : this(value, GetText(value))
		{
			_value = value;
		}

		internal LiteralInteger(long value, CleanedSpan source) : base(source)
		{
			_value = value;
		}

		static CleanedSpan GetText(long value)
		{
			// Integers have no group separators in this format, and the invariant culture keeps
			// the negative sign as ASCII.
			return new CleanedSpan(value.ToString(CultureInfo.InvariantCulture));
		}

		public override DataType DataType
		{
			get { return DataType.Integer; }
		}

		public long IntegerValue
		{
			get { return _value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string LiteralStringValue
		{
			// Uses the current culture, so the result can differ from the source text, which
			// GetText formats invariantly.
			get { return _value.ToString(); }
		}

		public override string BuildNodeExpression()
		{
			// Returns the stored text with its surrounding text, not a fresh rendering of the
			// value.
			return Source.Value;
		}

		public override string BuildNodeExpression(CultureInfo cultureInfo)
		{
			return Source.Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void BuildNodeExpression( ref StringBuilder builder, ref CultureState cultureState)
		{
			Source.AppendValue(builder);
		}

		internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
		{
			Source.AppendCleanedValue(builder);
		}

		public override ExpressionNodeType NodeType
		{
			get { return ExpressionNodeType.LiteralInteger; }
		}

		public override int CompareTo(object obj)
		{
			if(obj == null) return 1;
			if(!(obj is LiteralInteger)) return string.CompareOrdinal(GetType().Name, obj.GetType().Name);
			LiteralInteger objNode = (LiteralInteger) obj;
			// Compared with > and == rather than by subtraction, which would wrap around for
			// long.MinValue against 1; the result is exactly 1, 0 or -1.
			return _value > objNode._value
				? 1
				: _value == objNode._value 
					? 0 : -1;
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if(obj == null) return false;
			if(!(obj is LiteralInteger)) return false;
			return (CheckNonNullEquality(this, (LiteralInteger) obj));
		}

		public static bool operator ==(LiteralInteger node1, LiteralInteger node2 )
		{
			if((object)node2 == null) return ((object) node1 == null);
			if((object)node1 == null) return false;
			return CheckNonNullEquality(node1, node2);
		}

		public static bool operator !=(LiteralInteger node1, LiteralInteger node2 )
		{
			return !(node1 == node2);
		}

		static bool CheckNonNullEquality(LiteralInteger node1, LiteralInteger node2)
		{
			// Only the value counts, so two literals whose texts differ in spacing but hold the
			// same number are equal.
			return(node1.IntegerValue == node2.IntegerValue);
		}
	}
}
