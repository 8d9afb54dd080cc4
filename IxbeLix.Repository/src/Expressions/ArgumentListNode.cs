namespace IxbeLix.Repository.Expressions
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Globalization;
  using System.Text;
  using System.Linq;

  using IxbeLix.Common.Exceptions;
  using IxbeLix.Common.Utilities;

  /// <summary>
  /// Represents a list of arguments.
  /// </summary>
  [Serializable]
  public sealed class
    ArgumentListNode : CompositeNode,
                       IEnumerable<ExpressionNode>
  {
    #region Member Variables

    /// <summary>
    /// Kept in step with _members.Count; Add and RemoveAt adjust both together, and a zero count
    /// means the lists may still be null.
    /// </summary>
    private int _memberCount;
    private bool _hasNamedArgs;
    /// <summary>
    /// Parallel to _members: one entry per argument, CleanedSpan.Empty for a positional one, so
    /// index i names _members[i].
    /// </summary>
    private List<CleanedSpan> _memberNames;
    private List<ExpressionNode> _members;
    /// <summary>
    /// Shared empty result so ToArray on an empty list allocates nothing; callers must not write
    /// into it.
    /// </summary>
    private static readonly ExpressionNode[] _emptyArray = new ExpressionNode[0];

    #endregion

    #region Properties

    /// <summary>
    /// Gets whether the argument list contains named arguments.
    /// </summary>
    public bool HasNamedArgs
    {
      get { return _hasNamedArgs; }
    }

    /// <summary>
    /// Gets the argument list member names if the list contains is named arguments, otherwise
    /// returns null.
    /// </summary>
    public List<string> MemberNames
    {
      get
      {
        // Returns a fresh list of cleaned names, so changes to the result never reach the node;
        // positional entries come back as empty strings.
        var memberNames = _memberNames;
        if (memberNames == null)
        {
          return null;
        }

        return memberNames.Select(member => member.CleanedValue).ToList();
      }
    }

    #endregion

    #region Accessors

    /// <summary>
    /// Gets an expression node in the argument list by index.
    /// </summary>
    public ExpressionNode this[int index]
    {
      get { return _members[index]; }
    }

    internal ExpressionNode this[string argName]
    {
      get
      {
        // Throws if no argument was ever added, because _memberNames is only created by the first
        // Add.
        for (int index = 0; index < _memberNames.Count; index++)
        {
          // Names are matched with the current culture, so the same lookup can resolve differently
          // under another culture.
          if (_memberNames[index].Equals(argName, StringComparison.CurrentCulture))
          {
            return _members[index];
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Return the argument list as an array of ExpressionNodes.
    /// </summary>
    /// <returns>The argument list as an array of expression nodes.</returns>
    public ExpressionNode[] ToArray()
    {
      // Returns the shared empty array, not a new one, when there are no members.
      if (_memberCount == 0)
      {
        return _emptyArray;
      }

      return _members.ToArray();
    }

    /// <summary>
    /// Gets the number of argument list members.
    /// </summary>
    public int Count
    {
      get { return _memberCount; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// The lists are emptied but kept, and _hasNamedArgs stays as it was.
    /// </summary>
    internal void Clear()
    {
      _memberCount = 0;
      _memberNames?.Clear();
      _members?.Clear();
    }

    /// <summary>
    /// Removes an argument at a specified index in the list.
    /// </summary>
    /// <param name="index">
    /// The index of the argument to remove from the list.
    /// </param>
    internal void RemoveAt(int index)
    {
      // Both parallel lists drop the same index so names stay aligned with values.
      if (index >= 0 && index < Count)
      {
        _memberNames?.RemoveAt(index);

        _members?.RemoveAt(index);

        _memberCount--;
      }
      else
      {
        throw new RuleException("The index is out of bounds.");
      }
    }

    /// <summary>
    /// Add a named argument to the argument list.
    /// </summary>
    /// <param name="argumentName">
    /// The name of the argument to add to the list.
    /// </param>
    /// <param name="value">
    /// The argument value expression node.
    /// </param>
    internal void Add(CleanedSpan argumentName, ExpressionNode value)
    {
      // The positional Add first appends an empty name slot; that slot, at the new last index, is
      // then overwritten with the real name.
      Add(value);
      _memberNames[_memberCount - 1] = argumentName;
      // Once set, this flag stays true; rendering still checks each name's length, so positional
      // entries mixed in render bare.
      _hasNamedArgs = true;
    }

    /// <summary>
    /// Add a named argument to the argument list.
    /// </summary>
    /// <param name="argumentName">
    /// The name of the argument to add to the list.
    /// </param>
    /// <param name="value">
    /// The argument value expression node.
    /// </param>
    public void Add(string argumentName, ExpressionNode value)
    {
      Add(new CleanedSpan(argumentName), value);
    }

    /// <summary>
    /// Add an expression node to the argument list.
    /// </summary>
    /// <param name="value">
    /// The expression nodes to add to the argument list.
    /// </param>
    public void Add(ExpressionNode value)
    {
      // The lists are created lazily and recreated whenever the count is zero, so a list that was
      // cleared starts over with new lists.
      if (_memberCount == 0)
      {
        _members = new List<ExpressionNode>();
        _memberNames = new List<CleanedSpan>();
      }

      _memberCount++;
      // The list takes ownership of the node as its parent before storing it.
      value.Parent = this;
      _members.Add(value);
      _memberNames.Add(CleanedSpan.Empty);
    }

    /// <summary>
    /// Render the argument list expression as a string.
    /// </summary>
    /// <returns>
    /// The argument list expression.
    /// </returns>
    public override string BuildNodeExpression()
    {
      return BuildNodeExpression(CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Render the argument list expression as a string.
    /// </summary>
    /// <param name="cultureInfo">
    /// The culture info.
    /// </param>
    /// <returns>
    /// The argument list expression.
    /// </returns>
    public override string BuildNodeExpression(CultureInfo cultureInfo)
    {
      StringBuilder builder = new StringBuilder(ExpressionNode.AverageExpressionStringCapacity);
      CultureState cultureState = new CultureState(cultureInfo);
      this.BuildNodeExpression(ref builder, ref cultureState);
      return builder.ToString();
    }
        /// <summary>
        /// Render the argument list expression as a string.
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
      // An empty list renders nothing, so a call with no arguments renders as just its
      // parentheses.
      if (_memberCount <= 0)
        return;
      for (int index = 0; index < _memberCount; ++index)
      {
        if (index > 0)
          builder.Append(cultureState.SeparatorState.ListSeparator[0]);
        if (_hasNamedArgs)
        {
          // Named entries render as name:value; empty names fall through to the plain value.
          if (_memberNames[index].Length > 0)
          {

            _memberNames[index].AppendValue(builder);
            builder.Append(':');
            _members[index].BuildNodeExpression(ref builder, ref cultureState);
            continue;
          }
        }

        _members[index].BuildNodeExpression(ref builder, ref cultureState);
      }
    }

    /// <summary>
    /// Cleaned form: spacing is dropped and names come from their cleaned values, for use by
    /// hashing and equality of cleaned text.
    /// </summary>
    internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
    {
      if (_memberCount <= 0)
      {
        return;
      }

      for (int index = 0; index < _memberCount; ++index)
      {
        if (index > 0)
        {
          builder.Append(cultureState.SeparatorState.ListSeparator);
        }

        if (_hasNamedArgs)
        {
          if (_memberNames[index].Length > 0)
          {
            _memberNames[index].AppendCleanedValue(builder);
            builder.Append(':');
            _members[index].BuildCleanedNodeExpression(builder, cultureState);
            continue;
          }
        }

        _members[index].BuildCleanedNodeExpression(builder, cultureState);
      }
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
        get { return ExpressionNodeType.ArgumentList.ToString(); }
    }

    #endregion

    #region Miscellaneous

    /// <summary>
    /// Expression node type as enumerated value.
    /// </summary>
    public override ExpressionNodeType NodeType
    {
        get { return ExpressionNodeType.ArgumentList; }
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
      // A null sorts before any list; a different node type orders by ordinal comparison of the
      // type names.
      if (obj == null)
      {
        return 1;
      }

      if (!(obj is ArgumentListNode))
      {
        return String.CompareOrdinal(GetType().Name, obj.GetType().Name);
      }

      ArgumentListNode other = (ArgumentListNode)obj;
      // Lists of equal length compare member by member; otherwise the longer list is greater, e.g.
      // 3 members against 2 gives 1.
      if (this._memberCount == other._memberCount)
      {
        if (_memberCount == 0)
        {
          return 0;
        }

        for (int index = 0; index < _memberCount; index++)
        {
          int compare = ExpressionNode.Compare(this._members[index], other._members[index]);
          if (compare != 0)
          {
            return compare;
          }
        }

        return 0;
      }
      else
      {
        if (this._memberCount > other._memberCount)
        {
          return 1;
        }

        return -1;
      }
    }

    /// <summary>
    /// Intentionally empty: the list holds no spacing of its own, so outer text stays with the
    /// surrounding function.
    /// </summary>
    internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
    {
    }

    internal override int GetCleanedHashCode()
    {
      if(_members == null || _members.Count== 0 )
      {
        return 0;
      }

      // Each name and value feed the hash, so f(a:1) and f(b:1) hash differently; the name uses an
      // ordinal, case-sensitive hash to match CleanedEquals.
      int hashCode = HashCodeUtility.CombinePersistableHashCode(_memberNames[0].GetCleanedHashCode_Ordinal(), _members[0].GetCleanedHashCode());
      for(int i = 1; i < _memberCount; i++)
      {
        hashCode = HashCodeUtility.CombinePersistableHashCode(
          hashCode, 
          _memberNames[i].GetCleanedHashCode_Ordinal(), 
          _members[i].GetCleanedHashCode());
      }

      return hashCode;
    }

    internal override bool CleanedEquals(ExpressionNode other)
    {
      ArgumentListNode node = other as ArgumentListNode;
      if (node == null)
      {
        return false;
      }

      // Two lists that never had members are equal; a list that was cleared has an empty, non-null
      // list and reaches the count check instead.
      if(_members == null && node._members == null )
      {
        // Equal
        return true;
      }
      else if(_members == null && node._members != null
        || _members != null && node._members == null 
        || this._members.Count != node._members.Count)
      {
        // not equal
        return false;
      }

      for(int i = 0; i < _members.Count; i++ )
      {
        // Names compare ordinally and case-sensitively, in line with the ordinal hash above.
        if (!_memberNames[i].CleanedEquals(node._memberNames[i], StringComparison.Ordinal)
          || !this._members[i].CleanedEquals(node._members[i]))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Gets the hash code for this instance.
    /// </summary>
    /// <returns>
    /// A 32-bit signed integer hash code.
    /// </returns>
    public override int GetHashCode()
    {
      if (this._memberCount == 0)
      {
        return 0;
      }

      // XOR of member hashes ignores order, so lists equal by reference always match, and
      // reordered lists collide.
      int hashCode = this._members[0].GetHashCode();
      for (int i = 1; i < _members.Count; i++)
      {
        hashCode ^= _members[i].GetHashCode();
      }

      return hashCode;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.</returns>
    public IEnumerator<ExpressionNode> GetEnumerator()
    {
      // A list that never had members yields an empty enumerator instead of throwing.
      if (_members == null)
      {
        return new List<ExpressionNode>().GetEnumerator();
      }

      return _members.GetEnumerator();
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

      if (!(obj is ArgumentListNode))
      {
        return false;
      }

      // Equality here is by member identity: two lists with separately built but identical members
      // are not equal.
      return CheckNonNullEquality(this, (ArgumentListNode)obj);
    }

    /// <summary>
    /// Implements operator ==.
    /// </summary>
    /// <param name="node1">The first node.</param>
    /// <param name="node2">The second node.</param>
    /// <returns>
    /// True, if both nodes are equal, otherwise false.
    /// </returns>
    public static bool operator ==(ArgumentListNode node1, ArgumentListNode node2)
    {
      if ((object)node2 == null)
      {
        return (object)node1 == null;
      }
      else if ((object)node1 == null)
      {
        return false;
      }

      return ArgumentListNode.CheckNonNullEquality(node1, node2);
    }

    /// <summary>
    /// Implements operator !=.
    /// </summary>
    /// <param name="node1">The first node.</param>
    /// <param name="node2">The second node.</param>
    /// <returns>
    /// True, if both nodes are not equal, otherwise false.
    /// </returns>
    public static bool operator !=(ArgumentListNode node1, ArgumentListNode node2)
    {
      return !(node1 == node2);
    }

    private static bool CheckNonNullEquality(ArgumentListNode node1, ArgumentListNode node2)
    {
      if (node1._memberCount != node2._memberCount)
      {
        return false;
      }

      for (int index = 0; index < node1._memberCount; index++)
      {
        // Reference equality, not value equality, which matches the order-independent hash being
        // consistent for equal lists.
        if (!ReferenceEquals(node1._members[index], node2._members[index]))
        {
          return false;
        }
      }

      return true;
    }

    #endregion

    internal override bool ReplaceChild(ExpressionNode child, ExpressionNode replacement)
    {
      for (int index = 0; index < _memberCount; index++)
      {
        if (ReferenceEquals(_members[index], child))
        {
          // The replacement takes over the spacing of the node it replaces before it is stored, so
          // the rendered text keeps its layout.
          replacement.ReplaceLeadingTrailingText(_members[index]);
          // The old child is detached before the new one is attached as a child of this list.
          _members[index].Parent = null;
          _members[index] = replacement;
          _members[index].Parent = this;
          return true;
        }
      }

      return false;
    }

    internal bool ReplaceNamedArgument(string argName, string newArgName, ExpressionNode newNode)
    {
      for(var index = 0; index < _memberNames.Count; index++)
      {
        var arg = _memberNames[index];
        // Names match with the current culture, as in the name indexer.
        if(arg.Equals(argName, StringComparison.CurrentCulture))
        {
          if(newArgName != argName)
          {
            // A renamed argument keeps the old name's leading and trailing spacing.
            _memberNames[index] = new CleanedSpan(newArgName)
              .ReplaceLeadingTrailingCleanedSpans(arg.CleanedLeadingSpan, arg.CleanedTrailingSpan);
          }
          // The old node is detached and the new node attached as a child of this list, as in ReplaceChild.
          _members[index].Parent = null;
          _members[index] = newNode;
          _members[index].Parent = this;
          return true;
        }
      }
      return false;
    }
  }
}
