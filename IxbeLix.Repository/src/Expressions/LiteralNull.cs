/*
 * Represents the null constant. Every instance equals every other, hashes to the same value and
 * compares as 0, while the source text keeps whatever spelling was parsed.
 */
using System;
using System.Text;
using System.ComponentModel;
using IxbeLix.Common;

namespace IxbeLix.Repository.Expressions
{
	[Serializable]
	public sealed class LiteralNull :
		LiteralNode
	{
		const string NullString = "null";

		internal LiteralNull(CleanedSpan source) : base(source)
		{
		}

		public override DataType DataType
		{
			get { return DataType.None; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string LiteralStringValue
		{
			get { return NullString; }
		}

		public override string BuildNodeExpression()
		{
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
			// Cleaned output is always the lowercase word, whatever case the source used, which
			// matches the case-insensitive cleaned hash and equality below.
			builder.Append(NullString);
		}

		public override ExpressionNodeType NodeType
		{
			get { return ExpressionNodeType.LiteralNull; }
		}

		public override int CompareTo(object obj)
		{
			if (obj == null) return 1;
			if (!(obj is LiteralNull)) return string.CompareOrdinal(GetType().Name, obj.GetType().Name);
			return 0;
		}

		public override int GetHashCode()
		{
			// A fixed hash agrees with Equals, which is true for any two instances.
			return -1;
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (!(obj is LiteralNull)) return false;
			return true;
		}

		public static bool operator ==(LiteralNull node1, LiteralNull node2)
		{
			if ((object)node2 == null) return ((object)node1 == null);
			// Reached only when node2 is non-null, so the result is true exactly when node1 is
			// also non-null.
			return (object)node1 != null;
		}

		public static bool operator !=(LiteralNull node1, LiteralNull node2)
		{
			return !(node1 == node2);
		}

		internal override int GetCleanedHashCode()
		{
			// Case-insensitive, so sources spelled NULL and null hash alike, just as CleanedEquals
			// treats them as equal.
			return Source.GetCleanedHashCode_OrdinalCaseInsensitive();
		}

		internal override bool CleanedEquals(ExpressionNode other)
		{
			return other is LiteralNull node
			       && Source.CleanedEquals(node.Source, StringComparison.OrdinalIgnoreCase);
		}
	}
}
