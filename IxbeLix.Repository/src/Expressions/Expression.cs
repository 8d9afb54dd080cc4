using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;
using System.Text;
using System.ComponentModel;

namespace IxbeLix.Repository.Expressions
{
  /// <summary>
  /// Represents a parseable expression.
  /// </summary>
  [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Unclear how this warning is immediately applicable.")]
  public class Expression
  {
    /// <summary>
    /// Null unless the internal constructor sets it.
    /// </summary>
    [NonSerialized]
    internal bool? _supportAttributes;

    private string _sourceExpression;
    private bool _flattenLogicOperatorPrecedence;

    /// <summary>
    /// The starting node of the Syntax Tree.
    /// </summary>
    public ExpressionNode RootNode;
    /// <summary>
    /// List separator based on locale.
    /// </summary>
    public string ListSeparator;
    /// <summary>
    /// Decimal separator based on locale.
    /// </summary>
    public string DecimalSeparator;
    /// <summary>
    /// Local culture type based on locale.
    /// </summary>
    public CultureInfo CurrentCulture;

    /// <summary>
    /// Initializes a new instance of the <see cref="Expression"/> class.
    /// </summary>
    /// <param name="expression">The source expression to parse.</param>
    public Expression(string expression)
      : this(expression, ExpressionParseFlags.None)
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="Expression"/> class.
    /// </summary>
    /// <param name="expression">The source expression to parse.</param>
    /// <param name="flags">The <see cref="ExpressionParseFlags"/> enum value used to modify parse behavior.</param>
    public Expression(string expression, ExpressionParseFlags flags)
      : this(expression, flags, null)
    { }

    /// <summary>
    /// Initialized before any constructor body, so parsing can add errors while running.
    /// </summary>
    private StringCollection _errors = new StringCollection();

    /// <summary>
    /// Initializes a new instance of the <see cref="Expression"/> class.
    /// </summary>
    /// <param name="expression">The source expression to parse.</param>
    public Expression(string expression, ExpressionParseFlags flags, CultureInfo culture)
    {
      ExpressionPrivate(expression, flags, culture);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal Expression(string expression, ExpressionParseFlags flags, bool supportAttributes)
    {
      _supportAttributes = supportAttributes;
      ExpressionPrivate(expression, flags, null);
    }

    private void ExpressionPrivate(string expression, ExpressionParseFlags flags, CultureInfo culture)
    {
      _sourceExpression = expression;
      // Read once here; later flag changes are not seen.
      _flattenLogicOperatorPrecedence = ((flags & ExpressionParseFlags.FlattenLogicalOperatorPrecedence)
        == ExpressionParseFlags.FlattenLogicalOperatorPrecedence);
      CurrentCulture = culture ?? CultureInfo.CurrentCulture;
      DecimalSeparator = IxbeLix.Common.Utilities.CultureUtility.GetDecimalSeparator(CurrentCulture);
      ListSeparator = IxbeLix.Common.Utilities.CultureUtility.GetListSeparator(CurrentCulture);
      // When the decimal and list separators coincide, as in some locales, the invariant "." is
      // used for decimals so lists can still be split.
      if (DecimalSeparator == ListSeparator) {
        DecimalSeparator = IxbeLix.Common.Utilities.CultureUtility.GetDecimalSeparator(CultureInfo.InvariantCulture);
      }
      
      // A null expression still sets culture and separators but leaves RootNode null.
      if (expression != null)
      {
        ExpressionParser.ParseExpression(this, flags);
      }
    }

    /// <summary>
    /// <para>For the internal use of the <see cref="ExpressionParser"/> class.</para>
    /// </summary>
    internal Expression(string expression, bool throwIfParseError)
    {
      // With throwIfParseError false, any parse exception is swallowed and the object may be left
      // partly built.
      try
      {
        ExpressionPrivate(expression, ExpressionParseFlags.None, null);
      }
      catch (Exception)
      {
        if (throwIfParseError)
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Gets or sets the string representing the source expression.
    /// </summary>
    public string SourceExpression
    {
      get { return _sourceExpression; }
      set
      {
        // Errors only apply to the text they came from; setting the same text keeps them. The text
        // is not parsed again here.
        if (value != _sourceExpression)
        {
          _errors.Clear();
        }
        _sourceExpression = value;
      }
    }

    /// <summary>
    /// Returns the source expression.
    /// </summary>
    public override string ToString()
    {
      return SourceExpression;
    }

    /// <summary>
    /// Gets a value that indicates whether the operators of equal precedence follow the left-to-right precedence rule in evaluation. For internal use only. 
    /// </summary>
    /// <value><see langword="true"/> if the operator precedence is left-to-right; otherwise, <see langword="false"/>.</value>
    public bool FlattenLogicOperatorPrecedence
    {
      get { return _flattenLogicOperatorPrecedence; }
    }

    /// <summary>
    /// Renders the in-memory representation of the current expression (represented in a Syntax Tree) to an XML string.
    /// </summary>
    public string ToXml()
    {
      XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
        {
          Indent = true,
          IndentChars = "\t",
          CloseOutput = true
        };

      StringBuilder xmlBuilder = new StringBuilder();
      // CloseOutput ends writing into the builder when disposed; the builder is read only after
      // that. RootNode must be non-null.
      using (XmlWriter xml = XmlWriter.Create(xmlBuilder, xmlWriterSettings))
      {
        xml.WriteStartDocument();
        xml.WriteStartElement("Expression");
        xml.WriteAttributeString("Source", SourceExpression);
        RootNode.WriteXml(xml);
        xml.WriteEndElement();
        xml.WriteEndDocument();
      }
      return xmlBuilder.ToString();
    }

    /// <summary>
    /// Adds an error to the internal error collection for this <see cref="Expression"/>.
    /// </summary>
    /// <param name="errorMessage">The error message to add.</param>
    public void AddError(string errorMessage)
    {
      _errors.Add(errorMessage);
    }

    /// <summary>
    /// Gets the string array of all error messages.
    /// </summary>
    /// <returns>Returns a string array of all error messages.</returns>
    public string[] GetErrors()
    {
      // Returns a copy, so callers cannot change the stored errors.
      string[] sErr = new string[_errors.Count];
      _errors.CopyTo(sErr, 0);
      return sErr;
    }
  }
}
