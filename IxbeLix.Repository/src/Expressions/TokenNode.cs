using System;
using System.Globalization;
using System.Text;
using IxbeLix.Common.Exceptions;
using System.ComponentModel;

namespace IxbeLix.Repository.Expressions
{
	/// <summary>
	/// Represents a rule expression snippet substitution literal
	/// </summary>
	/// <remarks>
	/// <b>Example: </b>"<c>$< Expression Snippet >$</c>"
	/// </remarks>
	[Serializable]
	public sealed class TokenNode : ExpressionNode, INameNode
	{
        private CleanedSpan _source;
		private readonly Lazy<string> _name;

		// Contructors
        internal TokenNode(CleanedSpan source)
        {
            _source = source;
            // The lambda captures the constructor argument, so Name stays fixed even after
            // ReplaceLeadingTrailingText swaps _source.
            _name = new Lazy<string>(() => source.CleanedValue);
        }

		/// <summary>
		/// Gets the name of the Rule Expression Snippet
		/// </summary>
		public string Name
		{
			get { return _name.Value; }
		}

        /// <summary>
        /// Gets the source
        /// </summary>
        internal CleanedSpan Source
        {
            get { return _source; }
        }

        public override string BuildNodeExpression()
        {
            // The raw source is returned as is, so the culture argument has no effect.
            return _source.Value;
        }

        public override string BuildNodeExpression(CultureInfo cultureInfo)
        {
            return _source.Value;
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void BuildNodeExpression(ref StringBuilder builder, ref CultureState cultureState)
        {
            _source.AppendValue(builder);
        }

        internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
        {
            // The cleaned span excludes the dollar delimiters, so they are written back here.
            builder.Append('$');
            _source.AppendCleanedValue(builder);
            builder.Append('$');
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string SimpleMatchKey
        {
            get { return "TokenNode"; }
        }

		/// <summary>
		/// Gets this instance of ExpressionNodeType
		/// </summary>
		public override ExpressionNodeType NodeType 
		{ 
			get { return ExpressionNodeType.Token; } 
		}

		/// <summary>
		/// Evaluates current instance of TokenNode against an object for sort order.
		/// </summary>
		public override int CompareTo(object obj)
		{
			if (obj == null) return 1;
			if ((!(obj is TokenNode))) 
				return string.CompareOrdinal(GetType().Name, obj.GetType().Name);

			var node2 = (TokenNode) obj;
            return _source.CompareTo(node2._source, StringComparison.Ordinal);
		}

        internal override CleanedSpan LeadingText
        {
            get { return _source.CleanedLeadingSpan; }
        }

        internal override CleanedSpan TrailingText
        {
            get { return _source.CleanedTrailingSpan; }
        }

        internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
        {
            // The span is widened by one character on each side to take in the two delimiters, so
            // the new text is placed outside them.
            var fullSource = _source.Substring(_source.CleanedStartIndex - 1, _source.CleanedLength + 2);
            fullSource = fullSource.ReplaceLeadingTrailingCleanedSpans(leadingText, trailingText);
            // The start of the name is found again after the first dollar sign in the rebuilt
            // source, since new leading text shifts its position.
            var attributePosion = fullSource.Source.IndexOf('$') + 1;
            _source = fullSource.Substring(attributePosion, _source.CleanedLength, fullSource.StartIndex, fullSource.EndIndex);
        }

        internal override int GetCleanedHashCode()
        {
            // Multiplication binds tighter than XOR, so this is 4644 ^ (hash * 129) ^ 36; the
            // constants set token hashes apart from plain name hashes.
            return 4644 ^ _source.GetCleanedHashCode_Ordinal() * 129 ^ 36;
        }

        internal override bool CleanedEquals(ExpressionNode other)
        {
            TokenNode otherToken = other as TokenNode;
            return otherToken != null && _source.CleanedEquals(otherToken._source, StringComparison.Ordinal);
        }

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			// Hash and equality use only the name, matching CheckNonNullEquality, so tokens with
			// different surrounding text are equal.
			return Name.GetHashCode();
		}

        private static bool CheckNonNullEquality(TokenNode node1, TokenNode node2)
        {
            return (node1.Name == node2.Name);
        }

        /// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">the object to compare</param>
		/// <returns>true if the objects are equal, false otherwise</returns>
		public override bool Equals(object obj)
		{
            if (obj == null)
                return false;
            if (!(obj is TokenNode))
                return false;
            return CheckNonNullEquality(this, (TokenNode)obj);
		}

		/// <summary>
		/// Checks if two TokenNode objects are equal
		/// </summary>
		/// <param name="node1">the first node</param>
		/// <param name="node2">the second node</param>
		/// <returns>true if the nodes are equal, false otherwise</returns>
		public static bool operator ==(TokenNode node1, TokenNode node2)
		{
            if ((object)node2 == null)
                return (object)node1 == null;
            if ((object)node1 == null)
                return false;
            return CheckNonNullEquality(node1, node2);
		}

		/// <summary>
		/// Checks if two TokenNode objects are not equal
		/// </summary>
		/// <param name="node1">the first node</param>
		/// <param name="node2">the second node</param>
		/// <returns>true if the nodes are inequal, false otherwise</returns>
		public static bool operator !=(TokenNode node1, TokenNode node2)
		{
			return !(node1 == node2);
		}
	}
}
