using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Expressions
{
  /// <summary>
  /// Represents a logical, relational, or arithmetic binary operator found during expression parsing.
  /// </summary>
  [Serializable]
  public sealed class OperatorNode : CompositeNode, INameNode
  {
    /// <summary>
    /// Null when built from the operator symbol alone; the constructor then sets no Parent.
    /// </summary>
    private ExpressionNode _left;
    private ExpressionNode _right;
    private readonly CleanedSpan _opSource;

    private string _name;
    private string _syntax;
    private OperatorType _operatorType;

    /// <summary>
    /// Initializes a new <see cref="OperatorNode"/> instance.
    /// </summary>
    /// <param name="opSymbol">The operator symbol.</param>
    internal OperatorNode(String opSymbol)
      : this(new CleanedSpan(opSymbol), null, null)
    {}

    /// <summary>
    /// Initializes a new <see cref="OperatorNode"/> instance.
    /// </summary>
    /// <param name="opSource">The operator symbol.</param>
    /// <param name="leftHandSide">The left hand operand expression.</param>
    /// <param name="rightHandSide">The right hand operand expression.</param>
    internal OperatorNode(CleanedSpan opSource, ExpressionNode leftHandSide, ExpressionNode rightHandSide)
    {
      // Each operand given is adopted by setting its Parent to this node, so the tree can be
      // walked upward.
      _opSource = opSource;
      if (leftHandSide != null)
      {
        _left = leftHandSide;
        _left.Parent = this;
      }
      if (rightHandSide != null)
      {
        _right = rightHandSide;
        _right.Parent = this;
      }
    }

    /// <summary>
    /// Gets the operator symbol for the node.
    /// </summary>
    [XmlAttribute]
    public String Syntax
    {
      // Cached on first read; lowered with the invariant culture, as the unary node does.
      get { return _syntax ?? (_syntax = _opSource.CleanedValue.ToLowerInvariant()); }
    }

    /// <summary>
    /// Gets the name of the operator.
    /// </summary>
    public String Name
    {
      // The same parser call also fills _operatorType, so Name and OperatorType share one lazy
      // lookup keyed on _name.
      get { return _name ?? (_name = ExpressionParser.GetOperatorNameFromSymbol(Syntax,out _operatorType)); }
    }

    /// <summary>
    /// Gets the left hand operand expression.
    /// </summary>
    public ExpressionNode LeftNode
    {
      get { return _left; }
    }

    /// <summary>
    /// Gets the right hand operand expression.
    /// </summary>
    public ExpressionNode RightNode
    {
      get { return _right; }
    }

    /// <summary>
    /// Gets the <see cref="OperatorType"/> value that identifies the type of operator based on the number of operands required. 
    /// </summary>
    /// <remarks>This property is not designed for general use.</remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public OperatorType OperatorType
    {
      get 
      {
        // _name doubles as the flag that _operatorType was filled; reading this first still caches
        // Name.
        if (_name == null)
        {
          _name = ExpressionParser.GetOperatorNameFromSymbol(Syntax, out _operatorType);
        }
        return _operatorType; 
      }
    }

    /// <summary>
    /// <para>Provides an expression equivalent of the parsed expression in the current culture.</para>
    /// </summary>
    public override string BuildNodeExpression()
    {
      return BuildNodeExpression(System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// <para>Provides an uncultured expression equivalent of the parsed expression.</para>
    /// </summary>
    public override string BuildNodeExpression(System.Globalization.CultureInfo cultureInfo)
    {
      StringBuilder builder = new StringBuilder(ExpressionNode.AverageExpressionStringCapacity);
      CultureState cultureState = new CultureState(cultureInfo);
      BuildNodeExpression(ref builder, ref cultureState);
      return builder.ToString();
    }

    /// <summary>
    /// <para>Provides an unculture-aware expression equivalent of the parsed expression.</para>
    /// </summary>
    /// <param name="builder">A reference to the <see cref="StringBuilder"/> that will contain
    /// the resulting expression.</param>
    /// <param name="cultureState">A reference to the culture state to build the expression to.</param>
    /// <remarks>This method is not intended for general use.</remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void BuildNodeExpression(ref StringBuilder builder, ref CultureState cultureState)
    {
      // Appends the raw span with its leading and trailing text, so the output keeps the original
      // spacing and parentheses; both operands must be non-null.
      _left.BuildNodeExpression(ref builder, ref cultureState);
      _opSource.AppendValue(builder);
      _right.BuildNodeExpression(ref builder, ref cultureState);
    }
    
    /// <summary>
    /// Builds a normalized form: operator lower-cased with one space on each side, and complex
    /// operands wrapped in parentheses, so "a+(b*c)" comes out as "a + (b * c)".
    /// </summary>
    internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
    {
      if (_left.IsComplex)
      {
        builder.Append('(');
        _left.BuildCleanedNodeExpression(builder, cultureState);
        builder.Append(')');
      }
      else
      {
        _left.BuildCleanedNodeExpression(builder, cultureState);
      }
      builder.Append(' ').Append(Syntax).Append(' ');
      if (_right.IsComplex)
      {
        builder.Append('(');
        _right.BuildCleanedNodeExpression(builder, cultureState);
        builder.Append(')');
      }
      else
      {
        _right.BuildCleanedNodeExpression(builder, cultureState);
      }
    }

    /// <summary>
    /// For the internal use of the <see cref="ExpressionParser"/> class.
    /// </summary>
    /// <remarks>This property is not designed for general use.</remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override string SimpleMatchKey
    {
      [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "All nodes must override SimpleMatchKey, as Nodes use it to implement GetHashCode().")]
      get 
      {
        // Holds only the operator symbol, so every "+" node shares one key whatever its operands
        // are.
        return Syntax;
      }
    }

    /// <summary>
    /// For the internal use of the <see cref="ExpressionParser"/> class.
    /// </summary>
    public override ExpressionNodeType NodeType
    {
      get { return ExpressionNodeType.Operator; }
    }

    /// <summary>
    /// Returns a <see cref="Int32"/> value that sorts the current instance as either less-than (negative number), greater-than (positive number), or equal in value.
    /// </summary>
    /// <param name="obj">The object to be compared to this object.</param>
    /// <returns>Returns a <see cref="Int32"/> value that sorts the object as either less-than (negative number), greater-than (positive number), or equal in value.</returns>
    public override int CompareTo(Object obj)
    {
      if(obj == null)
      {
        return 1;
      }
      // Different node types order by type name, ordinal, so sorting a mixed list is stable across
      // cultures.
      if(!typeof(OperatorNode).Equals(obj.GetType()))
      {
        return String.CompareOrdinal(GetType().Name, obj.GetType().Name);
      }
      OperatorNode node = (OperatorNode)obj;
      // Ordered by symbol first, then left operand, then right operand.
      int comparisonResult = String.CompareOrdinal(Syntax, node.Syntax);
      if (comparisonResult != 0)
      {
        return comparisonResult;
      }
      comparisonResult = Compare(LeftNode, node.LeftNode);
      if (comparisonResult != 0)
      {
        return comparisonResult;
      }
      return Compare(RightNode, node.RightNode);
    }

    /// <summary>
    /// Serves as a hash function for a particular type. 
    /// </summary>
    /// <returns>Returns a hash code for the current <see cref="Object"/>.</returns>
    /// <remarks>
    /// <para>For the internal use of the <see cref="ExpressionParser"/> class.</para>
    /// </remarks>
    [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "All nodes must override GetHashCode(), as ComputedEvaluableExpressionBase overrides Equals().")]
    public override int GetHashCode()
    {
      // Uses the operands' own hash codes, while equality compares operands by reference; equal
      // nodes share operand objects, so their hashes still agree.
      return Syntax.GetHashCode() ^ LeftNode.GetHashCode() ^ RightNode.GetHashCode();
    }

    /// <summary>
    /// Determines whether the specified <see cref="Object"/> is equal to the current <see cref="Object"/>.
    /// </summary>
    /// <param name="obj">The <see cref="Object"/> to compare with the current <see cref="Object"/>.</param>
    /// <returns>
    /// <para>Returns <see langword="true"/> if the specified <see cref="Object"/> is equal to the current <see cref="Object"/>.; otherwise, <see langword="false"/>.</para>
    /// </returns>
    /// <remarks>
    /// <para>For the internal use of the <see cref="ExpressionParser"/> class.</para>
    /// </remarks>
    public override bool Equals(Object obj)
    {
      if (obj == null)
      {
        return false;
      }
      OperatorNode node = obj as OperatorNode;
      if ((object)node == null)
      {
        return false;
      }
      // Equality needs the same symbol and the very same operand objects, not equal-looking
      // copies.
      return CheckNonNullEquality(this, (OperatorNode)obj);
    }

    /// <summary>
    /// Two instances are equal if they each point to the same <see cref="ExpressionNode"/> object ID.
    /// </summary>
    /// <returns>
    /// <para>Returns a <see cref="Boolean"/> value that indicates whether the two objects are equal.</para>
    /// </returns>
    /// <remarks>
    /// <para>For the internal use of the <see cref="ExpressionParser"/> class.</para>
    /// </remarks>
    public static bool operator ==(OperatorNode node1, OperatorNode node2)
    {
      // Casting to object avoids calling this operator again and recursing forever.
      if ((object)node2 == null)
      {
        return (object)node1 == null;
      }
      if ((object)node1 == null)
      {
        return false;
      }
      return CheckNonNullEquality(node1, node2);
    }

    /// <summary>
    /// Two instances are not equal if they do not point to the same <see cref="ExpressionNode"/> object ID.
    /// </summary>
    /// <returns>
    /// <para>Returns a <see cref="Boolean"/> value that indicates whether the two objects are not equal.</para>
    /// </returns>
    /// <remarks>
    /// <para>For the internal use of the <see cref="ExpressionParser"/> class.</para>
    /// </remarks>
    public static bool operator !=(OperatorNode node1, OperatorNode node2)
    {
      return !(node1 == node2);
    }

    private static bool CheckNonNullEquality(OperatorNode node1, OperatorNode node2)
    {
      if (node1.Syntax != node2.Syntax)
      {
        return false;
      }
      // Compares by reference: two nodes parsed separately from identical text are not equal here;
      // use CleanedEquals for a text comparison.
      if (node1.LeftNode != node2.LeftNode)
      {
        return false;
      }
      return node1.RightNode == node2.RightNode;
    }

    public override bool IsComplex
    {
      // Always complex, so a parent wraps it in parentheses when it builds cleaned text.
      get { return true; }
    }

    internal override CleanedSpan LeadingText
    {
      // The node has no span of its own around it; its outer text lives on the leftmost and
      // rightmost leaves.
      get { return (_left == null ? CleanedSpan.Empty : _left.LeadingText); }
    }

    internal override CleanedSpan TrailingText
    {
      get { return (_right == null ? CleanedSpan.Empty : _right.TrailingText); }
    }

    /// <summary>
    /// Leading text goes to the left operand and trailing text to the right one; each keeps its
    /// inner edge.
    /// </summary>
    internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
    {
      if (_left != null)
      {
        _left.ReplaceLeadingTrailingText(leadingText, _left.TrailingText);
      }
      if (_right != null)
      {
        _right.ReplaceLeadingTrailingText(_right.LeadingText, trailingText);
      }
    }

    internal override int GetCleanedHashCode()
    {
      // The operator symbol hashes case-insensitively to match CleanedEquals, which compares it
      // with OrdinalIgnoreCase.
      return IxbeLix.Common.Utilities.HashCodeUtility.CombinePersistableHashCode(_left.GetCleanedHashCode(), _opSource.GetCleanedHashCode_OrdinalCaseInsensitive(), _right.GetCleanedHashCode());
    }

    internal override bool CleanedEquals(ExpressionNode other)
    {
      OperatorNode opNode = other as OperatorNode;
      return (object)opNode != null && _left.CleanedEquals(opNode._left) && _opSource.CleanedEquals(opNode._opSource, StringComparison.OrdinalIgnoreCase) &&
             _right.CleanedEquals(opNode._right);
    }

    internal override bool ReplaceChild(ExpressionNode child, ExpressionNode replacement)
    {
      // Checked by reference; a null child matches a null operand, so a missing operand can be
      // filled in.
      if (_left == child)
      {
        if (_left != null)
        {
          // The old operand is detached before the field is overwritten so it no longer points to
          // this node.
          _left.Parent = null;
          if (replacement != null)
          {
            // The replacement takes over the old operand's surrounding text, so rebuilt text keeps
            // its spacing.
            replacement.ReplaceLeadingTrailingText(_left.LeadingText, _left.TrailingText);
          }
        }
        _left = replacement;
        if (_left != null)
        {
          _left.Parent = this;
        }
        // True means the child was found here; false lets the caller search elsewhere.
        return true;
      }
      if (_right == child)
      {
        if (_right != null)
        {
          _right.Parent = null;
          if (replacement != null)
          {
            replacement.ReplaceLeadingTrailingText(_right.LeadingText, _right.TrailingText);
          }
        }
        _right = replacement;
        if (_right != null)
        {
          _right.Parent = this;
        }
        return true;
      }
      return false;
    }
  }
}
