using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Expressions
{
  /// <summary>
  /// Represents a unary operator found during expression parsing.
  /// </summary>
  [Serializable]
  public sealed class UnaryOperatorNode : CompositeNode, INameNode
  {
    private string _syntax;
    private string _name;
    /// <summary>
    /// Not readonly: ReplaceChild and ReplaceLeadingTrailingText swap in a new span carrying
    /// different outer text.
    /// </summary>
    private CleanedSpan _opSource;
    private ExpressionNode _innerNode;

    internal UnaryOperatorNode(CleanedSpan opSource, ExpressionNode innerNode)
    {
      _opSource = opSource;
      _innerNode = innerNode;
      if (_innerNode != null)
      {
        _innerNode.Parent = this;
      }
    }

    /// <summary>
    /// Gets the operator symbol for the node.
    /// </summary>
    [XmlAttribute]
    public String Syntax
    {
      // Lowered with the invariant culture so the symbol does not change with the user's locale.
      get { return _syntax ?? (_syntax = CultureInfo.InvariantCulture.TextInfo.ToLower(_opSource.CleanedValue)); }
    }

    /// <summary>
    /// Gets the name of the operator.
    /// </summary>
    public String Name
    {
      get 
      {
        if (_name == null)
        {
          OperatorType opType;
          // The operator type is thrown away; only the name is cached.
          _name = ExpressionParser.GetOperatorNameFromSymbol(Syntax, out opType);
        }
        return _name; 
      }
    }

    /// <summary>
    /// Gets the inner expression the operator enfolds.
    /// </summary>
    public ExpressionNode Node
    {
      get { return _innerNode; }
    }

    /// <summary>
    /// <para>Provides an expression equivalent of the parsed expression in the current culture.</para>
    /// </summary>
    public override string BuildNodeExpression()
    {
      return BuildNodeExpression(System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// <para>Provides an unculture-aware expression equivalent of the parsed expression.</para>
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
      // Symbol first, then operand, with raw spacing kept; _innerNode must be non-null.
      _opSource.AppendValue(builder);
      _innerNode.BuildNodeExpression(ref builder, ref cultureState);
    }

    internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
    {
      // No space after the symbol; a complex operand is wrapped, so "-a+b" becomes "-(a + b)".
      builder.Append(Syntax);
      if (_innerNode.IsComplex)
      {
        builder.Append('(');
        _innerNode.BuildCleanedNodeExpression(builder, cultureState);
        builder.Append(')');
      }
      else
      {
        _innerNode.BuildCleanedNodeExpression(builder, cultureState);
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
        // A fixed key: all unary nodes share one key regardless of operator or operand.
        return "UnaryNode";
      }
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
      if(!typeof(UnaryOperatorNode).Equals(obj.GetType()))
      {
        return String.CompareOrdinal(GetType().Name, obj.GetType().Name);
      }
      UnaryOperatorNode node = (UnaryOperatorNode)obj;
      // Ordered by symbol, then by the inner node.
      int comparisonResult = String.CompareOrdinal(Syntax, node.Syntax);
      if (comparisonResult != 0)
      {
        return comparisonResult;
      }
      return Compare(Node, node.Node);
    }

    internal override CleanedSpan LeadingText
    {
      // The leading text of a unary node sits before its operator symbol.
      get { return _opSource.CleanedLeadingSpan; }
    }

    internal override CleanedSpan TrailingText
    {
      get { return (_innerNode == null ? CleanedSpan.Empty : _innerNode.TrailingText); }
    }

    internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
    {
      // Leading text goes onto the operator span, trailing text onto the operand; the inner edges
      // between them are cleared.
      _opSource = _opSource.ReplaceLeadingTrailingCleanedSpans(leadingText, CleanedSpan.Empty);
      if(_innerNode != null)
      {
        _innerNode.ReplaceLeadingTrailingText(CleanedSpan.Empty, trailingText);
      }
    }

    internal override int GetCleanedHashCode()
    {
      // Ordinal, case-sensitive, matching CleanedEquals below; the binary node hashes
      // case-insensitively.
      return IxbeLix.Common.Utilities.HashCodeUtility.CombinePersistableHashCode(_opSource.GetCleanedHashCode_Ordinal(), _innerNode.GetCleanedHashCode());
    }

    internal override bool CleanedEquals(ExpressionNode other)
    {
      UnaryOperatorNode unaryNode = other as UnaryOperatorNode;
      return (object)unaryNode != null && _opSource.CleanedEquals(unaryNode._opSource, StringComparison.Ordinal) && _innerNode.CleanedEquals(unaryNode._innerNode);
    }

    /// <summary>
    /// For the internal use of the <see cref="ExpressionParser"/> class.
    /// </summary>
    public override ExpressionNodeType NodeType
    {
      get { return ExpressionNodeType.UnaryOperator; }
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
      // Equality compares Node by reference; equal nodes therefore share Node and hash alike.
      return Syntax.GetHashCode() ^ Node.GetHashCode();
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
      UnaryOperatorNode node = obj as UnaryOperatorNode;
      if ((object)node == null)
      {
        return false;
      }
      return CheckNonNullEquality(this, node);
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
    public static bool operator ==(UnaryOperatorNode node1, UnaryOperatorNode node2)
    {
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
    public static bool operator !=(UnaryOperatorNode node1, UnaryOperatorNode node2)
    {
      return !(node1 == node2);
    }

    private static bool CheckNonNullEquality(UnaryOperatorNode node1, UnaryOperatorNode node2)
    {
      if (node1.Syntax != node2.Syntax)
      {
        return false;
      }
      // Reference comparison on the operand, as in the binary node.
      return node1.Node == node2.Node;
    }

    internal override bool ReplaceChild(ExpressionNode child, ExpressionNode replacement)
    {
      // Reference check; null child matches a null operand so an empty slot can be filled.
      if (_innerNode != child)
      {
        return false;
      }
      if (_innerNode != null)
      {
        _innerNode.Parent = null;
        if (replacement == null)
        {
          // With nothing to replace it, the operand's trailing text moves onto the operator span
          // so it is not lost.
          _opSource = _opSource.ReplaceLeadingTrailingCleanedSpans(_opSource.CleanedLeadingSpan, _innerNode.TrailingText);
        }
        else
        {
          // The replacement inherits the removed operand's surrounding text.
          replacement.ReplaceLeadingTrailingText(_innerNode.LeadingText, _innerNode.TrailingText);
        }
      }
      else if (replacement != null)
      {
        // When filling an empty slot, the operator's trailing text moves to the new operand, which
        // now closes the node, and is cleared from the operator.
        replacement.ReplaceLeadingTrailingText(replacement.LeadingText, _opSource.CleanedTrailingSpan);
        _opSource = _opSource.ReplaceLeadingTrailingCleanedSpans(_opSource.CleanedLeadingSpan, CleanedSpan.Empty);
      }
      _innerNode = replacement;
      if (_innerNode != null)
      {
        _innerNode.Parent = this;
      }
      return true;
    }
  }
}
