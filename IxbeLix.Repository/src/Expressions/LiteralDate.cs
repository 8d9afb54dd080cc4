namespace IxbeLix.Repository.Expressions
{
  using System;
  using System.ComponentModel;
  using System.Globalization;
  using System.Text;

  /// <summary>
  /// Represents a literal date expression.
  /// </summary>
  [Serializable]
  public sealed class
    LiteralDate : LiteralNode
  {
    #region Member Variables

    private readonly DateTime _date;
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="date">
    /// Date value with which to construct the node.
    /// </param>
    public LiteralDate(DateTime date) : this(date, GetText(date))
    {
      _date = date.Date;
    }

    internal LiteralDate(DateTime dateTime, CleanedSpan source) : base(source)
    {
      // Time of day is dropped, so nodes differing only by time compare and hash equal.
      _date = dateTime.Date;
    }

    private static CleanedSpan GetText(DateTime value)
    {
      // Formatted with the current culture at construction time.
      return new CleanedSpan(value.ToString());
    }
    #endregion

    #region Methods

    /// <summary>
    /// Gets the date string using the current culture info.
    /// </summary>
    public string CurrentCultureDateString
    {
      get
      {
        return this.RenderString(CultureInfo.CurrentCulture);
      }
    }

    /// <summary>
    /// Returns the data type of the literal node.
    /// </summary>
    public override DataType DataType
    {
      get { return DataType.Date; }
    }

    /// <inhertidoc/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override string LiteralStringValue
    {
        get { return this.RenderString(CultureInfo.CurrentCulture); }
    }

  #region ISerializableExpressionNode Members

    /// <summary>
    /// Render the literal date expression as a string.
    /// </summary>
    /// <returns>
    /// The literal date expression as a string.
    /// </returns>
    public override string BuildNodeExpression()
    {
      return this.BuildNodeExpression(CultureInfo.CurrentCulture);
    }

    private string RenderString(CultureInfo cultureInfo)
    {
      // Invariant output uses a fixed year-month-day pattern with the kind suffix, so it reads
      // back under any culture.
      if (cultureInfo.Equals(CultureInfo.InvariantCulture))
      {
        return _date.ToString("yyyy-MM-ddK", cultureInfo);
      }

      switch (_date.Kind)
      {
        case DateTimeKind.Unspecified:
          // Unspecified kind writes only the culture's short date with no offset.
          return _date.ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo);

        default:
          // Other kinds append the kind marker; the requested culture formats it.
          return _date.ToString(cultureInfo.DateTimeFormat.ShortDatePattern + 'K', cultureInfo);
      }
    }

    /// <summary>
    /// Render the literal date expression as a string.
    /// </summary>
    /// <param name="cultureInfo">
    /// The culture info.
    /// </param>
    /// <returns>
    /// The literal date expression as a string.
    /// </returns>
    public override string BuildNodeExpression(CultureInfo cultureInfo)
    {
      StringBuilder builder = new StringBuilder(ExpressionNode.AverageExpressionStringCapacity);
      CultureState cultureState = new CultureState(cultureInfo);
      this.BuildNodeExpression(ref builder, ref cultureState);

      return builder.ToString();
    }

    /// <summary>
    /// Render the literal date expression as a string.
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
      Source.AppendLeadingText(builder);
      builder.Append("#");
      // The date is always re-rendered from the stored value, so the written date text is not
      // kept, only its spacing; FormatProvider must be a CultureInfo.
      builder.Append(RenderString((CultureInfo)cultureState.FormatProvider));
      builder.Append("#");
      Source.AppendTrailingText(builder);
    }

    internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
    {
      builder.Append("#");
      builder.Append(RenderString((CultureInfo)cultureState.FormatProvider));
      builder.Append("#");
    }
    #endregion

    #endregion

    #region Miscellaneous

    /// <summary>
    /// Expression node type as enumerated value.
    /// </summary>
    public override ExpressionNodeType NodeType
    {
        get { return ExpressionNodeType.LiteralDate; }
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

      if (!(obj is LiteralDate))
      {
        return String.CompareOrdinal(GetType().Name, obj.GetType().Name);
      }

      LiteralDate other = (LiteralDate)obj;
      // Compares the stored DateTime values.
      return System.DateTime.Compare(_date, other._date);
    }

    /// <summary>
    /// Gets the hash code for this instance.
    /// </summary>
    /// <returns>
    /// A 32-bit signed integer hash code.
    /// </returns>
    public override int GetHashCode()
    {
      return _date.GetHashCode();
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

      if (!(obj is LiteralDate))
      {
        return false;
      }

      return CheckNonNullEquality(this, (LiteralDate)obj);
    }

    /// <summary>
    /// Implements operator ==.
    /// </summary>
    /// <param name="node1">The first node.</param>
    /// <param name="node2">The second node.</param>
    /// <returns>
    /// True, if both nodes are equal, otherwise false.
    /// </returns>
    public static bool operator ==(LiteralDate node1, LiteralDate node2)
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
    public static bool operator !=(LiteralDate node1, LiteralDate node2)
    {
      return !(node1 == node2);
    }

    private static bool CheckNonNullEquality(LiteralDate node1, LiteralDate node2)
    {
      return node1._date == node2._date;
    }

    /// <summary>
    /// Returns the localized date value of the literal node.
    /// </summary>
    public DateTime DateValue
    {
      get { return _date; }
    }
    #endregion

    internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
    {
      CleanedSpan newSource = Source.ReplaceLeadingTrailingCleanedSpans(leadingText, trailingText);

      // Finds the opening # within the new span so the value part can be located after the spacing
      // change.
      int valueStartIndex = newSource.Source.IndexOf('#', newSource.StartIndex, newSource.Length);
      // Keeps the value part at its cleaned length, from the # onward, within the new span's
      // bounds.
      Source = newSource.Substring(valueStartIndex, Source.CleanedLength, newSource.StartIndex, newSource.EndIndex);
    }
  }
}
