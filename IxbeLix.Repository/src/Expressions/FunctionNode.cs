namespace IxbeLix.Repository.Expressions
{
  using System;
  using System.ComponentModel;
  using System.Globalization;
  using System.Text;
  using IxbeLix.Repository.Lexicon;
  using IxbeLix.Common.Utilities;

  /// <summary>
  /// Represents a function expression node.
  /// </summary>
  [Serializable]
  public sealed class
    FunctionNode : CompositeNode, INameNode, IContextNode
  {
    #region Member Variables

    private ArgumentListNode _arguments;
    private CleanedSpan _nameSource;
    private CleanedSpan _startParenSource;
    private CleanedSpan _endParenSource;
    private ExpressionNode _context;
    /// <summary>
    /// Cached display name; must be rebuilt whenever _nameSource changes, or Name would return the
    /// old value.
    /// </summary>
    private Lazy<string> _name;
    private static readonly CleanedSpan DefaultOpenParenSource = new CleanedSpan("(");
    private static readonly CleanedSpan DefaultCloseParenSource = new CleanedSpan(")");
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="functionName">
    /// Function name with which to construct the node.
    /// </param>
    internal FunctionNode(string functionName) : this(new CleanedSpan(functionName), DefaultOpenParenSource, DefaultCloseParenSource)
    {
    }

    internal FunctionNode(CleanedSpan nameSource, CleanedSpan startParenSource, CleanedSpan endParenSource)
    {
      // Every function starts with its own empty argument list, so Arguments is non-null after
      // construction.
      _arguments = new ArgumentListNode
      {
        Parent = this
      };
      _nameSource = nameSource;
      _startParenSource = startParenSource;
      _endParenSource = endParenSource;
      // Resolved on first use, so the master function list is read only when Name is needed.
      _name = new Lazy<string>(() => GetName(_nameSource));
    }

    private static string GetName(CleanedSpan nameSource)
    {
      // A known function returns its registered name; any other name is returned as written.
      if (MasterFunctionList.TryGetValue(nameSource.CleanedValue, out RuleFunction func))
      {
        return func.Name.Value;
      }

      // At this point a localized name has not been
      // discovered, so just return the value in Name.
      return nameSource.CleanedValue;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets (or sets) the function name.
    /// </summary>
    public string Name
    {
      get
      {
        return _name.Value;
      }
      internal set
      {
        // Keeps the name's spacing while swapping its text, then resets the cached name.
        _nameSource = _nameSource.ReplaceCleanedValue(value);
        _name = new Lazy<string>(() => GetName(_nameSource));
      }
    }

    public ExpressionNode Context
    {
      get { return _context; }
    }

    internal void AssignContext(ExpressionNode context)
    {
      _context = context;
    }

    /// <summary>
    /// Gets the argument list.
    /// </summary>
    public ArgumentListNode Arguments
    {
      get { return _arguments; }
    }

  #region ISerializableExpressionNode Members

    /// <inhertidoc/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override string SimpleMatchKey
    {
        // Lower-cased with the invariant culture so the key does not vary by the current culture.
        get { return CultureInfo.InvariantCulture.TextInfo.ToLower(Name); }
    }

    /// <summary>
    /// Renders the function node expression as a string.
    /// </summary>
    /// <returns>
    /// The function node expression as a string.
    /// </returns>
    public override string BuildNodeExpression()
    {
      return BuildNodeExpression(CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Renders the function node expression as a string.
    /// </summary>
    /// <param name="cultureInfo">
    /// The culture info.
    /// </param>
    /// <returns>
    /// The function node expression as a string.
    /// </returns>
    public override string BuildNodeExpression(CultureInfo cultureInfo)
    {
      StringBuilder builder = new StringBuilder(ExpressionNode.AverageExpressionStringCapacity);
      CultureState cultureState = new CultureState(cultureInfo);
      this.BuildNodeExpression(ref builder, ref cultureState);

      return builder.ToString();
    }

    /// <summary>
    /// Renders the function expression node as a string appending the results to the builder passed to the method.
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
      // A context renders first, followed by a dot, e.g. ctx.fn(a).
      if (_context != null)
      {
        _context.BuildNodeExpression(ref builder, ref cultureState);

        builder.Append('.');
      }

      _nameSource.AppendValue(builder);
      // The original parenthesis spans are written so spacing inside and around them is kept.
      _startParenSource.AppendValue(builder);

      _arguments.BuildNodeExpression(ref builder, ref cultureState);

      _endParenSource.AppendValue(builder);
    }

    internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
    {
      if (_context != null)
      {
        _context.BuildCleanedNodeExpression(builder, cultureState);
        builder.Append('.');
      }

      _nameSource.AppendCleanedValue(builder);

      // Cleaned form writes plain parentheses, dropping all spacing.
      builder.Append('(');
      _arguments.BuildCleanedNodeExpression(builder, cultureState);
      builder.Append(')');
    }
  #endregion

    #endregion

    #region Miscellaneous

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

      if (!(obj is FunctionNode))
      {
        return String.CompareOrdinal(GetType().Name, obj.GetType().Name);
      }

      FunctionNode other = (FunctionNode)obj;
      // Functions order by name, ignoring case, under the current culture, then by context, then
      // by arguments.
      int compare = CultureInfo.CurrentCulture.CompareInfo.Compare(this.Name, other.Name, CompareOptions.IgnoreCase);
      if (compare != 0)
      {
        return compare;
      }

      compare = ExpressionNode.Compare(this.Context, other.Context);
      if (compare != 0)
      {
        return compare;
      }

      return Compare(Arguments, other.Arguments);
    }

    internal override CleanedSpan LeadingText
    {
      get 
      {
        // With a context, the node's leading text belongs to the context, since it renders first.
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
        return _endParenSource.CleanedTrailingSpan;
      }
    }

    internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
    {
      if (_context != null)
      {
        // Only leading text is pushed down; trailing text always lives after the closing
        // parenthesis.
        _context.ReplaceLeadingTrailingText(leadingText, CleanedSpan.Empty);
      }
      else
      {
        _nameSource = _nameSource.ReplaceLeadingTrailingCleanedSpans(leadingText, CleanedSpan.Empty);
        // The name span changed, so the cached name is rebuilt.
        _name = new Lazy<string>(() => GetName(_nameSource));
      }
      _endParenSource = _endParenSource.ReplaceLeadingTrailingCleanedSpans(_endParenSource.CleanedLeadingSpan, trailingText);
    }

    internal override int GetCleanedHashCode()
    {
      // The name hash ignores case to agree with the case-insensitive name check in CleanedEquals.
      var hashCode = HashCodeUtility.CombinePersistableHashCode(
        _nameSource.GetCleanedHashCode_OrdinalCaseInsensitive(), 
        _arguments.GetCleanedHashCode());

      if(_context != null )
      {
        return HashCodeUtility.CombinePersistableHashCode(hashCode, _context.GetCleanedHashCode());
      }
      else
      {
        return hashCode;
      }
    }

    internal override bool CleanedEquals(ExpressionNode other)
    {
      FunctionNode node = other as FunctionNode;
      if (node != null)
      {
        if (_context != null)
        {
          // With a context, both sides must also have equal contexts; without one, the other node
          // must have none too.
          return _nameSource.CleanedEquals(node._nameSource, StringComparison.OrdinalIgnoreCase)
            && _arguments.CleanedEquals(node._arguments)
            && _context.CleanedEquals(node._context);
        }
        else
        {
          return node._context == null
            && _nameSource.CleanedEquals(node._nameSource, StringComparison.OrdinalIgnoreCase)
            && _arguments.CleanedEquals(node._arguments);
        }
      }

      return false;
    }

  /// <summary>
  /// Expression node type as enumerated value.
  /// </summary>
  public override ExpressionNodeType NodeType
    {
        get { return ExpressionNodeType.Function; }
    }

    /// <summary>
    /// Gets the hash code for this instance.
    /// </summary>
    /// <returns>
    /// A 32-bit signed integer hash code.
    /// </returns>
    public override int GetHashCode()
    {
      // Uses only the name, hashed ignoring case under the current culture to agree with equality.
      return StringComparer.CurrentCultureIgnoreCase.GetHashCode(Name);
    }

    /// <summary>
    /// Determines whether the specified obj is equal to this instance.
    /// </summary>
    /// <param name="obj">The obj.</param>
    /// <returns>
    /// 	<c>true</c> if the specified obj is equal; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      if (!(obj is FunctionNode))
      {
        return false;
      }

      return CheckNonNullEquality(this, (FunctionNode)obj);
    }

    /// <summary>
    /// Implements operator ==.
    /// </summary>
    /// <param name="node1">The first node.</param>
    /// <param name="node2">The second node.</param>
    /// <returns>
    /// True, if both nodes are equal, otherwise false.
    /// </returns>
    public static bool operator ==(FunctionNode node1, FunctionNode node2)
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
    public static bool operator !=(FunctionNode node1, FunctionNode node2)
    {
      return !(node1 == node2);
    }

    private static bool CheckNonNullEquality(FunctionNode node1, FunctionNode node2)
    {
      if (CultureInfo.CurrentCulture.CompareInfo.Compare(node1.Name, node2.Name, CompareOptions.IgnoreCase) != 0)
      {
        return false;
      }

      // The contexts must compare equal, and arguments must be equal by member identity.
      if (ExpressionNode.Compare(node1.Context, node2.Context) != 0)
      {
        return false;
      }

      return node1.Arguments == node2.Arguments;
    }
    #endregion

    internal override bool ReplaceChild(ExpressionNode child, ExpressionNode replacement)
    {
      // Replacing the context: a null replacement removes it, and its leading spacing moves back
      // onto the name.
      if (ReferenceEquals(_context, child))
      {
        if (_context != null)
        {
          _context.Parent = null;

          if (replacement == null)
          {
            _nameSource = _nameSource.ReplaceLeadingTrailingCleanedSpans(_context.LeadingText, _nameSource.CleanedTrailingSpan);
            _name = new Lazy<string>(() => GetName(_nameSource));
          }
          else
          {
            // A new context takes the old one's spacing in place.
            replacement.ReplaceLeadingTrailingText(_context.LeadingText, _context.TrailingText);
          }
        }
        else if(replacement != null)
        {
          // Adding a context where there was none moves the name's leading spacing onto the new
          // context, so the text still starts the same.
          replacement.ReplaceLeadingTrailingText(_nameSource.CleanedLeadingSpan, replacement.TrailingText);
          _nameSource = _nameSource.ReplaceLeadingTrailingCleanedSpans(CleanedSpan.Empty, _nameSource.CleanedTrailingSpan);
          _name = new Lazy<string>(() => GetName(_nameSource));
        }

        _context = replacement;
        if (_context != null)
        {
          _context.Parent = this;
        }
        return true;
      }
      else if (replacement.NodeType == ExpressionNodeType.ArgumentList && ReferenceEquals(_arguments, child))
      {
        if (_arguments != null)
        {
          _arguments.Parent = null;
        }

        _arguments = (ArgumentListNode)replacement;
        if (_arguments != null)
        {
          _arguments.Parent = this;
        }
        return true;
      }
      return false;
    }
  }

}
