/*
 * Provides the string helpers that scripts call at run time: substring, search, wildcard and regex
 * matching, case changes, trimming, escaping, formatting and comparison. It also provides a nested
 * Expressions class that builds expression-tree calls to those helpers. Each builder coerces its
 * operands with the EnsureCastTo extensions and calls ExpressionFactory.Call on a MethodInfo. That
 * MethodInfo is captured once, in a static readonly field, from a delegate bound to the helper, so
 * the helper itself only runs when the compiled expression is evaluated. Most helpers treat a null
 * string as empty or return a fixed value rather than throwing. The public matchers take an
 * isCaseSensitive flag and use it to pick between paired private implementations.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String {
	/// <summary>
	/// Everything here is static, so subclasses and the nested Expressions class reach the helpers
	/// without an instance.
	/// </summary>
	internal abstract class StringFunctionBase : PreResolvedArgumentsFunction {
		#region case sensitive and insensitive functions

		/// <summary>
		/// '*' matches any run of characters, including none, and '?' matches exactly one
		/// character; every other character must be equal as a char. The matcher is greedy and can
		/// step back: when a literal fails after a star, it retries with the star taking one more
		/// character. A null or empty value matches only a null pattern or one made only of stars.
		/// A non-empty value never matches a null or empty pattern.
		/// </summary>
		private static bool IsWildcardMatchCaseSensitive(string value, string pattern) {
			if (value == null || value.Length == 0) {
				if (pattern != null)
					return pattern.All(chr => chr == '*');

				return true;
			}
			if (pattern == null || pattern.Length == 0)
				return false;

			int valueIndex = 0;
			int patternIndex = 0;
			// Holds the pattern position just after the latest run of stars. It is at least 1 once
			// a star has been skipped, so 0 means no star has been seen and there is nothing to
			// step back to.
			int starIndex = 0;
			// Holds the value position where the first literal after the star last matched. A
			// retry starts one character past it.
			int starValueIndex = 0;
			// True while the star is swallowing value characters while it looks for the next
			// literal.
			bool isInRun = false;

			while (valueIndex < value.Length) {
				if (patternIndex < pattern.Length && (pattern[patternIndex] == value[valueIndex] || pattern[patternIndex] == '?')) {
					// The first literal matched after the star's run, so this value position is
					// recorded as the point a later failure resumes from.
					if (isInRun)
						starValueIndex = valueIndex;
					++valueIndex;
					++patternIndex;
					isInRun = false;
				}
				else if (isInRun)
					++valueIndex;
				else if (patternIndex < pattern.Length && pattern[patternIndex] == '*') {
					// Consecutive stars act as one star. If the stars end the pattern, they match
					// whatever is left of the value, so the method returns true at once.
					while (++patternIndex < pattern.Length) {
						if (pattern[patternIndex] != '*')
							break;
					}
					if (patternIndex == pattern.Length)
						return true;

					isInRun = true;
					starIndex = patternIndex;
				}
				else if (starIndex > 0) {
					// A literal failed, or the pattern ran out, after a star: the star takes one
					// more character than in the failed attempt.
					patternIndex = starIndex;
					valueIndex = starValueIndex + 1;
					isInRun = true;
				}
				else
					return false;
			}

			// The value is used up, so any pattern that is left must be stars only. "ab" matches
			// "ab**" but does not match "ab?".
			while (patternIndex < pattern.Length) {
				if (pattern[patternIndex] != '*')
					return false;
				++patternIndex;
			}

			return true;
		}

		/// <summary>
		/// Uses the same algorithm as the case-sensitive version. The only difference is that two
		/// characters are equal when their current-culture upper-case forms are equal, so the
		/// result can change with the thread's culture. '?' still matches any character.
		/// </summary>
		private static bool IsWildcardMatchCaseInsensitive(string value, string pattern) {
			if (value == null || value.Length == 0) {
				if (pattern != null)
					return pattern.All(chr => chr == '*');

				return true;
			}
			if (pattern == null || pattern.Length == 0)
				return false;

			int valueIndex = 0;
			int patternIndex = 0;
			int starIndex = 0;
			int starValueIndex = 0;
			bool isInRun = false;

			while (valueIndex < value.Length) {
				if (patternIndex < pattern.Length && (CultureInfo.CurrentCulture.TextInfo.ToUpper(pattern[patternIndex]) == CultureInfo.CurrentCulture.TextInfo.ToUpper(value[valueIndex])
					|| pattern[patternIndex] == '?')
				) {
					if (isInRun)
						starValueIndex = valueIndex;
					++valueIndex;
					++patternIndex;
					isInRun = false;
				}
				else if (isInRun)
					++valueIndex;
				else if (patternIndex < pattern.Length && pattern[patternIndex] == '*') {
					while (++patternIndex < pattern.Length) {
						if (pattern[patternIndex] != '*')
							break;
					}
					if (patternIndex == pattern.Length)
						return true;

					isInRun = true;
					starIndex = patternIndex;
				}
				else if (starIndex > 0) {
					// A literal failed, or the pattern ran out, after a star: the star takes one
					// more character than in the failed attempt.
					patternIndex = starIndex;
					valueIndex = starValueIndex + 1;
					isInRun = true;
				}
				else
					return false;
			}

			while (patternIndex < pattern.Length) {
				if (pattern[patternIndex] != '*')
					return false;
				++patternIndex;
			}

			return true;
		}

		private static bool ContainsCaseSensitive(string value, string pattern) {
			// An empty pattern is checked first and counts as found in every value, including a
			// null value.
			if (string.IsNullOrEmpty(pattern))
				return true;
			if (string.IsNullOrEmpty(value))
				return false;

			return value.Contains(pattern);
		}

		private static bool ContainsCaseInsensitive(string value, string pattern) {
			if (string.IsNullOrEmpty(pattern))
				return true;
			if (string.IsNullOrEmpty(value))
				return false;

			// Both strings are lower-cased with the current culture. The search that follows is
			// string.Contains, which compares ordinally.
			return value.ToLower().Contains(pattern.ToLower());
		}

		private static bool StartsWithCaseSensitive(string value, string pattern) {
			if (string.IsNullOrEmpty(pattern))
				return true;
			if (string.IsNullOrEmpty(value))
				return false;

			// string.StartsWith without a StringComparison uses current-culture comparison, unlike
			// the ordinal Contains above. The EndsWith helpers below behave the same way.
			return value.StartsWith(pattern);
		}

		private static bool StartsWithCaseInsensitive(string value, string pattern) {
			if (string.IsNullOrEmpty(pattern))
				return true;
			if (string.IsNullOrEmpty(value))
				return false;

			return value.ToLower().StartsWith(pattern.ToLower());
		}

		private static bool EndsWithCaseSensitive(string value, string pattern) {
			if (string.IsNullOrEmpty(pattern))
				return true;
			if (string.IsNullOrEmpty(value))
				return false;

			return value.EndsWith(pattern);
		}

		private static bool EndsWithCaseInsensitive(string value, string pattern) {
			if (string.IsNullOrEmpty(pattern))
				return true;
			if (string.IsNullOrEmpty(value))
				return false;

			return value.ToLower().EndsWith(pattern.ToLower());
		}
		#endregion case sensitive and insensitive functions

		/// <summary>
		/// Returns the first numChars characters, clamped to the string's length. "hello" with 3
		/// gives "hel", "hi" with 5 gives "hi", and any count below 1 gives an empty string.
		/// </summary>
		public static string LeftSubstring(string value, int numChars) {
			if (value == null || value.Length == 0 || numChars < 1)
				return string.Empty;
			if (numChars < value.Length)
				return value.Substring(0, numChars);

			return value;
		}

		/// <summary>
		/// Returns the last numChars characters, clamped the same way. "hello" with 3 takes
		/// Substring(2, 3) and gives "llo".
		/// </summary>
		public static string RightSubstring(string value, int numChars) {
			if (value == null || value.Length == 0 || numChars < 1)
				return string.Empty;
			if (numChars < value.Length)
				return value.Substring(value.Length - numChars, numChars);

			return value;
		}

		/// <summary>
		/// The start is zero-based. If the requested length runs past the end, the result is cut at
		/// the end: "hello" with start 1 and length 10 gives "ello".
		/// </summary>
		public static string MidSubstring(string value, int start, int length) {
			if (value == null || start >= value.Length || length < 1)
				return string.Empty;
			// The sum is computed as a long, so a start plus length above int.MaxValue cannot wrap
			// to a negative number and pass the test.
			if ((long)start + length <= value.Length)
				return value.Substring(start, length);

			return value.Substring(start);
		}

		/// <summary>
		/// Returns everything from the zero-based start onward. A start at or past the end gives an
		/// empty string.
		/// </summary>
		public static string MidNoLengthSubstring(string value, int start) {
			if (value == null || start >= value.Length)
				return string.Empty;

			return value.Substring(start);
		}

		/// <summary>
		/// Returns the character for the specified integer value
		/// </summary>
		/// <param name="value">Integer value which has a corresponding ASCII value</param>
		/// <returns>Corresponding ASCII character</returns>
		public static string ChrValue(int value) {
			// Only code points 0 through 127 produce a one-character string. Every other value
			// yields null, not an empty string.
			if (value >= 0x00 && value <= 0x7F)
				return Convert.ToChar(value).ToString();

			return null;
		}

		/// <summary>
		/// Formats with the current culture. A FormatException from a bad format string is turned
		/// into the engine's own exception, so scripts see a single error type.
		/// </summary>
		public static string Format(decimal value, string format) {
			try {
				return value.ToString(format);
			}
			catch (System.FormatException) {
				throw EngineExceptionFactory.InvalidFormatStringForFormatFunction();
			}
		}

		public static string Format(DateTime value, string format) {
			try {
				return value.ToString(format);
			}
			catch (System.FormatException) {
				throw EngineExceptionFactory.InvalidFormatStringForFormatFunction();
			}
		}

		/// <summary>
		/// Returns true when whitespace is at the first or last position, or when two whitespace
		/// characters are next to each other. A single space between other characters is allowed.
		/// "a b" is false, while " a", "a b " and "a  b" are true. A lone " " is true because its
		/// only character is at index 0.
		/// </summary>
		public static bool StringHasWhitespace(string value) {
			if (value == null)
				return false;

			bool hasPrevWhitespace = false;

			for (int i = 0; i < value.Length; ++i) {
				if (char.IsWhiteSpace(value[i])) {
					if (hasPrevWhitespace || i == 0 || i == value.Length - 1)
						return true;

					hasPrevWhitespace = true;
				}
				else
					hasPrevWhitespace = false;
			}

			return false;
		}

		/// <summary>
		/// Returns a zero-based, current-culture index, or -1 when the substring is absent. A null
		/// value is found only for a null or empty substring, at 0. A null substring against a
		/// non-null value also gives 0.
		/// </summary>
		public static int GetSubstringIndex(string value, string subString) {
			if (value == null)
				return subString == null || subString.Length == 0 ? 0 : -1;

			if (subString != null)
				return CultureInfo.CurrentCulture.CompareInfo.IndexOf(value, subString);

			return 0;
		}

		#region Regex Methods
		/// <summary>
		/// Null inputs become empty strings, so an empty pattern matches every value. A new Regex
		/// is built on every call, so an invalid pattern fails when the script runs.
		/// </summary>
		public static bool RegexMatch(string value, string pattern, bool isCaseSensitive) {
			if (value == null)
				value = string.Empty;
			if (pattern == null)
				pattern = string.Empty;

			var compareSensitivity = isCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase;
			var regex = new Regex(pattern, compareSensitivity);

			return regex.IsMatch(value);
		}

		/// <summary>
		/// Returns the text of the first match only. When nothing matches, Match.Value is an empty
		/// string.
		/// </summary>
		public static string RegexMatchSelect(string value, string pattern, bool isCaseSensitive) {
			if (value == null)
				value = string.Empty;
			if (pattern == null)
				pattern = string.Empty;

			var compareSensitivity = isCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase;
			var regex = new Regex(pattern, compareSensitivity);
			Match regexMatch = regex.Match(value);

			return regexMatch.Value;
		}

		/// <summary>
		/// The pattern may contain at most one capture group. With no group, every whole match is
		/// replaced. With one group, only the group's text in each match is replaced, and the rest
		/// of the match is kept. For value "a1b2", pattern "[a-z](\d)" and replacement "X", the
		/// result is "aXbX".
		/// </summary>
		public static string RegexMatchReplace(string value, string pattern, string replaceWith, bool isCaseSensitive) {
			if (value == null)
				value = string.Empty;
			if (pattern == null)
				pattern = string.Empty;
			if (replaceWith == null)
				replaceWith = string.Empty;

			RegexOptions compareSensitivity = isCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase;

			Regex regex = new Regex(pattern, compareSensitivity);

			StringBuilder sb = new StringBuilder();
			// GetGroupNumbers includes group 0, the whole match, so a length of 1 means no groups
			// and 2 means one group. The count reported in the error subtracts group 0.
			if (regex.GetGroupNumbers().Length < 1 || regex.GetGroupNumbers().Length > 2) {
				throw EngineExceptionFactory.InvalidNumberOfGroupsSpecifiedInSpecifiedRegex((regex.GetGroupNumbers().Length - 1).ToString(), regex.ToString());
			}

			int lastMatchIndex = 0;
			foreach (Match match in regex.Matches(value)) {
				// Handle the case of no parentheses - the replacement must be done against the whole match
				if (match.Groups.Count - 1 == 0) {
					sb.Append(regex.Replace(value, replaceWith));
					// Regex.Replace has already produced the complete result. Moving the index
					// past the end stops the tail append at the bottom from copying the value a
					// second time.
					lastMatchIndex = value.Length + 1;
					break;
				}
				if (match.Groups.Count - 1 == 1) {
					// The last group is the single capture group. The appends that follow copy
					// three pieces: the text from the previous match up to the group, then the
					// replacement, then the rest of the match after the group.
					Group group = match.Groups[match.Groups.Count - 1];
					// Add the beginning of the string
					// up to the beginning of the match
					sb.Append(value.Substring(lastMatchIndex, group.Index - lastMatchIndex));
					// do the pattern replace
					sb.Append(replaceWith);
					// Add the portion of the string past the end of the match till the end of the matched section
					sb.Append(value.Substring(group.Index + group.Length, match.Length - (group.Index + group.Length - match.Index)));
					lastMatchIndex = match.Index + match.Length;
				}
				else {
					throw EngineExceptionFactory.InvalidNumberOfGroupsSpecifiedInMatchedRegex((match.Groups.Count - 1).ToString(), regex.ToString());
				}
			}
			// Copies the text after the last match. When there was no match, lastMatchIndex is
			// still 0 and the whole value is copied unchanged.
			if (lastMatchIndex < value.Length) {
				sb.Append(value.Substring(lastMatchIndex));
			}
			return sb.ToString();
		}
		#endregion Regex Methods

		/// <summary>
		/// This helper and the Contains, StartsWith and EndsWith helpers below only route to the
		/// matching private implementation based on the flag.
		/// </summary>
		public static bool WildcardMatch(string value, string pattern, bool isCaseSensitive) {
			if (!isCaseSensitive) {
				return IsWildcardMatchCaseInsensitive(value, pattern);
			}

			return IsWildcardMatchCaseSensitive(value, pattern);
		}

		public static bool Contains(string value, string pattern, bool isCaseSensitive) {
			if (!isCaseSensitive)
				return ContainsCaseInsensitive(value, pattern);

			return ContainsCaseSensitive(value, pattern);
		}

		public static bool StartsWith(string value, string pattern, bool isCaseSensitive) {
			if (!isCaseSensitive)
				return StartsWithCaseInsensitive(value, pattern);

			return StartsWithCaseSensitive(value, pattern);
		}

		public static bool EndsWith(string value, string pattern, bool isCaseSensitive) {
			if (!isCaseSensitive)
				return EndsWithCaseInsensitive(value, pattern);

			return EndsWithCaseSensitive(value, pattern);
		}

		/// <summary>
		/// Title-casing follows the current culture's TextInfo rules. A null value gives an empty
		/// string.
		/// </summary>
		public static string ToTitleCase(string value) {
			if (value == null)
				return string.Empty;

			return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value);
		}

		/// <summary>
		/// Backslash, the double quote and the control characters \b, \f, \n, \r and \t become
		/// two-character escapes; every other character is copied unchanged. For example, a newline
		/// becomes a backslash followed by 'n'. No surrounding quotes are added.
		/// </summary>
		public static string EscapeJsonString(string value) {
			if (value == null) {
				return string.Empty;
			}

			var characters = new List<char>();

			foreach (var ch in value.ToCharArray()) {
				switch (ch) {
					case '\b':
						characters.Add('\\');
						characters.Add('b');
						break;
					case '\f':
						characters.Add('\\');
						characters.Add('f');
						break;
					case '\n':
						characters.Add('\\');
						characters.Add('n');
						break;
					case '\r':
						characters.Add('\\');
						characters.Add('r');
						break;
					case '\t':
						characters.Add('\\');
						characters.Add('t');
						break;
					case '\"':
						characters.Add('\\');
						characters.Add('\"');
						break;
					case '\\':
						characters.Add('\\');
						characters.Add('\\');
						break;
					default:
						characters.Add(ch);
						break;
				}
			}

			return new string(characters.ToArray());
		}


		/// <summary>
		/// string.Replace rejects an empty old value, so an empty or null substring returns the
		/// value unchanged instead. Matching is ordinal, and a null replaceWith removes each
		/// occurrence.
		/// </summary>
		public static string ReplaceSubstring(string value, string subString, string replaceWith) {
			if (value == null || value.Length == 0)
				return string.Empty;
			if (subString == null || subString.Length == 0)
				return value;

			return value.Replace(subString, replaceWith);
		}

		/// <summary>
		/// Lower-casing follows the current culture, so the result depends on the thread's culture.
		/// </summary>
		public static string ToLowerCase(string value) {
			if (value == null)
				return string.Empty;

			return CultureInfo.CurrentCulture.TextInfo.ToLower(value);
		}

		public static string ToUpperCase(string value) {
			if (value == null)
				return string.Empty;

			return CultureInfo.CurrentCulture.TextInfo.ToUpper(value);
		}
		/// <summary>
		/// SecurityElement.Escape turns &lt;, &gt;, &amp;, " and ' into XML entities. Unlike most
		/// helpers here, this one has no null-to-empty mapping.
		/// </summary>
		public static string EscapeXmlString(string value) {
			return SecurityElement.Escape(value);
		}

		/// <summary>
		/// Removes leading and trailing whitespace as defined by char.IsWhiteSpace. A null value
		/// gives an empty string.
		/// </summary>
		public static string TrimLeadingTrailingWhitespace(string value) {
			if (value == null)
				return string.Empty;

			return value.Trim();
		}

		/// <summary>
		/// Drops leading whitespace and cuts each inner run of whitespace down to its first
		/// character. A trailing run is dropped entirely. "  a \t b  " gives "a b", and "a\t b"
		/// gives "a\tb". A value made only of whitespace gives an empty string.
		/// </summary>
		public static string TrimAllWhitespace(string value) {
			if (value == null || value.Length == 0)
				return string.Empty;

			StringBuilder sb = new StringBuilder(value.Length);
			// Holds the index of the latest non-whitespace character, with int.MinValue meaning
			// none yet. The inequality test runs before the subtraction, so i - int.MinValue is
			// never computed.
			int lastWhitespaceLocation = int.MinValue; ;

			for (int i = 0; i < value.Length; ++i) {
				if (!char.IsWhiteSpace(value[i])) {
					sb.Append(value[i]);
					lastWhitespaceLocation = i;
				}
				else if (lastWhitespaceLocation != int.MinValue && i - lastWhitespaceLocation <= 1)
					sb.Append(value[i]);
			}

			// If the value ended in whitespace, one whitespace character was appended after the
			// last non-whitespace character, and it is cut off here.
			if (lastWhitespaceLocation != (value.Length - 1) && sb.Length > 0)
				return sb.ToString(0, sb.Length - 1);

			return sb.ToString();
		}

		public static bool StringIsNotNullOrEmpty(string value) {
			return !string.IsNullOrEmpty(value);
		}

		/// <summary>
		/// Null on either side is compared as an empty string, so null and "" compare equal. The
		/// result keeps string.Compare's sign convention.
		/// </summary>
		public static int ImplicitlyCompare(string lhs, string rhs, StringComparison comparison) {
			if (lhs == null)
				lhs = "";
			if (rhs == null)
				rhs = "";
			return string.Compare(lhs, rhs, comparison);
		}

		#region Expression Class
		/// <summary>
		/// Builds expression nodes that call the helpers above. Operands are converted to each
		/// helper's parameter types before the call node is created.
		/// </summary>
		public static class Expressions {
			/// <summary>
			/// This typed null is the separator for string.Join, which then puts nothing between
			/// the parts. The Length builder also compares against it.
			/// </summary>
			private static readonly ConstantExpression NullString = Expression.Constant(null, typeof(string));

			/// <summary>
			/// Takes the PropertyInfo of String.Length from a lambda when the type initializes. If
			/// the lambda body were not a member access after unwrapping, initialization would
			/// throw.
			/// </summary>
			private static readonly PropertyInfo _stringLengthPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<string, int>>)(value => value.Length)).Body)).Member;

			/// <summary>
			/// Each MethodInfo is taken from a delegate bound to its helper, so the delegate's
			/// signature decides which overload is captured.
			/// </summary>
			private static readonly MethodInfo _leftSubstringMethodInfo = new Func<string, int, string>(LeftSubstring).Method;
			private static readonly MethodInfo _rightSubstringMethodInfo = new Func<string, int, string>(RightSubstring).Method;
			private static readonly MethodInfo _midSubStringMethodInfo = new Func<string, int, int, string>(MidSubstring).Method;
			private static readonly MethodInfo _midNoLengthSubStringMethodInfo = new Func<string, int, string>(MidNoLengthSubstring).Method;
			private static readonly MethodInfo _chrValueMethodInfo = new Func<int, string>(ChrValue).Method;
			private static readonly MethodInfo _stringJoinMethodInfo = new Func<string, string[], string>(string.Join).Method;
			/// <summary>
			/// The decimal and DateTime delegate types select the two different Format overloads.
			/// </summary>
			private static readonly MethodInfo _decimalFormatMethodInfo = new Func<decimal, string, string>(Format).Method;
			private static readonly MethodInfo _dateTimeFormatMethodInfo = new Func<DateTime, string, string>(Format).Method;
			private static readonly MethodInfo _stringHasWhitespaceMethodInfo = new Func<string, bool>(StringHasWhitespace).Method;
			private static readonly MethodInfo _getSubstringIndexMethodInfo = new Func<string, string, int>(GetSubstringIndex).Method;

			#region Regex Method Infos
			private static readonly MethodInfo _regexMatchMethodInfo = new Func<string, string, bool, bool>(RegexMatch).Method;

			private static readonly MethodInfo _regexMatchReplaceMethodInfo = new Func<string, string, string, bool, string>(RegexMatchReplace).Method;

			private static readonly MethodInfo _regexSelectMethodInfo = new Func<string, string, bool, string>(RegexMatchSelect).Method;
			#endregion

			private static readonly MethodInfo _wildcardMatchMethodInfo = new Func<string, string, bool, bool>(WildcardMatch).Method;
			private static readonly MethodInfo _containsMethodInfo = new Func<string, string, bool, bool>(Contains).Method;
			private static readonly MethodInfo _startsWithMethodInfo = new Func<string, string, bool, bool>(StartsWith).Method;
			private static readonly MethodInfo _endsWithMethodInfo = new Func<string, string, bool, bool>(EndsWith).Method;
			private static readonly MethodInfo _toTitleCaseMethodInfo = new Func<string, string>(ToTitleCase).Method;
			private static readonly MethodInfo _replaceSubstringMethodInfo = new Func<string, string, string, string>(ReplaceSubstring).Method;
			private static readonly MethodInfo _toLowerCaseMethodInfo = new Func<string, string>(ToLowerCase).Method;
			private static readonly MethodInfo _toUpperCaseMethodInfo = new Func<string, string>(ToUpperCase).Method;
			private static readonly MethodInfo _escapeJsonMethodInfo = new Func<string, string>(EscapeJsonString).Method;
			private static readonly MethodInfo _escapeXmlMethodInfo = new Func<string, string>(EscapeXmlString).Method;
			private static readonly MethodInfo _trimLeadingTrailingWhitespaceMethodInfo = new Func<string, string>(TrimLeadingTrailingWhitespace).Method;
			private static readonly MethodInfo _trimAllWhitespaceMethodInfo = new Func<string, string>(TrimAllWhitespace).Method;
			private static readonly MethodInfo _stringIsNullOrEmptyMethodInfo = new Func<string, bool>(string.IsNullOrEmpty).Method;

			private static readonly MethodInfo _stringIsNotNullOrEmptyMethodInfo = new Func<string, bool>(StringIsNotNullOrEmpty).Method;
			private static readonly MethodInfo _stringImplicitCompareMethodInfo = new Func<string, string, StringComparison, int>(StringFunctionBase.ImplicitlyCompare).Method;

			/// <summary>
			/// This builder and most of the builders below only coerce their operands and emit one
			/// call to the helper captured above.
			/// </summary>
			public static Expression Left(Expression value, Expression numChars) {
				return ExpressionFactory.Call(_leftSubstringMethodInfo, value.EnsureCastToString(), numChars.EnsureCastToInt32());
			}

			public static Expression Right(Expression value, Expression numChars) {
				return ExpressionFactory.Call(_rightSubstringMethodInfo, value.EnsureCastToString(), numChars.EnsureCastToInt32());
			}

			public static Expression Mid(Expression value, Expression start, Expression length) {
				return ExpressionFactory.Call(_midSubStringMethodInfo, value.EnsureCastToString(), start.EnsureCastToInt32(), length.EnsureCastToInt32());
			}

			public static Expression MidNoLength(Expression value, Expression start) {
				return ExpressionFactory.Call(_midNoLengthSubStringMethodInfo, value.EnsureCastToString(), start.EnsureCastToInt32());
			}

			public static Expression Chr(Expression value) {
				return ExpressionFactory.Call(_chrValueMethodInfo, value.EnsureCastToInt32());
			}

			/// <summary>
			/// Each argument is cast to string and put into a new string[] that is built at
			/// evaluation time. The parts are joined with the null separator, so "ab" and "cd" give
			/// "abcd".
			/// </summary>
			public static Expression Join(Expression[] args) {
				Expression[] argsCast = new Expression[args.Length];
				for (int i = 0; i < args.Length; i++) {
					argsCast[i] = args[i].EnsureCastToString();
				}
				return ExpressionFactory.Call(_stringJoinMethodInfo, NullString, Expression.NewArrayInit(typeof(string), argsCast));
			}

			public static Expression FormatDecimal(Expression value, Expression format) {
				return ExpressionFactory.Call(_decimalFormatMethodInfo, value.EnsureCastToDecimal(), format.EnsureCastToString());
			}

			public static Expression FormatDateTime(Expression value, Expression format) {
				return ExpressionFactory.Call(_dateTimeFormatMethodInfo, value.EnsureCastToDateTime(), format.EnsureCastToString());
			}

			public static Expression HasWhitespace(Expression value) {
				return ExpressionFactory.Call(_stringHasWhitespaceMethodInfo, value.EnsureCastToString());
			}

			public static Expression Instr(Expression value, Expression subString) {
				return ExpressionFactory.Call(_getSubstringIndexMethodInfo, value.EnsureCastToString(), subString.EnsureCastToString());
			}

			/// <summary>
			/// isCaseSensitive is passed through without coercion, unlike the string operands.
			/// </summary>
			public static Expression IsRegexMatch(Expression value, Expression pattern, Expression isCaseSensitive) {
				return ExpressionFactory.Call(_regexMatchMethodInfo, value.EnsureCastToString(), pattern.EnsureCastToString(), isCaseSensitive);
			}

			public static Expression RegexSelect(Expression value, Expression pattern, Expression isCaseSensitive) {
				return ExpressionFactory.Call(_regexSelectMethodInfo, value.EnsureCastToString(), pattern.EnsureCastToString(), isCaseSensitive);
			}

			public static Expression RegexReplace(Expression value, Expression pattern, Expression replaceWith, Expression isCaseSensitive) {
				return ExpressionFactory.Call(_regexMatchReplaceMethodInfo, value.EnsureCastToString(), pattern.EnsureCastToString(), replaceWith.EnsureCastToString(), isCaseSensitive);
			}

			public static Expression IsWildcardMatch(Expression value, Expression pattern, Expression isCaseSensitive) {
				return ExpressionFactory.Call(_wildcardMatchMethodInfo, value.EnsureCastToString(), pattern.EnsureCastToString(), isCaseSensitive);
			}

			public static Expression StringContains(Expression value, Expression pattern, Expression isCaseSensitive) {
				return ExpressionFactory.Call(_containsMethodInfo, value.EnsureCastToString(), pattern.EnsureCastToString(), isCaseSensitive);
			}

			public static Expression StringStartsWith(Expression value, Expression pattern, Expression isCaseSensitive) {
				return ExpressionFactory.Call(_startsWithMethodInfo, value.EnsureCastToString(), pattern.EnsureCastToString(), isCaseSensitive);
			}

			public static Expression StringEndsWith(Expression value, Expression pattern, Expression isCaseSensitive) {
				return ExpressionFactory.Call(_endsWithMethodInfo, value.EnsureCastToString(), pattern.EnsureCastToString(), isCaseSensitive);
			}

			/// <summary>
			/// The cast value is stored in a block variable, so the operand is evaluated once even
			/// though both the null test and the property read use it. A null string yields 0.
			/// </summary>
			public static Expression Length(Expression value) {
				ParameterExpression valueVar = Expression.Variable(typeof(string));
				return Expression.Block(
								new[] { valueVar },
								Expression.Assign(valueVar, value.EnsureCastToString()),
								Expression.Condition(Expression.Equal(valueVar, NullString),
																		Int32Caster.Zero,
																		ExpressionFactory.Property(valueVar, _stringLengthPropertyInfo)
											));
			}

			public static Expression ProperCase(Expression value) {
				return ExpressionFactory.Call(_toTitleCaseMethodInfo, value.EnsureCastToString());
			}

			public static Expression Replace(Expression value, Expression subString, Expression replaceWith) {
				return ExpressionFactory.Call(_replaceSubstringMethodInfo, value.EnsureCastToString(), subString.EnsureCastToString(), replaceWith.EnsureCastToString());
			}

			public static Expression ToLower(Expression value) {
				return ExpressionFactory.Call(_toLowerCaseMethodInfo, value.EnsureCastToString());
			}

			public static Expression ToUpper(Expression value) {
				return ExpressionFactory.Call(_toUpperCaseMethodInfo, value.EnsureCastToString());
			}

			public static Expression EscapeXml(Expression value) {
				return ExpressionFactory.Call(_escapeXmlMethodInfo, value.EnsureCastToString());
			}

			public static Expression EscapeJson(Expression value) {
				return ExpressionFactory.Call(_escapeJsonMethodInfo, value.EnsureCastToString());
			}

			public static Expression Trim(Expression value) {
				return ExpressionFactory.Call(_trimLeadingTrailingWhitespaceMethodInfo, value.EnsureCastToString());
			}

			public static Expression TrimWhitespace(Expression value) {
				return ExpressionFactory.Call(_trimAllWhitespaceMethodInfo, value.EnsureCastToString());
			}

			public static Expression IsNullOrEmpty(Expression value) {
				return ExpressionFactory.Call(_stringIsNullOrEmptyMethodInfo, value.EnsureCastToString());
			}

			public static Expression IsNotNullOrEmpty(Expression value) {
				return ExpressionFactory.Call(_stringIsNotNullOrEmptyMethodInfo, value.EnsureCastToString());
			}

			/// <summary>
			/// lhs and rhs are passed without EnsureCastToString. The comparison mode is fixed as a
			/// constant when the expression is built.
			/// </summary>
			public static Expression ImplicitlyCompare(Expression lhs, Expression rhs, StringComparison comparison) {
				return ExpressionFactory.Call(_stringImplicitCompareMethodInfo, lhs, rhs, Expression.Constant(comparison));
			}
		}
		#endregion
	}
}
