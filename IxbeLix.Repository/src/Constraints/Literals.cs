/*
 * Holds one public default message and internal composite format strings; numbered placeholders
 * such as {0} are filled in order by a formatter like string.Format to produce expression text for
 * comparisons, ranges, length and digit limits, list membership, pattern matches and whitespace
 * checks.
 */
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.Constraints;

namespace IxbeLix.Repository.Constraints
{
  public static class Literals
  {
    public const string DefaultAllowMessage = "Assigned value not an allowed value";
    
    /// <summary>
    /// Needs three format arguments; passing fewer makes string.Format throw a FormatException.
    /// </summary>
    internal const string BetweenExpression = "IsBetween({0}, {1}, {2})";
    internal const string EqualExpression = "{0} = {1}";
    internal const string GreaterThanExpression = "{0} > {1}";
    internal const string GreaterThanOrEqualExpression = "{0} >= {1}";
    internal const string LessThanExpression = "{0} < {1}";
    internal const string LessThanOrEqualExpression = "{0} <= {1}";
    /// <summary>
    /// Uses one placeholder, so any extra format arguments are ignored.
    /// </summary>
    internal const string LimitToValueListExpression = "_IsInFieldValueList({0})";
    /// <summary>
    /// Formatting with "Name" and 50 gives "Length(Name) &lt;= 50".
    /// </summary>
    internal const string MaximumLengthExpression = "Length({0}) <= {1}";
    internal const string MinimumLengthExpression = "Length({0}) >= {1}";
    internal const string NotNullExpression = "{0} = null";
    internal const string NumberOfDigitsExpression = "NumDigits({0}) <= {1}";
    internal const string NumberOfFractionDigitsExpression = "NumFracDigits({0}) <= {1}";
    /// <summary>
    /// Two tokens
    /// </summary>
    internal const string PatternMaskExpression = "IsRegexMatch({1}, {0})";
    internal const string WhiteSpaceExpression = "HasWhitespace({0})";
  }
}
