using System;
using System.Reflection;
using System.Globalization;
using System.Text;
using System.ComponentModel;

namespace IxbeLix.Repository.Expressions
{
	/// <summary>
	/// Represents the attribution of a particular entity, array, or variable used in a rule expression
	/// </summary>
	/// <remarks>
	/// <b>Example: </b>"<c>Order.ShippingCity</c>"
	/// <para>In the above example, 'Order' is the context of the '.' operator and ShippingCity is the attribute being referenced.
	///   ShippingCity is not a field on Order, but rather the attribution node.</para>
	/// </remarks>
	[Serializable][Obfuscation(Feature="SmartAssembly: conditional property weaving", Exclude=true)]
	internal class DeprecatedAttributeNode : CompositeNode
	{
        /// <summary>
        /// The name is derived from the name span only on first read, so later changes to
        /// _nameSource do not alter it.
        /// </summary>
        private readonly Lazy<string> _attributeName;
        private CleanedSpan _attributeSource;
        private CleanedSpan _nameSource;
        private ExpressionNode _context;

        internal DeprecatedAttributeNode(CleanedSpan attributeSource, CleanedSpan nameSource)
        {
            _attributeSource = attributeSource;
            _nameSource = nameSource;
            // The lambda captures the constructor argument, not the field, so replacing
            // _nameSource in ReplaceLeadingTrailingText never changes AttributeName.
            _attributeName = new Lazy<string>(() => PrependGet(nameSource));
        }

        internal DeprecatedAttributeNode(CleanedSpan attributeSource, CleanedSpan nameSource, ExpressionNode context)
            : this(attributeSource, nameSource)
        {
			_context = context;
			// No null check here, so this overload requires a non-null context; pass null through
			// the two-argument constructor instead.
			_context.Parent = this;
		}

		/// <summary>
		/// Gets the attribution signifier
		/// </summary>
		[Obfuscation(Feature = "SmartAssembly: conditional property weaving", Exclude = true)]
		public string AttributeName
		{
			get { return _attributeName.Value; }
		}

		/// <summary>
		/// Gets the context of the attribution, i.e. the Entity, Array, or Variable.
		/// </summary>
		[Obfuscation(Feature = "SmartAssembly: conditional property weaving", Exclude = true)]
		public ExpressionNode Context
		{
			get { return _context; }
		}

