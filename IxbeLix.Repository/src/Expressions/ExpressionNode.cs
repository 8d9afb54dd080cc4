using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using System.ComponentModel;

namespace IxbeLix.Repository.Expressions
{
	/// <summary>
	/// Base class for all nodes in a rule expression
	/// </summary>
	/// <seealso cref="CompositeNode"/>
	[Serializable]
	public abstract class ExpressionNode : System.IComparable
	{
		#region Fields

		// Parent node of this node
		private CompositeNode _parent;

		#endregion

		#region Methods

        /// <summary>
        /// Reconstructs the expression at this node level into a syntactically valid rules expression such that it can be reparsed and generate an equivalent ParseTree.
        /// </summary>
        /// <returns>An expression string that is equivalent for the current culture.</returns>
        public abstract string BuildNodeExpression();

        /// <summary>
        /// Reconstructs the expression at this node level into a syntactically valid rules expression such that it can be reparsed and generate an equivalent ParseTree.
        /// </summary>
        /// <returns>An expression string that is equivalent for the specified culture.</returns>
        public abstract string BuildNodeExpression(CultureInfo cultureInfo);

        /// <exclude />
        [Obfuscation(Feature = "SmartAssembly: conditional property weaving", Exclude = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract void BuildNodeExpression(ref StringBuilder builder, ref CultureState cultureState);

        internal abstract void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState);

        /// <exclude />
        [Obfuscation(Feature = "SmartAssembly: conditional property weaving", Exclude = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract string SimpleMatchKey { get;}

        /// <summary>
        /// Gets the ParserNode type for the current expression node.
        /// </summary>
        /// <value>the ParserNode type</value>
        public abstract ExpressionNodeType NodeType { get;}

        /// <summary>
        /// Evaluates current instance of ExpressionNode against an object for sort order.
        /// </summary>
        /// <param name="obj">Another node</param>
        public abstract int CompareTo(object obj);

        internal abstract void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText);

        internal abstract int GetCleanedHashCode();

        internal abstract bool CleanedEquals(ExpressionNode other);

        /// <summary>
        /// Returns a System.String that represents the current ExpressionNode.
        /// </summary>
        public override string ToString()
        {
            // The default string is the cleaned form, without the extraneous source text kept on
            // the spans.
            return ToString(false);
        }

        internal string ToTrimmedString()
        {
            return ToString(false);
        }

        internal string ToFullString()
        {
            return ToString(true);
        }

        /// <summary>
        /// With includeExtraneousText the raw spans are written as parsed; otherwise the cleaned
        /// form is written, which some node types do not support and will throw.
        /// </summary>
        private string ToString(bool includeExtraneousText)
        {
            CultureState cultureState = new CultureState(CultureInfo.CurrentCulture);
            StringBuilder builder = new StringBuilder(AverageExpressionStringCapacity);
            if (includeExtraneousText)
                BuildNodeExpression(ref builder, ref cultureState);
            else
                BuildCleanedNodeExpression(builder, cultureState);
            return builder.ToString();
        }

        /// <summary>
        /// Compares two objects
        /// </summary>
        /// <param name="node1">First object</param>
        /// <param name="node2">Second object</param>
        public static int Compare(ExpressionNode node1, ExpressionNode node2)
        {
            // Nulls sort first: null against null is 0, null against a node is -1.
            if (node1 == null)
                return node2 == null ? 0 : -1;
            return node2 == null ? 1 : node1.CompareTo(node2);
        }

		#endregion

		#region Properties

        /// <summary>
        /// Determines if the expression found in the current node is considered a complex expression or a simple expression.
        /// </summary>
        /// <value>true if the node's expression is complex</value>
        public virtual bool IsComplex
        {
            get { return false; }
        }

        /// <summary>
        /// Determines if the expression found in the current node is a literal value.
        /// </summary>
        /// <value>true if the node's expression is a literal value</value>
        [Obfuscation(Feature = "SmartAssembly: conditional property weaving", Exclude = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsLiteral
        {
            get
            {
                var currentNodeType = NodeType;
                if (currentNodeType == ExpressionNodeType.LiteralNull ||
                    currentNodeType == ExpressionNodeType.LiteralString ||
                    currentNodeType == ExpressionNodeType.LiteralInteger ||
                    currentNodeType == ExpressionNodeType.LiteralDecimal ||
                    currentNodeType == ExpressionNodeType.LiteralBoolean ||
                    currentNodeType == ExpressionNodeType.LiteralDateTime ||
                    currentNodeType == ExpressionNodeType.LiteralDate)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Determines if the expression found in the current node is a Field node.
        /// </summary>
        /// <value>true if the node's expression is a Field node</value>
        [Obfuscation(Feature = "SmartAssembly: conditional property weaving", Exclude = true)]
        internal bool IsField
        {
            get
            {
                var currentNodeType = NodeType;
                if (currentNodeType == ExpressionNodeType.ContextField ||
                    currentNodeType == ExpressionNodeType.Field)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Indicates the node's parent
        /// </summary>
        [XmlIgnore]
        public CompositeNode Parent 
        {
            get { return _parent; }
            internal set { _parent = value; }
        }

        /// <summary>
        /// Replaces the current node we are inside of with another ExpressionNode.
        /// </summary>
        /// <param name="substituteNode">The node to use as a replacement</param>
        public bool ReplaceWith(ExpressionNode substituteNode)
        {
            // A root node has no parent and cannot be replaced; this returns false rather than
            // throwing.
            if (_parent == null)
                return false;
            return _parent.ReplaceChild(this, substituteNode);
        }

        #endregion

		#region Collectors

		/// <summary>
		/// Collects all nodes of the specified generic type, and places them into a container of that specified type.
		/// </summary>
		/// <typeparam name="T">Type of ExpressionNode to collect</typeparam>
		/// <param name="node">Expression Node to start with</param>
		/// <param name="nodes">Container to place all nodes of the specified type</param>
		public static void CollectNodes<T>(ExpressionNode node, List<T> nodes) where T : ExpressionNode 
		{
			// Null children are allowed so callers can pass optional subtrees such as a missing
			// context directly.
			if (node == null) return;

			// The node itself is added before its children, so results come out in pre-order.
			if (node is T) nodes.Add((T) node);

			// Collect based on node type
			switch (node.NodeType)
			{
				// Only these node types are walked into; attribute, context-field and other
				// composite types are collected themselves but their children are not searched.
				case ExpressionNodeType.Function:
					var functionNode = (FunctionNode)node;
					CollectNodes<T>(functionNode.Arguments, nodes);
					// Arguments are visited before the context, so result order does not follow
					// the text order of the expression.
					CollectNodes<T>(functionNode.Context, nodes);
					break;
				case ExpressionNodeType.ArgumentList:
					var argumentNode = (ArgumentListNode)node;
					for (var i = 0; i < argumentNode.Count; i++)
					{
						CollectNodes<T>(argumentNode[i], nodes);
					}
					break;
				case ExpressionNodeType.Operator:
					var operatorNode = (OperatorNode)node;
					CollectNodes<T>(operatorNode.LeftNode, nodes);
					CollectNodes<T>(operatorNode.RightNode, nodes);
					break;
				case ExpressionNodeType.UnaryOperator:
					var unaryNode = (UnaryOperatorNode)node;
					CollectNodes<T>(unaryNode.Node, nodes);
					break;
				case ExpressionNodeType.Field:
					var fieldNode = (FieldNode)node;
					CollectNodes<T>(fieldNode.Context, nodes);
					break;
			}
		}

		#endregion

		#region XML

		internal void WriteXml(XmlWriter writer)
		{
			switch (NodeType)
			{
				case ExpressionNodeType.Function:
					// Element names come from the enum names, so renaming an ExpressionNodeType
					// member changes the XML written.
					writer.WriteStartElement(NodeType.ToString());
					var functionNode = (FunctionNode) this;
					writer.WriteAttributeString("Name", functionNode.Name);
					if (functionNode.Context != null)
					{
						writer.WriteStartElement("Context");
						functionNode.Context.WriteXml(writer);
						writer.WriteEndElement();
					}

					if (functionNode.Arguments != null) 
						functionNode.Arguments.WriteXml(writer);

					writer.WriteEndElement();
					break;

				case ExpressionNodeType.ArgumentList:
					writer.WriteStartElement(NodeType.ToString());
					var argsNode = (ArgumentListNode) this;
					for (var i = 0; i < argsNode.Count; i++)
					{
						// Argument names are written as attributes Name0, Name1 and so on, keyed
						// by position; unnamed arguments are skipped, so the numbers may have
						// gaps.
						var memberName = argsNode.MemberNames[i];
						if (memberName != null && memberName.Length > 0)
						{
							writer.WriteAttributeString("Name" + i, memberName);
						}
					}
					// All attributes must be written before any child element, hence the second
					// loop.
					for (var i = 0; i < argsNode.Count; i++)
					{
						argsNode[i].WriteXml(writer);
					}
					writer.WriteEndElement();
					break;

				case ExpressionNodeType.Operator:
					writer.WriteStartElement(NodeType.ToString());
					var operatorNode = (OperatorNode) this;
					writer.WriteAttributeString("Name", operatorNode.Name);
					// Syntax is written only when it differs from the name, so a reader should
					// treat a missing Syntax as equal to Name.
					if (operatorNode.Syntax != operatorNode.Name)
					{
						writer.WriteAttributeString("Syntax", operatorNode.Syntax);
					}
					if (operatorNode.LeftNode != null) 
						operatorNode.LeftNode.WriteXml(writer);
					if (operatorNode.RightNode != null)
						operatorNode.RightNode.WriteXml(writer);
					writer.WriteEndElement();
					break;

				case ExpressionNodeType.UnaryOperator:
					writer.WriteStartElement(NodeType.ToString());
					var unaryOperatorNode = (UnaryOperatorNode) this;
					writer.WriteAttributeString("Name", unaryOperatorNode.Name);
					if (unaryOperatorNode.Syntax != unaryOperatorNode.Name)
					{
						writer.WriteAttributeString("Syntax", unaryOperatorNode.Syntax);
					}
					if (unaryOperatorNode.Node != null)
						unaryOperatorNode.Node.WriteXml(writer);
					writer.WriteEndElement();
					break;

				case ExpressionNodeType.Field:
					writer.WriteStartElement(NodeType.ToString());
					var fieldNode = (FieldNode) this;
					writer.WriteAttributeString("Name", fieldNode.Name);
					if (fieldNode.Context != null)
					{
						writer.WriteStartElement("Context");
						fieldNode.Context.WriteXml(writer);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
					break;

                case ExpressionNodeType.LiteralBoolean:
                case ExpressionNodeType.LiteralDateTime:
                case ExpressionNodeType.LiteralDecimal:
                case ExpressionNodeType.LiteralInteger:
                case ExpressionNodeType.LiteralNull:
                case ExpressionNodeType.LiteralString:
                case ExpressionNodeType.LiteralDate:
					// All literal kinds share one element and are told apart by the DataType
					// attribute.
					writer.WriteStartElement("Literal");
					var literalNode = (LiteralNode) this;
					writer.WriteAttributeString("DataType", literalNode.DataType.ToString());
					writer.WriteValue(literalNode.LiteralStringValue);
					writer.WriteEndElement();
					break;

				case ExpressionNodeType.Empty:
					writer.WriteStartElement(NodeType.ToString());
					writer.WriteEndElement();
					break;

				case ExpressionNodeType.Token:
					writer.WriteStartElement(NodeType.ToString());
					var tokenNode = (TokenNode) this;
					writer.WriteAttributeString("Name", tokenNode.Name);
					writer.WriteEndElement();
					break;

                // Older node types cannot be written as XML; a tree containing them makes the
                // whole write fail.
                case ExpressionNodeType.Attribute:
                case ExpressionNodeType.OperationFragment:
                case ExpressionNodeType.OperationGroup:
                    throw new RuleException("Cannot write xml for obsolete nodes");
				default:
					throw new RuleException("Unexpected " + typeof(ExpressionNodeType).Name);
			}
		}

		#endregion

        /// <summary>
        /// Nodes without source spans report empty surrounding text by default.
        /// </summary>
        internal virtual CleanedSpan LeadingText
        {
            get { return CleanedSpan.Empty; }
        }

        internal virtual CleanedSpan TrailingText
        {
            get { return CleanedSpan.Empty; }
        }

        /// <summary>
        /// Copies the surrounding text of the node being replaced onto this node; a null previous
        /// node leaves this node unchanged.
        /// </summary>
        internal void ReplaceLeadingTrailingText(ExpressionNode previousNode)
        {
            if (previousNode == null) return;
            ReplaceLeadingTrailingText(previousNode.LeadingText, previousNode.TrailingText);
        }

        /// <exclude />
        /// <summary>
        /// Indicates the average capacity of the StringBuilder used in the ToString() method of an ExpressionNode.
        /// </summary>
        /// <remarks>
        /// Modifications of this value will require recompilation of the Repository Object Model.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obfuscation(Feature="SmartAssembly: conditional property weaving", Exclude=true)]
        public const int AverageExpressionStringCapacity = 100;
	}
}
