namespace IxbeLix.Repository.Expressions
{
  using System;
  using System.ComponentModel;
  using System.Globalization;
  using System.Text;

  /// <summary>
  /// Represents an empty expression.
  /// </summary>
  [Serializable]
  public sealed class EmptyNode : ExpressionNode
  {
    /// <summary>
    /// Holds any spacing of the empty entry, so rendering restores the original text.
    /// </summary>
    CleanedSpan _source;

    /// <summary>
    /// Default Constructor.
    /// </summary>
    internal EmptyNode() : this(CleanedSpan.Empty)
    { 
    }

    internal EmptyNode(CleanedSpan source)
    {
      _source = source;
    }

    #region ISerializableExpressionNode Members

    /// <summary>
    /// Render the empty expression as a string.
    /// </summary>
    /// <returns>
    /// The empty expression as a string.
    /// </returns>
    public override string BuildNodeExpression()
    {
      return _source.Value; 
    }

    /// <summary>
    /// Render the empty expression as a string.
    /// </summary>
    /// <param name="cultureInfo">
    /// The culture info.
    /// </param>
    /// <returns>
    /// The empty expression as a string.
    /// </returns>
    public override string BuildNodeExpression(CultureInfo cultureInfo)
    {
      return _source.Value;
    }

    /// <summary>
    /// Render the empty expression as a string.
    /// </summary>
    /// <param name="builder">
    /// The string builder.
    /// </param>
    /// <param name="cultureState">
    /// The culture state.
    /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
    public override void BuildNodeExpression(ref StringBuilder builder, ref CultureState cultureState)
    {
      _source.AppendValue(builder);
    }

    /// <summary>
    /// Intentionally empty: an empty entry has no cleaned text, so f(,x) cleans to f(,x) with
    /// nothing between.
    /// </summary>
    internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
    {
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
    public override string SimpleMatchKey
    {
        get { return "EmptyNode"; }
    }

    #endregion

    #region Miscellaneous

    /// <summary>
    /// Expression node type as enumerated value.
    /// </summary>
    public override ExpressionNodeType NodeType
    {
        get { return ExpressionNodeType.Empty; }
    }

    /// <summary>
    /// Compares the current instance with another object of the same type.
    /// </summary>
    /// <param name="obj">An object to compare with this instance.</param>
    /// <returns>
    /// A value that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance is less than <paramref name="obj"/>. Zero This instance is equal to <paramref name="obj"/>. Greater than zero This instance is greater than <paramref name="obj"/>.
    /// </returns>
    public override int CompareTo(object obj)
    {
      if (obj == null)
      {
        return 1;
      }

      if (!(obj is EmptyNode))
      {
        return String.CompareOrdinal(GetType().Name, obj.GetType().Name);
      }

      // All empty nodes rank as equal whatever their spacing.
      return 0;
    }

    internal override CleanedSpan LeadingText
    {
      get 
      { 
        // All of the source counts as leading text.
        return _source; 
      }
    }

    internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
    {
      _source = _source.ReplaceLeadingTrailingCleanedSpans(leadingText, trailingText);
    }

    internal override int GetCleanedHashCode()
    {
      // Constant so that it agrees with CleanedEquals, which treats every empty node as equal.
      return 0;
    }

    internal override bool CleanedEquals(ExpressionNode other)
    {
      return other is EmptyNode;
    }

    /// <summary>
    /// Gets the hash code for this instance.
    /// </summary>
    /// <returns>
    /// A 32-bit signed integer hash code.
    /// </returns>
    public override int GetHashCode()
    {
      // always returns zero
      return 0;
    }

    /// <summary>
    /// Determines whether the specified obj is equal to this instance.
    /// </summary>
    /// <param name="obj">The obj.</param>
    /// <returns>
    /// <c>true</c> if the specified obj is equal; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      if (!(obj is EmptyNode))
      {
        return false;
      }

      // Spacing is ignored; any two empty nodes are equal.
      return true;
    }

    /// <summary>
    /// Implements operator ==.
    /// </summary>
    /// <param name="node1">The first node.</param>
    /// <param name="node2">The second node.</param>
    /// <returns>
    /// True, if both nodes are equal, otherwise false.
    /// </returns>
    public static bool operator ==(EmptyNode node1, EmptyNode node2)
    {
      if ((object)node2 == null)
      {
        return (object)node1 == null;
      }
      else if ((object)node1 == null)
      {
        return false;
      }

      // Two non-null empty nodes are always equal.
      return true;
    }

    /// <summary>
    /// Implements operator !=.
    /// </summary>
    /// <param name="node1">The first node.</param>
    /// <param name="node2">The second node.</param>
    /// <returns>
    /// True, if both nodes are not equal, otherwise false.
    /// </returns>
    public static bool operator !=(EmptyNode node1, EmptyNode node2)
    {
      return !(node1 == node2);
    }
    #endregion
  }
}
