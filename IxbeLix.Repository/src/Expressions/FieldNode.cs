using System;
using System.Globalization;
using System.Text;
using System.ComponentModel;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Expressions
{
	/// <summary>
	/// Represents the name of a field (access to a value) used in a rule expression
	/// </summary>
	/// <remarks>
	/// FieldNode appears as type ExpressionNodeType.Field
	/// </remarks>
	[Serializable]
	public sealed class FieldNode : CompositeNode, INameNode, IContextNode
	{
		private CleanedSpan _nameSource;
		private ExpressionNode _context;
		private Lazy<string> _name;

		// Constructor overloads
		internal FieldNode(string name)
            : this(new CleanedSpan(name), null)
		{
		}

		internal FieldNode(CleanedSpan nameSource, ExpressionNode context)
		{
            _nameSource = nameSource;
            // The lambda reads the field, so Name follows later changes to _nameSource.
            _name = new Lazy<string>(() => _nameSource.CleanedValue);
            if (context != null)
            {
                _context = context;
                _context.Parent = this;
            }
		}

		/// <summary>
		/// Context of the field
		/// </summary>
		/// <remarks>
		/// <b>Example: </b>"<c>Order.RequestedShipDate</c>"
		/// <para>
		///   In this example RequestedShipDate is the field, and Order is its context.
		///   Order could also be a ContextField with its own context.
		/// </para>
		/// </remarks>
		public ExpressionNode Context
		{
			get { return _context; }
		}

		/// <summary>
		/// Gets or sets the Field's name
		/// </summary>
		public string Name
		{
            get { return _name.Value; }
            set 
            {
                // The setter swaps only the cleaned value, keeping the surrounding text, and
                // resets the cache so the new name is read.
                _nameSource = _nameSource.ReplaceCleanedValue(value);
                _name = new Lazy<string>(() => _nameSource.CleanedValue);
            }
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
	        if (_context != null)
	        {
		        _context.BuildNodeExpression(ref builder, ref cultureState);
		        // The dot is added by this node and is not part of either span.
		        builder.Append('.');
	        }
            _nameSource.AppendValue(builder);
        }

        internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
        {
            if (_context != null)
            {
                _context.BuildCleanedNodeExpression(builder, cultureState);
                builder.Append('.');
            }
            _nameSource.AppendCleanedValue(builder);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string SimpleMatchKey
        {
            get { return Name; }
        }

        /// <summary>
        /// Gets the node type: ExpressionNodeType.Field
        /// </summary>
        public override ExpressionNodeType NodeType
        {
            get { return ExpressionNodeType.Field; }
        }

        /// <summary>
        /// Evaluates current instance of FieldNode against an object for sort order.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj == null) 
                return 1;
            if (!(obj is FieldNode)) 
                return string.CompareOrdinal(GetType().Name, obj.GetType().Name);

            FieldNode node2 = (FieldNode)obj;
            // Names sort ordinally, so case counts; ties fall back to the context with null first.
            int nameCompare = string.CompareOrdinal(Name, node2.Name);
            if (nameCompare != 0) 
                return nameCompare;
            return ExpressionNode.Compare(_context, node2.Context);
        }

        internal override CleanedSpan LeadingText
        {
            get 
            {
                if (_context != null)
                {
                    return _context.LeadingText;
                }
                return _nameSource.CleanedLeadingSpan;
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
                // The context takes the leading text since it starts the expression; the name
                // keeps the trailing text.
                _context.ReplaceLeadingTrailingText(leadingText, CleanedSpan.Empty);
                _nameSource = _nameSource.ReplaceLeadingTrailingCleanedSpans(CleanedSpan.Empty, trailingText);
            }
            else
            {
                _nameSource = _nameSource.ReplaceLeadingTrailingCleanedSpans(leadingText, trailingText);
            }
        }

        internal override int GetCleanedHashCode()
        {
            int nameHash = _nameSource.GetCleanedHashCode_Ordinal();
            if (_context != null)
            {
                // The persistable combine is used so the cleaned hash stays the same across runs,
                // unlike string.GetHashCode.
                return HashCodeUtility.CombinePersistableHashCode(nameHash, _context.GetCleanedHashCode());
            }
            return nameHash;
        }

        internal override bool CleanedEquals(ExpressionNode other)
        {
            FieldNode otherField = other as FieldNode;
            if (otherField != null)
            {
                if (_context != null)
                {
                    // Context comparison recurses through CleanedEquals, so a context of a type
                    // that does not support it will throw.
                    return _nameSource.CleanedEquals(otherField._nameSource, StringComparison.Ordinal) && 
                        _context.CleanedEquals(otherField.Context);
                }
                else
                {
                    // A node without context only equals another node without context.
                    return otherField._context == null && _nameSource.CleanedEquals(otherField._nameSource, StringComparison.Ordinal);
                }
            }

            return false;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Name.GetHashCode();
            if (_context != null)
                hash = hash ^ _context.GetHashCode();
            return hash;
        }

        private static bool CheckNonNullEquality(FieldNode node1, FieldNode node2)
        {
            if (node1.Name != node2.Name)
              return false;
            return (node1.Context == node2.Context);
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
            if (!(obj is FieldNode))
                return false;
            return CheckNonNullEquality(this, (FieldNode)obj);
        }

        /// <summary>
        /// Checks if two FieldNode objects are equal
        /// </summary>
        /// <param name="node1">the first node</param>
        /// <param name="node2">the second node</param>
        /// <returns>true if the objects are equal, false otherwise</returns>
        public static bool operator ==(FieldNode node1, FieldNode node2)
        {
            if ((object)node2 == null)
                return (object)node1 == null;
            if ((object)node1 == null)
                return false;
            return CheckNonNullEquality(node1, node2);
        }

        /// <summary>
        /// Checks if two FieldNode objects are not equal
        /// </summary>
        /// <param name="node1">the first node</param>
        /// <param name="node2">the second node</param>
        /// <returns>true if the nodes are inequal, false otherwise</returns>
        public static bool operator !=(FieldNode node1, FieldNode node2)
        {
            return !(node1 == node2);
        }

        internal override bool ReplaceChild(ExpressionNode child, ExpressionNode replacement)
        {
            if (_context != child)
                return false;

            if (_context != null)
            {
                _context.Parent = null;
                // When the context is removed, its leading text moves onto the name so surrounding
                // text is not lost.
                if (replacement == null) 
                    _nameSource = _nameSource.ReplaceLeadingTrailingCleanedSpans(_context.LeadingText, _nameSource.CleanedTrailingSpan);
                else
                    replacement.ReplaceLeadingTrailingText(_context.LeadingText, _context.TrailingText);
            }
            else if (replacement != null)
            {
                // When a context is added, the name's leading text moves onto the new context,
                // which is now the leftmost piece.
                replacement.ReplaceLeadingTrailingText(_nameSource.CleanedLeadingSpan, replacement.TrailingText);
                _nameSource = _nameSource.ReplaceLeadingTrailingCleanedSpans(CleanedSpan.Empty, _nameSource.CleanedTrailingSpan);
             }
            _context = replacement;

            // Now we need to be honest with the node that we we've got.
            if (_context != null)
                _context.Parent = this;
            return true;
        }
	}
}
