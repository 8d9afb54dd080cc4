/*
 * Represents a string constant, keeping the unquoted value for comparisons and the quoted source
 * text for output. Building an expression copies the stored text, so culture has no effect.
 */
using System;
using System.Text;
using System.ComponentModel;
using IxbeLix.Common;

namespace IxbeLix.Repository.Expressions
{
	[Serializable]
	public sealed class LiteralString :
		LiteralNode
	{
		readonly string _value;

		/// <summary>
		/// Quotes the value and doubles each embedded quote, so the value a"b gets the source text
		/// "a""b". The value must not be null, because Replace is called on it.
		/// </summary>
		public LiteralString(string value) : this(value, new CleanedSpan("\"" + (value.Replace("\"", "\"\"")) + "\""))
		{
			_value = value;
		}

		internal LiteralString(string value, CleanedSpan source) : base(source)
		{
			_value = value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string LiteralStringValue
		{
			get { return _value; }
		}

		public string StringValue
		{
			get { return LiteralStringValue; }
		}

		public override DataType DataType
		{
			get { return DataType.String; }
		}

		public override string BuildNodeExpression()
		{
			// Returns the quoted source text, surrounding text included, not the unquoted value.
			return Source.Value;
		}

		public override string BuildNodeExpression(System.Globalization.CultureInfo cultureInfo)
		{
			return Source.Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void BuildNodeExpression(ref StringBuilder builder, ref CultureState cultureState)
		{
			Source.AppendValue(builder);
		}

		internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
		{
			Source.AppendCleanedValue(builder);
		}

		public override ExpressionNodeType NodeType
		{
			get { return ExpressionNodeType.LiteralString; }
		}

		public override int CompareTo(object obj)
		{
			if (obj == null) return 1;
			if (!(obj is LiteralString)) return string.CompareOrdinal(GetType().Name, obj.GetType().Name);
			LiteralString objNode = (LiteralString) obj;
			// Ordinal comparison by code unit, so "B" (66) sorts before "a" (97).
			return string.CompareOrdinal(_value, objNode._value);
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (!(obj is LiteralString)) return false;
			return (CheckNonNullEquality(this, (LiteralString) obj));
		}

		public static bool operator ==(LiteralString node1, LiteralString node2)
		{
			if ((object)node2 == null) return ((object)node1 == null);
			if ((object)node1 == null) return false;
			return CheckNonNullEquality(node1, node2);
		}

		public static bool operator !=(LiteralString node1, LiteralString node2)
		{
			return !(node1 == node2);
		}

		static bool CheckNonNullEquality(LiteralString node1, LiteralString node2)
		{
			// Equality uses the unquoted value only, so the surrounding text in Source is ignored.
			return(node1.LiteralStringValue == node2.LiteralStringValue);
		}

		internal override int GetCleanedHashCode()
		{
			return Source.GetCleanedHashCode_Ordinal();
		}

		internal override bool CleanedEquals(ExpressionNode other)
		{
			return other is LiteralString node
			       && Source.CleanedEquals(node.Source, StringComparison.CurrentCulture);
		}
	}
}
