namespace IxbeLix.Repository.Expressions
{
  using System;
  using System.ComponentModel;
  using System.Globalization;
  using System.Text;
  
  /// <summary>
  /// Represents a literal boolean expression.
  /// </summary>
  [Serializable]
  public sealed class
  LiteralBoolean : LiteralNode
  {
    private const string TrueString = "true";
    private const string FalseString = "false";

    #region Member Variables

    private readonly bool _value;
    #endregion

    #region Constructors

    /// <summary>
    /// The source keeps the spelling as written, so rendering returns it unchanged even if it
    /// differs from true or false.
    /// </summary>
    internal LiteralBoolean(bool value, CleanedSpan source) : base(source)
    {
      _value = value;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="value">
    /// Boolean value with which to construct the node.
    /// </param>
    public LiteralBoolean(bool value) : this(value, value ? new CleanedSpan(TrueString) : new CleanedSpan(FalseString))
    {
      
    }
    #endregion

    #region Methods

    /// <summary>
    /// Returns the data type of the literal node.
    /// </summary>
    public override DataType DataType
    {
      get { return DataType.Boolean; }
    }

    /// <summary>
    /// Gets the boolean value of the literal node.
    /// </summary>
    public bool BooleanValue
    {
      get { return _value; }
    }

    /// <inhertidoc/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override string LiteralStringValue
    {
        // Always the lower-case text, independent of how the source was spelled.
        get { return _value ? TrueString : FalseString; }
    }

    #region ISerializableExpressionNode Members

    /// <summary>
    /// Render the literal boolean expression as a string.
    /// </summary>
    /// <returns>
    /// The literal boolean expression as a string.
    /// </returns>
    public override string BuildNodeExpression()
    {
      // Renders the original text regardless of culture.
      return Source.Value;
    }

    /// <summary>
    /// Render the literal boolean expression as a string.
    /// </summary>
    /// <param name="cultureInfo">
    /// The culture info.
    /// </param>
    /// <returns>
    /// The literal boolean expression as a string.
    /// </returns>
    public override string BuildNodeExpression(CultureInfo cultureInfo)
    {
      return Source.Value;
    }

    /// <summary>
    /// Render the literal boolean expression as a string.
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
      Source.AppendValue(builder);
    }

    internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
    {
      Source.AppendCleanedValue(builder);
    }

    #endregion

    #endregion

    #region Miscellaneous

    /// <summary>
    /// Expression node type as enumerated value.
    /// </summary>
    public override ExpressionNodeType NodeType
    {
        get { return ExpressionNodeType.LiteralBoolean; }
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

      if (!(obj is LiteralBoolean))
      {
        return String.CompareOrdinal(GetType().Name, obj.GetType().Name);
      }

      LiteralBoolean other = (LiteralBoolean)obj;
      // false sorts before true.
      if (this._value)
      {
        if (other._value)
        {
          return 0;
        }
        else
        {
          return 1;
        }
      }
      else
      {
        if (other._value)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// Gets the hash code for this instance.
    /// </summary>
    /// <returns>
    /// A 32-bit signed integer hash code.
    /// </returns>
    public override int GetHashCode()
    {
      return _value.GetHashCode();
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

      if (!(obj is LiteralBoolean))
      {
        return false;
      }

      return CheckNonNullEquality(this, (LiteralBoolean)obj);
    }

    /// <summary>
    /// Implements operator ==.
    /// </summary>
    /// <param name="node1">The first node.</param>
    /// <param name="node2">The second node.</param>
    /// <returns>
    /// True, if both nodes are equal, otherwise false.
    /// </returns>
    public static bool operator ==(LiteralBoolean node1, LiteralBoolean node2)
    {
      if ((object)node2 == null)
      {
        return (object)node1 == null;
      }
      else if ((object)node1 == null)
      {
        return false;
      }

      return CheckNonNullEquality(node1, node2);
    }

    /// <summary>
    /// Implements operator !=.
    /// </summary>
    /// <param name="node1">The first node.</param>
    /// <param name="node2">The second node.</param>
    /// <returns>
    /// True, if both nodes are not equal, otherwise false.
    /// </returns>
    public static bool operator !=(LiteralBoolean node1, LiteralBoolean node2)
    {
      return !(node1 == node2);
    }

    private static bool CheckNonNullEquality(LiteralBoolean node1, LiteralBoolean node2)
    {
      return node1.BooleanValue == node2.BooleanValue;
    }

    internal override int GetCleanedHashCode()
    {
      // Case-insensitive hash to match CleanedEquals, so TRUE and true agree in cleaned form.
      return this.Source.GetCleanedHashCode_OrdinalCaseInsensitive();
    }

    internal override bool CleanedEquals(ExpressionNode other)
    {
      LiteralBoolean node = other as LiteralBoolean;

      // Cleaned equality compares the written text ignoring case, not the boolean value.
      return node != null && Source.CleanedEquals(node.Source, StringComparison.OrdinalIgnoreCase);
    }
    #endregion
  }
}
