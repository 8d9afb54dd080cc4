/*
 * Base class for literal constants, keeping their text and its surrounding text in a shared
 * CleanedSpan field that subclasses read and reassign.
 */
using System;
using System.ComponentModel;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Expressions
{
	[Serializable]
	public abstract class LiteralNode : ExpressionNode
	{
		internal CleanedSpan Source;

		internal LiteralNode(CleanedSpan source)
		{
			Source = source;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string SimpleMatchKey
		{
			get { return "Literal"; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract string LiteralStringValue { get; }

		internal override CleanedSpan LeadingText
		{
			get { return Source.CleanedLeadingSpan; }
		}

		internal override CleanedSpan TrailingText
		{
			get { return Source.CleanedTrailingSpan; }
		}

		public abstract DataType DataType { get; }

		internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
		{
			// Swaps only the surrounding text; LiteralDateTime and LiteralDecimal override this to
			// re-locate the literal inside the new span.
			Source = Source.ReplaceLeadingTrailingCleanedSpans(leadingText, trailingText);
		}

		internal override int GetCleanedHashCode()
		{
			return Source.GetCleanedHashCode_Ordinal();
		}

		/// <summary>
		/// Compares only the cleaned text ordinally; LiteralNull and LiteralString override this
		/// with their own type test and comparison.
		/// </summary>
		internal override bool CleanedEquals(ExpressionNode other)
		{
			return other is LiteralNode node
			       && Source.CleanedEquals(node.Source, StringComparison.Ordinal);
		}
	}
}