        public override string BuildNodeExpression()
        {
            return BuildNodeExpression(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Reconstructs the expression at this node level into a syntactically valid rules expression such that it can be reparsed and generate an equivalent ParseTree.
        /// </summary>
        /// <returns>An expression string that is equivalent for the current culture.</returns>
        public override string BuildNodeExpression(CultureInfo cultureInfo)
        {
            StringBuilder builder = new StringBuilder(ExpressionNode.AverageExpressionStringCapacity);
            CultureState cultureState = new CultureState(cultureInfo);
            BuildNodeExpression(ref builder, ref cultureState);
            return builder.ToString();
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void BuildNodeExpression(ref StringBuilder builder, ref CultureState cultureState)
        {
	        // Context text comes first because the node's leading text lives on the context when
	        // one is present; the raw spans keep their surrounding whitespace and comments.
	        if (_context != null) _context.BuildNodeExpression(ref builder, ref cultureState);
            _attributeSource.AppendValue(builder);
            _nameSource.AppendValue(builder);
        }

        internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
        {
            if (_context != null) _context.BuildCleanedNodeExpression(builder, cultureState);
            _attributeSource.AppendCleanedValue(builder);
            _nameSource.AppendCleanedValue(builder);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string SimpleMatchKey
        {
            // Only the derived name goes into the key, so two attributes with different contexts
            // share one match key.
            get { return string.Format("Attribute:{0}", AttributeName); }
        }

        /// <summary>
        /// Gets the ExpressionNodeType for this instantiation of an DeprecatedAttributeNode
        /// </summary>
        public override ExpressionNodeType NodeType
        {
            get { return ExpressionNodeType.Attribute; }
        }

        /// <summary>
        /// Evaluates current instance of DeprecatedAttributeNode against an object for sort order.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj == null) 
                return 1;
            if (!(obj is DeprecatedAttributeNode)) 
                return string.CompareOrdinal(GetType().Name, obj.GetType().Name);

            DeprecatedAttributeNode node2 = (DeprecatedAttributeNode)obj;
            // This uses culture-sensitive string comparison, unlike the ordinal comparison used
            // for FieldNode names.
            int attributeNameCompare = _attributeName.Value.CompareTo(node2._attributeName.Value);
            if (attributeNameCompare != 0) 
                return attributeNameCompare;
            // Ties on name fall back to the context, with a null context sorting before any
            // non-null one.
            return ExpressionNode.Compare(_context, node2.Context);
        }

        internal override CleanedSpan LeadingText
        {
            get 
            {
                // Leading text belongs to the leftmost piece of source: the context when present,
                // otherwise the attribute signifier.
                if (_context != null)
                {
                    return _context.LeadingText;
                }
                return _attributeSource.CleanedLeadingSpan;
            }
        }

        internal override CleanedSpan TrailingText
        {
            get 
            {
                return _nameSource.CleanedTrailingSpan;
            }
        }

        internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
        {
            if (_context != null)
            {
                // The context takes only the leading text; the trailing text always goes on the
                // name span, which is the rightmost piece.
                _context.ReplaceLeadingTrailingText(leadingText, CleanedSpan.Empty);
            }
            else
            {
                // In the case where _context is null, the leading text belongs to _attributeSource.
                _attributeSource = _attributeSource.ReplaceLeadingTrailingCleanedSpans(leadingText, CleanedSpan.Empty);
            }
            _nameSource = _nameSource.ReplaceLeadingTrailingCleanedSpans(CleanedSpan.Empty, trailingText);
        }

        internal override int GetCleanedHashCode()
        {
            // Cleaned hashing and equality are not available for this obsolete node type; callers
            // that use them on a tree containing one will throw.
            throw new NotSupportedException();
        }

        internal override bool CleanedEquals(ExpressionNode other)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        public override int GetHashCode()
        {
            if (_context != null)
            {
                // XOR with the context hash keeps equal nodes hashing alike, since Equals also
                // compares the context.
                return _attributeName.Value.GetHashCode() ^ _context.GetHashCode();
            }
            return _attributeName.Value.GetHashCode();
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
            if (!(obj is DeprecatedAttributeNode))
                return false;
            return CheckNonNullEquality(this, (DeprecatedAttributeNode)obj);
        }

        /// <summary>
        /// Checks if two DeprecatedAttributeNode objects are equal
        /// </summary>
        /// <param name="node1">the first node</param>
        /// <param name="node2">the second node</param>
        /// <returns>true if the nodes are equal, false otherwise</returns>
        public static bool operator ==(DeprecatedAttributeNode node1, DeprecatedAttributeNode node2)
        {
            if ((object)node2 == null)
                return (object)node1 == null;
            if ((object)node1 == null)
                return false;
            return CheckNonNullEquality(node1, node2);
        }

        /// <summary>
        /// Checks if two DeprecatedAttributeNode objects are not equal
        /// </summary>
        /// <param name="node1">the first node</param>
        /// <param name="node2">the second node</param>
        /// <returns>true if the nodes are inequal, false otherwise</returns>
        public static bool operator !=(DeprecatedAttributeNode node1, DeprecatedAttributeNode node2)
        {
            return !(node1 == node2);
        }

        private static bool CheckNonNullEquality(DeprecatedAttributeNode node1, DeprecatedAttributeNode node2)
        {
            if (node1.AttributeName != node2.AttributeName)
              return false;
            // This uses ExpressionNode reference equality unless the static type has its own
            // operator, so contexts are compared as the base type here.
            return (node1.Context == node2.Context);
        }

        internal override bool ReplaceChild(ExpressionNode child, ExpressionNode replacement)
        {

            // Only the context is replaceable; any other child is refused.
            if (_context != child)
                return false;

            if (_context != null)
            {
                _context.Parent = null;
                // When the context is removed, its leading text moves onto the attribute signifier
                // so surrounding text is not lost.
                if (replacement == null)
                    _attributeSource = _attributeSource.ReplaceLeadingTrailingCleanedSpans(_context.LeadingText, _attributeSource.CleanedTrailingSpan);
                else
                    replacement.ReplaceLeadingTrailingText(_context.LeadingText, _context.TrailingText);
            }
            else if (replacement != null)
            {
                // When a context is added where none existed, the signifier's leading text moves
                // onto the new context, which is now the leftmost piece.
                replacement.ReplaceLeadingTrailingText(_attributeSource.CleanedLeadingSpan, replacement.TrailingText);
                _attributeSource = _attributeSource.ReplaceLeadingTrailingCleanedSpans(CleanedSpan.Empty, _attributeSource.CleanedTrailingSpan);
            }

            // Parent links are cleared on the old child above and set on the new one below so each
            // node has exactly one owner.
            _context = replacement;

            // Now we need to be honest with the node that we we've got.
            if (_context != null)
                _context.Parent = this;
            return true;
        }

        private string PrependGet(CleanedSpan attributeName)
        {
            // For example "count" becomes "Count", "invalid" becomes "IsInvalid" and "name"
            // becomes "GetName"; the checks ignore case.
            if (attributeName.Equals("count", StringComparison.OrdinalIgnoreCase)) 
                return MakeFirstUpper(attributeName.CleanedValue);

            if (attributeName.Equals("invalid", StringComparison.OrdinalIgnoreCase)) 
                return "IsInvalid";

            return "Get" + MakeFirstUpper(attributeName.CleanedValue);
        }

        private string MakeFirstUpper(string attributeName)
        {
            // Single characters and the empty string go through ToUpper, which uses the current
            // culture.
            if (attributeName.Length <= 1) 
                return attributeName.ToUpper();

            char[] nameChars = attributeName.ToCharArray();
            // Only the first character is raised; the rest keep their case, so "shippingCity"
            // gives "ShippingCity".
            nameChars[0] = char.ToUpper(nameChars[0]);
            return new string(nameChars);
        }
	}
}
