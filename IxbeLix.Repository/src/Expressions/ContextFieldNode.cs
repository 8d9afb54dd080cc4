using System;
using System.Globalization;
using System.Text;
using System.ComponentModel;

namespace IxbeLix.Repository.Expressions
{
	/// <summary>
	/// Represents the name of a field used in a rule expression and can stack with other ContextFieldNodes
	/// </summary>
	/// <remarks>
	/// ContextFieldNode appears as type ExpressionNodeType.ContextField
	/// 
	/// Example: ctx.ContextField1.ContextField2
	///   ContextField2 has a context of ContextField1 while ContextField1 has a context of 'ctx'
	///		ctx.ContextField1 is a type of ContextFieldNode
	///		(ctx.ContextField1).ContextField2 is a type of ContextFieldNode with ContextField2 as the inner field and
	///			ContextField1 as the inner context
	///   ctx is the global object
	///   
	///   With this kind of stacking, "ctx.ContextField1.ContextField2" and "ctx.ContextField1.ContextField1" are equivalent
	/// </remarks>
	[Serializable][Obsolete("Context is handled implicitly by FunctionNode and FieldNode")]
	public sealed class ContextFieldNode : CompositeNode, IContextNode
	{
		private ExpressionNode _context;
		private ExpressionNode _field;

		internal ContextFieldNode(ExpressionNode contextNode, ExpressionNode fieldNode)
		{
			// Both parts must be non-null; the parent links are set without a check.
			_context = contextNode;
			_context.Parent = this;

			_field = fieldNode;
			_field.Parent = this;
		}

		/// <summary>
		/// Context of the field
		/// </summary>
		/// <remarks>
		/// <b>Example: </b>"<c>Order.RequestedShipDate</c>"
		/// <para>
		///   In this example RequestedShipDate is the field, and Order is its context.
		///   Order could also be a context field node with its own context.
		/// </para>
		/// </remarks>
		public ExpressionNode Context
		{
			get { return _context; }
		}

		/// <summary>
		/// Field contained within the context
		/// </summary>
		/// <remarks>
		/// <b>Example: </b>"<c>Order.RequestedShipDate</c>"
		/// <para>
		///   In this example RequestedShipDate is the field, and Order is its context.
		///   This is valid in the opposite direction as well: RequestedShipDate.Order
		/// </para>
		/// </remarks>
		public ExpressionNode Field
		{
			get { return _field; }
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
            // Nothing is written when there is no context, including the field.
            if (_context != null)
            {
                _context.BuildNodeExpression(ref builder, ref cultureState);
                builder.Append('.');
                _field.BuildNodeExpression(ref builder, ref cultureState);
            }
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string SimpleMatchKey
        {
            get 
            {
                // The key comes from the context, not the field, so nodes that differ only in the
                // field share a key.
                if (Context == null) return string.Empty;
                return Context.SimpleMatchKey;
            }
        }

        /// <summary>
        /// Gets the ExpressionNodeType for this instance
        /// </summary>
        public override ExpressionNodeType NodeType
        {
            get { return ExpressionNodeType.ContextField; }
        }

        /// <summary>
        /// Evaluates current instance of ContextFieldNode against an object for sort order.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj == null) 
                return 1;
            if (!(obj is ContextFieldNode)) 
                return string.CompareOrdinal(GetType().Name, obj.GetType().Name);

            ContextFieldNode node2 = (ContextFieldNode)obj;
            // Field is compared before context, the reverse of the name-then-context order used by
            // the other node types.
            int fieldCompare = ExpressionNode.Compare(_field, node2._field);
            if (fieldCompare != 0) 
                return fieldCompare;
            return ExpressionNode.Compare(_context, node2.Context);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        public override int GetHashCode()
        {
            // Both parts must be non-null here, unlike in BuildNodeExpression, which allows a null
            // context.
            return _context.GetHashCode() ^ _field.GetHashCode();
        }

        private static bool CheckNonNullEquality(ContextFieldNode node1, ContextFieldNode node2)
        {
            if (node1.Context != node2.Context)
                return false;
            return (node1.Field == node2.Field);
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
            if (!(obj is ContextFieldNode))
                return false;
            return CheckNonNullEquality(this, (ContextFieldNode)obj);
        }

        /// <summary>
        /// Checks if two ContextFieldNode objects are equal
        /// </summary>
        /// <param name="node1">the first node</param>
        /// <param name="node2">the second node</param>
        /// <returns>true if the nodes are equal, false otherwise</returns>
        public static bool operator ==(ContextFieldNode node1, ContextFieldNode node2)
        {
            if ((object)node2 == null)
                return (object)node1 == null;
            if ((object)node1 == null)
                return false;
            return CheckNonNullEquality(node1, node2);
        }

        /// <summary>
        /// Checks if two ContextFieldNode objects are not equal
        /// </summary>
        /// <param name="node1">the first node</param>
        /// <param name="node2">the second node</param>
        /// <returns>true if the nodes are inequal, false otherwise</returns>
        public static bool operator !=(ContextFieldNode node1, ContextFieldNode node2)
        {
            return !(node1 == node2);
        }

        internal override bool ReplaceChild(ExpressionNode child, ExpressionNode replacement)
        {
            if (this._context == child)
            {
                this._context.Parent = null;
                this._context = replacement;
                // A null replacement would throw here after the old child was detached, so callers
                // must pass a node.
                _context.Parent = this;
                return true;
            }
            else if (this._field == child)
            {
                this._field.Parent = null;
                this._field = replacement;
                _field.Parent = this;
                return true;
            }
            return false;
        }

        internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
        {
            // This obsolete node has no cleaned form or spans; ToString on it will throw.
            throw new NotSupportedException();
        }

        internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
        {
            throw new NotSupportedException();
        }

        internal override int GetCleanedHashCode()
        {
            throw new NotSupportedException();
        }

        internal override bool CleanedEquals(ExpressionNode other)
        {
            throw new NotSupportedException();
        }
    }
}
