/*
 * Holds a range of a source string plus an inner cleaned range, with surrounding whitespace and
 * any wrapping parentheses that IsParenthesesClean accepts stripped off. All indices, raw and
 * cleaned, are absolute positions in the shared source string, never relative to the span. The
 * constructor works out the cleaned bounds once. The search, compare, hash and append members then
 * read only the cleaned range, and the leading and trailing members expose the text cut away. The
 * operator nodes keep one span per operator and rebuild it with ReplaceLeadingTrailingCleanedSpans
 * when neighbouring text moves.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace IxbeLix.Repository.Expressions
{
  internal struct CleanedSpan
  {
    /// <summary>
    /// Shared and never changed; substrings and splits point into this same string rather than
    /// copying it.
    /// </summary>
    private readonly string _source;

    /// <summary>
    /// _startIndex and _length give the raw range; the cleaned bounds below are inclusive and lie
    /// inside it.
    /// </summary>
    private readonly int _startIndex;
    private readonly int _length;
    private readonly int _cleanedStartIndex;
    private readonly int _cleanedEndIndex;

    private static readonly TextInfo InvariantTextInfo;

    /// <summary>
    /// Has a cleaned length of 0: the constructor yields start 0 and end -1 for an empty source.
    /// </summary>
    public static readonly CleanedSpan Empty;

    static CleanedSpan()
    {
      Empty = new CleanedSpan(string.Empty);
      InvariantTextInfo = CultureInfo.InvariantCulture.TextInfo;
    }

    public CleanedSpan(string source)
      : this(source, 0, source.Length, 0, source.Length - 1)
    {
    }

    public CleanedSpan(string source, int startIndex, int length)
      : this(source, startIndex, length, startIndex, startIndex + length - 1)
    {
    }

    /// <summary>
    /// Walks forward from cleanedStartIndex, skipping whitespace and peeling matched outer
    /// parentheses, then trims trailing whitespace. For "( x )" with bounds 0..4, if
    /// IsParenthesesClean accepts 0..4, the end drops to 3, the index moves past '(' and the space
    /// and stops at 2, and the result is "x" at 2..2. For all-whitespace input such as "   ", the
    /// start ends at 3 and the end at 2, giving a cleaned length of 0.
    /// </summary>
    public CleanedSpan(string source, int startIndex, int length, int cleanedStartIndex, int cleanedEndIndex)
    {
      int endIdx = cleanedEndIndex;
      int startIdx;
      for (startIdx = cleanedStartIndex; startIdx <= cleanedEndIndex; startIdx++)
      {
        char c = source[startIdx];
        if (c.Equals('('))
        {
          endIdx = GetLastNonWhitespaceIndex(source, cleanedStartIndex, endIdx);
          if (!IsParenthesesClean(source, startIdx, endIdx))
          {
            break;
          }
          // Dropping the closing character here while the loop's increment drops the '(' removes
          // one wrapping pair per pass, so nested pairs are peeled in turn.
          endIdx--;
          continue;
        }
        if (!char.IsWhiteSpace(c))
        {
          break;
        }
      }
      _cleanedStartIndex = startIdx;
      _cleanedEndIndex = GetLastNonWhitespaceIndex(source, _cleanedStartIndex, endIdx);

      _startIndex = startIndex;
      _length = length;

      _source = source;
    }

    /// <summary>
    /// Feeds characters from the '(' into a ParserClean and succeeds only if it first reports clean
    /// exactly at endIndex, so "(a)+(b)" is rejected because it turns clean at the first ')'.
    /// </summary>
    private static bool IsParenthesesClean(string source, int index, int endIndex)
    {
      ParserClean cleaner = new ParserClean();
      for (; index <= endIndex; index++)
      {
        cleaner.CleanChar(source[index]);
        if (cleaner.IsClean)
        {
          return (index == endIndex);
        }
      }
      return false;
    }

    /// <summary>
    /// Scans backward but never tests startIndex itself, so it returns startIndex when everything
    /// after it is whitespace, and returns lastNonWhitespaceIndex unchanged when that is below
    /// startIndex.
    /// </summary>
    private static int GetLastNonWhitespaceIndex(string source, int startIndex, int lastNonWhitespaceIndex)
    {
      int endIdx;
      for (endIdx = lastNonWhitespaceIndex; endIdx > startIndex; endIdx--)
      {
        if (!char.IsWhiteSpace(source[endIdx]))
        {
          break;
        }
      }
      return endIdx;
    }

    public string Source
    {
      get { return _source; }
    }

    public int StartIndex
    {
      get { return _startIndex; }
    }

    public int EndIndex
    {
      get { return _startIndex + _length - 1; }
    }

    public int Length
    {
      get { return _length; }
    }

    public string Value
    {
      get { return _source.Substring(_startIndex, _length); }
    }

    public string CleanedLeadingText
    {
      get { return _source.Substring(_startIndex, _cleanedStartIndex - _startIndex); }
    }

    public string CleanedTrailingText
    {
      // Length works out to EndIndex - _cleanedEndIndex, which is the raw text after the cleaned
      // end.
      get { return _source.Substring(_cleanedEndIndex + 1, _startIndex + _length - _cleanedEndIndex - 1); }
    }
  
    public string CleanedValue
    {
      get { return _source.Substring(_cleanedStartIndex, _cleanedEndIndex - _cleanedStartIndex + 1); }
    }

    public int CleanedLength
    {
      get { return _cleanedEndIndex - _cleanedStartIndex + 1; }
    }

    public int CleanedStartIndex
    {
      get { return _cleanedStartIndex; }
    }

    public int CleanedEndIndex
    {
      get { return _cleanedEndIndex; }
    }

    /// <summary>
    /// The new span reruns the cleaning pass on the leading text, so its Value is the full leading
    /// text while its own cleaned range may be narrower.
    /// </summary>
    public CleanedSpan CleanedLeadingSpan
    {
      get { return new CleanedSpan(_source, _startIndex, _cleanedStartIndex - _startIndex); }
    }

    public CleanedSpan CleanedTrailingSpan
    {
      get { return new CleanedSpan(_source, _cleanedEndIndex + 1, EndIndex - _cleanedEndIndex); }
    }

    public override string ToString()
    {
      return Value;
    }

    /// <summary>
    /// Takes an absolute index into the source and does no check against the span's bounds.
    /// </summary>
    public char GetCharAt(int index)
    {
      return _source[index];
    }

    public bool IsCharAt(int index, char character)
    {
      return (_source[index] == character);
    }

    public bool IsNotCharAt(int index, char character)
    {
      return (_source[index] != character);
    }

    public bool Contains(char character)
    {
      // IndexOf returns -1 or an index inside the cleaned range, so testing against the cleaned
      // start is enough.
      return IndexOf(character) >= _cleanedStartIndex;
    }

    public bool Contains(string text, StringComparison comparisonType)
    {
      return _source.IndexOf(text, _cleanedStartIndex, CleanedLength, comparisonType) > -1;
    }

    public bool Contains(string[] texts, StringComparison comparisonType)
    {
      for(int i = 0; i < texts.Length; i++)
      {
        if(Contains(texts[i], comparisonType))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The argument is an absolute source index, and the new span runs from it to the current
    /// cleaned end.
    /// </summary>
    public CleanedSpan Substring(int cleanedStartIndex)
    {
      return new CleanedSpan(_source, cleanedStartIndex, _cleanedEndIndex - cleanedStartIndex + 1);
    }

    public CleanedSpan Substring(int cleanedStartIndex, int length)
    {
      return new CleanedSpan(_source, cleanedStartIndex, length);
    }

    /// <summary>
    /// Sets the raw and cleaned bounds separately. The constructor may then strip more whitespace
    /// or parentheses from the cleaned range.
    /// </summary>
    public CleanedSpan Substring(int cleanedStartIndex, int length, int startIndex, int endIndex)
    {
      return new CleanedSpan(_source, startIndex, endIndex - startIndex + 1, cleanedStartIndex, cleanedStartIndex + length - 1);
    }

    public bool Equals(string text, StringComparison comparisonType)
    {
      // The length test first keeps String.Compare from reading past the cleaned range.
      return text.Length == CleanedLength && String.Compare(_source, _cleanedStartIndex, text, 0, CleanedLength, comparisonType) == 0;
    }

    public int CompareTo(CleanedSpan other, StringComparison comparisonType)
    {
      return String.Compare(CleanedValue, other.CleanedValue, comparisonType);
    }

    public int IndexOf(char character)
    {
      return _source.IndexOf(character, _cleanedStartIndex, CleanedLength);
    }

    public int LastIndexOf(char character)
    {
      return _source.LastIndexOf(character, _cleanedEndIndex, CleanedLength);
    }

    public int IndexOfAny(char[] anyOf)
    {
      return _source.IndexOfAny(anyOf, _cleanedStartIndex, CleanedLength);
    }

    public int LastIndexOfAny(char[] anyOf)
    {
      return _source.LastIndexOfAny(anyOf, _cleanedEndIndex, CleanedLength);
    }

    public bool StartsWith(string value, StringComparison comparisonType)
    {
      if (value.Length > CleanedLength)
      {
        return false;
      }
      return String.Compare(_source, _cleanedStartIndex, value, 0, value.Length, comparisonType) == 0;
    }

    public bool EndsWith(string value, StringComparison comparisonType)
    {
      if (value.Length > CleanedLength)
      {
        return false;
      }
      // Aligns value with the cleaned end; for "abc" and "bc", the comparison starts at 2 + 1 - 2
      // = 1.
      return String.Compare(_source, _cleanedEndIndex + 1 - value.Length, value, 0, value.Length, comparisonType) == 0;
    }

    internal bool EndsWith(char character)
    {
      if (CleanedLength < 1)
      {
        return false;
      }
      return _source[_cleanedEndIndex] == character;
    }

    public Match MatchRegex(Regex regex, int startIndex, int length)
    {
      return regex.Match(_source, startIndex, length);
    }

    public void AppendValue(StringBuilder builder)
    {
      builder.Append(_source, _startIndex, _length);
    }

    public void AppendCleanedValue(StringBuilder builder)
    {
      builder.Append(_source, _cleanedStartIndex, CleanedLength);
    }

    public void AppendLeadingText(StringBuilder builder)
    {
      if (_cleanedStartIndex == _startIndex)
      {
        return;
      }
      builder.Append(_source, _startIndex, _cleanedStartIndex - _startIndex);
    }

    public void AppendTrailingText(StringBuilder builder)
    {
      if (_cleanedEndIndex == EndIndex)
      {
        return;
      }
      builder.Append(_source, _cleanedEndIndex + 1, EndIndex - _cleanedEndIndex);
    }

    /// <summary>
    /// Joins the other spans' raw values around this cleaned value. For leading " (", cleaned "x"
    /// and trailing ") ", the result is " (x) " with cleaned bounds 2..2 before the constructor
    /// recleans it.
    /// </summary>
    public CleanedSpan ReplaceLeadingTrailingCleanedSpans(CleanedSpan leadingText, CleanedSpan trailingText)
    {
      StringBuilder builder = new StringBuilder();
      leadingText.AppendValue(builder);
      AppendCleanedValue(builder);
      trailingText.AppendValue(builder);

      return new CleanedSpan(builder.ToString(), 0, builder.Length, leadingText.Length, leadingText.Length + CleanedLength - 1);
    }

    /// <summary>
    /// Null is treated as empty. An empty replacement gives a cleaned end one below the cleaned
    /// start, which is a cleaned length of 0.
    /// </summary>
    public CleanedSpan ReplaceCleanedValue(string newCleanValue)
    {
      if(newCleanValue == null)
      {
        newCleanValue = string.Empty;
      }
      string newValue = CleanedLeadingText + newCleanValue + CleanedTrailingText;
      return new CleanedSpan(newValue, 0, newValue.Length, CleanedStartIndex - StartIndex, (CleanedStartIndex - StartIndex) + (newCleanValue.Length - 1));
    }

    /// <summary>
    /// Clamps to the cleaned start and returns the cleaned end, not -1, when only whitespace
    /// remains.
    /// </summary>
    public int IndexOfNonWhitespace(int startIndex)
    {
      if (startIndex < _cleanedStartIndex)
      {
        startIndex = _cleanedStartIndex;
      }
      for (int i = startIndex; i <= _cleanedEndIndex; i++)
      {
        if (!char.IsWhiteSpace(_source[i]))
        {
          return i;
        }
      }
      return _cleanedEndIndex;
    }

    public int LastIndexOfNonWhitespace(int startIndex)
    {
      if (startIndex > _cleanedEndIndex)
      {
        startIndex = _cleanedEndIndex;
      }
      for (int i = startIndex; i >= _cleanedStartIndex; i--)
      {
        if (!char.IsWhiteSpace(_source[i]))
        {
          return i;
        }
      }
      // Mirrors IndexOfNonWhitespace and falls back to the cleaned start when nothing is found.
      return _cleanedStartIndex;
    }

    public bool IsEmptyOrAllDigits
    {
      get
      {
        if (CleanedLength == 0)
        {
          return true;
        }
        return IsAllDigits;
      }
    }

    public bool IsNotEmpty
    {
      get { return CleanedLength > 0; }
    }

    /// <summary>
    /// Also true for an empty cleaned range, since the loop never runs; char.IsDigit accepts any
    /// Unicode decimal digit.
    /// </summary>
    public bool IsAllDigits
    {
      get
      {
        for (int i = _cleanedStartIndex; i <= _cleanedEndIndex; i++)
        {
          if (!char.IsDigit(_source[i]))
          {
            return false;
          }
        }
        return true;
      }
    }

    /// <summary>
    /// The character at splitIndex goes to neither side. For "a+b" split at 1, lhs covers 0..0
    /// ("a") and rhs covers 2..2 ("b"), and each side is recleaned by the constructor.
    /// </summary>
    public void SplitAtIndex(int splitIndex, out CleanedSpan lhs, out CleanedSpan rhs)
    {
      lhs = Substring(CleanedStartIndex, (splitIndex - CleanedStartIndex), StartIndex, splitIndex - 1);
      rhs = Substring( (splitIndex + 1), (CleanedEndIndex - splitIndex), (splitIndex + 1), EndIndex);
    }

    public int GetCleanedHashCode_Ordinal()
    {
      if (CleanedLength == 0)
      {
        return 0;
      }
      int hashCode = _source[_cleanedStartIndex];
      for (int i = _cleanedStartIndex + 1; i <= _cleanedEndIndex; i++)
      {
        // The multiply wraps on overflow in the default unchecked context. For "ab": 97 * 129 =
        // 12513, and 12513 ^ 98 = 12419.
        hashCode = (hashCode * 129) ^ _source[i];
      }
      return hashCode;
    }

    public int GetCleanedHashCode_OrdinalCaseInsensitive()
    {
      if (CleanedLength == 0)
      {
        return 0;
      }
      // Upper-casing each character with the invariant culture gives "AB" and "ab" the same hash,
      // which matches ordinal ignore-case comparison.
      int hashCode = InvariantTextInfo.ToUpper(_source[_cleanedStartIndex]);
      for (int i = _cleanedStartIndex + 1; i <= _cleanedEndIndex; i++)
      {
        hashCode = (hashCode * 129) ^ InvariantTextInfo.ToUpper(_source[i]);
      }
      return hashCode;
    }

    /// <summary>
    /// Compares across two different source strings, using each span's own cleaned start.
    /// </summary>
    public bool CleanedEquals(CleanedSpan other, StringComparison comparisonType)
    {
      return other.CleanedLength == CleanedLength &&
             String.Compare(_source, _cleanedStartIndex, other._source, other._cleanedStartIndex, CleanedLength, comparisonType) == 0;
    }
  }
}
