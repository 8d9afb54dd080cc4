/*
 * Turns an expression's source text into a tree of ExpressionNode objects stored in its RootNode,
 * and reports failures through the expression's error list and ExpressionParseException. Parsing
 * works by splitting: TryParse_Row tries each parser from lowest to highest precedence. The first
 * parser that finds its operator outside any bracketed group, as tracked by ParserClean, splits
 * the text there and sends each side back through TryParse_Argument to TryParse_Row. Operator
 * scans run from right to left, so the rightmost top-level operator becomes the root and a-b-c
 * groups as (a-b)-c. Text that no operator splits falls through to function calls and then to
 * single items such as literals, tokens and field references. ParseLogicOperationGroup rebuilds
 * text from an existing node and reparses it into a flat list of logical operands rather than a
 * tree.
 */
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace IxbeLix.Repository.Expressions
{
	[Serializable]
	public static class ExpressionParser
	{
		/// <summary>
		/// Built in the static constructor; RightToLeft makes Match return the rightmost keyword or
		/// placeholder first.
		/// </summary>
		static readonly Regex _andLogicalOperators;
		static readonly Regex _orLogicalOperators;
		/// <summary>
		/// Matches and, or and xor alike, so all three share one precedence level when
		/// FlattenLogicOperatorPrecedence is set.
		/// </summary>
		static readonly Regex _flatLogicalOperators;

		/// <summary>
		/// The lazy .+? stops at the first closing %&gt;, so "&lt;%a%&gt; and &lt;%b%&gt;" gives
		/// two matches whose groups are a and b.
		/// </summary>
		public readonly static Regex TokenizedExpressionPattern = new Regex(@"<%(.+?)%>");

		/// <summary>
		/// Each placeholder is listed in the operator set or regex of its precedence group, so it
		/// is split at that level just like the symbols beside it.
		/// </summary>
		const string Logic_Operator_Placeholder = "$logicop$";
		const string Add_Operator_Placeholder = "$addop$";
		const string Mult_Operator_Placeholder = "$multop$";
		const string Equality_Operator_Placeholder = "$eqop$";
		const string LogicGroup_Operation_Type = "logical";

		/// <summary>
		/// Order matters: at each scan position TryParse_Operator tests these in array order, each
		/// as a symbol ending at that position.
		/// </summary>
		static readonly string[] _multDivOperators = new string[] { "/", @"\", "*", Mult_Operator_Placeholder };
		static readonly string[] _exponentiationOperators = new string[] { "^" };
		static readonly string[] _additionSubtractionOperators = new string[] { "+", "-", "&", Add_Operator_Placeholder };
		/// <summary>
		/// Two-character operators come before their one-character prefixes: in "a&lt;=b", at the
		/// '=' the test for "&lt;=" succeeds before "=" is tried, so the text is not split into
		/// "a&lt;" and "b".
		/// </summary>
		static readonly string[] _comparisonOperators = new string[] { "!=", "<>", ">=", "<=", "=", "<", ">", Equality_Operator_Placeholder };

		static readonly string[] _objectContextOperator = new string[] { "." };

		/// <summary>
		/// An '@' or '!' marks an attribute reference; TryParse_AttributeFunction splits at the
		/// last one.
		/// </summary>
		static readonly char[] _attribDelim = new char[] { '@', '!' };
		/// <summary>
		/// Only a quick reject: TryParse_Function gives up at once when none of these characters is
		/// present.
		/// </summary>
		static readonly char[] _functionDelims = new char[] { '(', ')', '.' };
		/// <summary>
		/// A single item containing any of these after the literal, token and keyword checks is an
		/// error rather than a field name.
		/// </summary>
		static readonly char[] BadCharacters = new char[] { '[', ']', '{', '}', '\'', '"', '#', '(', ')', ' ', '.', '~', '\'', '`' };

		/// <summary>
		/// Each keyword must be preceded by whitespace or ')' and followed by whitespace, '(' or
		/// the end of text, so words such as "grand" or "order" never match; the preceding and
		/// following characters are part of the match, which TryParse_LogicalOperators trims off.
		/// </summary>
		static ExpressionParser()
		{
			//Significant kludge for logic operators. 
			//The logic operators are treated exactly like mathematical operators, EXCEPT
			//if they exist, they are always parsed at a lower priority (later in the cycle)
			//than mathematical operators.  We need to do the same for logic operators because
			//we treat them like single character tokens, but they're actually three characters.
			string LogicOperatorEscaped = Logic_Operator_Placeholder.Replace("$", "\\$");
			_andLogicalOperators = new Regex(@"([\s)](and)([\s(]|$)|" + LogicOperatorEscaped + ")", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
			_orLogicalOperators = new Regex(@"([\s)](or|xor)([\s(]|$)|" + LogicOperatorEscaped + ")", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
			_flatLogicalOperators = new Regex(@"([\s)](and|or|xor)([\s(]|$)|" + LogicOperatorEscaped + ")", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
		}

		/// <summary>
		/// Public entry point; parses with no flags and leaves the tree in expression.RootNode.
		/// </summary>
		public static void ParseExpression(Expression expression)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");

			ParseExpression(expression, ExpressionParseFlags.None);
		}

		/// <summary>
		/// The tree is written straight into expression.RootNode through the ref argument, so a
		/// failed parse can leave a partial tree there.
		/// </summary>
		internal static void ParseExpression(Expression expression, ExpressionParseFlags flags)
		{
			if (expression.SourceExpression == null)
				throw new ArgumentNullException("expression");

			string exprSource = expression.SourceExpression;

			try
			{
				// CleanedSpan tracks both the full text range and a cleaned range, which are used
				// separately when splitting.
				var parseString = new CleanedSpan(exprSource);
				TryParse_Row(expression, parseString, flags, ref expression.RootNode);
			}
			catch (ExpressionParseException ex)
			{
				expression.AddError(ex.Message);
				// The message is only a newline; the caught exception travels as the inner
				// exception and its message has already been added to the expression's errors.
				throw new ExpressionParseException(Environment.NewLine, exprSource, ParseExceptionType.Expression, ex);
			}
			catch (Exception ex)
			{
				expression.AddError(ex.Message + " (" + ex.GetType().Name + ")");
				throw new ExpressionParseException(Environment.NewLine, exprSource, ParseExceptionType.Expression, ex);
			}

			// Any error recorded on the expression, however it got there, still fails the parse
			// even when no exception was thrown.
			if (expression.GetErrors().Length > 0)
				throw new ExpressionParseException(string.Join(Environment.NewLine, expression.GetErrors()), exprSource, ParseExceptionType.Expression);
		}

		/// <summary>
		/// True when the left side ends in an arithmetic operator or '(', meaning a following + or
		/// - is a sign, not a binary operator. For "2*-3" the '-' has left side "2*", so the
		/// addition scan skips it and the multiply scan later splits at '*'.
		/// </summary>
		static bool EndsWithUnaryBoundry(CleanedSpan leftSide)
		{
			for (int i = 0; i < _multDivOperators.Length; i++)
				if (leftSide.EndsWith(_multDivOperators[i], StringComparison.Ordinal))
					return true;

			for (int i = 0; i < _exponentiationOperators.Length; i++)
				if (leftSide.EndsWith(_exponentiationOperators[i], StringComparison.Ordinal))
					return true;

			for (int i = 0; i < _additionSubtractionOperators.Length; i++)
				if (leftSide.EndsWith(_additionSubtractionOperators[i], StringComparison.Ordinal))
					return true;

			if (leftSide.EndsWith('('))
				return true;

			return false;
		}

		/// <summary>
		/// The category starts as Comparison and is reassigned at each fallback level. "AND" gives
		/// "and" and Logical through the case-insensitive compare; any symbol not listed, including
		/// the placeholders, gives null with Mathmatical.
		/// </summary>
		internal static string GetOperatorNameFromSymbol(string s, out OperatorType operatorType)
		{
			operatorType = OperatorType.Comparison;

			switch (s)
			{
				case "=": return "eq";
				case "<>": return "neq";
				case "!=": return "neq";
				case "<": return "lt";
				case "<=": return "lte";
				case ">": return "gt";
				case ">=": return "gte";		
				default:
					operatorType = OperatorType.Mathmatical;
					switch (s)
					{
						case "+": return "plus";
						case "-": return "minus";
						case "*": return "multiply";
						case "/": return "divide";
						case @"\": return "divide";
						case "^": return "pow";

						default:
							operatorType = OperatorType.Logical;
							if (s.Equals("and", StringComparison.OrdinalIgnoreCase))
								return "and";
							else if (s.Equals("or", StringComparison.OrdinalIgnoreCase))
								return "or";

							else if (s.Equals("xor", StringComparison.OrdinalIgnoreCase))
								return "xor";

							else
							{
								operatorType = OperatorType.Mathmatical;
								return null;
							}
					}
			}
		}

		/// <summary>
		/// Takes the separator from CultureUtility without passing the expression's culture.
		/// </summary>
		internal static string GetFunctionDelimiter()
		{
			return CultureUtility.GetListSeparator();
		}

		/// <summary>
		/// A delimiter followed by another delimiter is an escaped pair and both are skipped; a
		/// lone one, or one at the end, is reported. For content a""b the pair is skipped and the
		/// result is false; for a"b it is true.
		/// </summary>
		static bool ContainsUnescapedQuotes(CleanedSpan stringValue, char stringDelimiter)
		{
			// For double-quotes, be sure the string doesn't contain unescaped quotes.
			// For single-quotes, don't apply the same rule because the single quote is on the verge
			// of DEPRECATION, and the common occurrence of single-quote strings with double-quotes
			// in them will cause this function to return true.

			for (int i = stringValue.StartIndex; i <= stringValue.EndIndex; i++)
			{
				if (stringValue.IsCharAt(i, stringDelimiter))
				{
					// Is it the end of the string, or just a doubled-up quote like ""
					if (i == stringValue.EndIndex || stringValue.IsNotCharAt(i + 1, stringDelimiter))
					{
						return true; // We found an unescaped quote char!
					}
					else
					{
						i++; // Skip the next character
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Default node builder handed to TryParse_LogicalOperators; both sides go back through the
		/// full row parser.
		/// </summary>
		static ExpressionNode CreateLogicalOperatorNode(Expression expression, ExpressionParseFlags flags, CleanedSpan opText, CleanedSpan lhs, CleanedSpan rhs)
		{
			ExpressionNode parsedLeft = null;
			ExpressionNode parsedRight = null;

			TryParse_Argument(expression, lhs, flags, ref parsedLeft);
			TryParse_Argument(expression, rhs, flags, ref parsedRight);

			return new OperatorNode(opText, parsedLeft, parsedRight);
		}

		/// <summary>
		/// Matches paren pairs between a starting posiiton and the end of the string (for now)
		/// If a closing paren has been found and matched, we return true and the index so
		/// processing can continue at that position.
		/// </summary>
		static bool TryParse_RightParen(CleanedSpan sParse, int iLeft, out int parenIndex)
		{
			ParserClean pc = new ParserClean();

			//Note that we are always assuming the string only has one WHOLE expression.
			for (int j = iLeft; j <= sParse.EndIndex; j++)
			{
				pc.CleanChar(sParse.GetCharAt(j));
				if (pc.IsClean)
				{
					parenIndex = j;
					return true;
				}
			}

			parenIndex = -1;
			return false;
		}

		/// <summary>
		/// The order of attempts is the precedence table: the first parser that succeeds becomes
		/// this node, so lower-precedence operators must be tried first. For "a + b * c" addition
		/// is tried before multiplication, giving a + (b * c); swapping two attempts changes how
		/// every expression groups.
		/// </summary>
		static bool TryParse_Row(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			try
			{
				// An empty span becomes an EmptyNode; TryParse_Operator relies on this to
				// recognise a leading sign.
				if (sParse.CleanedLength == 0)
				{
					parsed = new EmptyNode(sParse);
					return true;
				}

				// If the literals only flag is set, we only parse the subset of legal operations that
				// can be parsed when we are in a value context and we don't have access to any context.
				if (flags.HasFlag(ExpressionParseFlags.LiteralsOnly))
				{
					if (TryParse_Addition(expression, sParse, flags, ref parsed))
						return true;

					if (TryParse_Decimal(expression, sParse, ref parsed))
						return true;

					if (TryParse_SingleItem(expression, sParse, flags, ref parsed))
						return true;
				}
				else
				{
					if (TryParse_ListSeparatedArgs(expression, sParse, flags, ref parsed))
						return true;

					if (TryParse_Logical(expression, sParse, flags, ref parsed))
						return true;

					if (TryParse_Equal(expression, sParse, flags, ref parsed))
						return true;

					if (TryParse_Addition(expression, sParse, flags, ref parsed))
						return true;

					if (TryParse_Mult(expression, sParse, flags, ref parsed))
						return true;

					if (TryParse_Exponentiation(expression, sParse, flags, ref parsed))
						return true;

					if (TryParse_Decimal(expression, sParse, ref parsed))
						return true;

					if (TryParse_ObjectProp(expression, sParse, flags, ref parsed))
						return true;

					if (TryParse_Function(expression, sParse, flags, ref parsed))
						return true;

					if (TryParse_SingleItem(expression, sParse, flags, ref parsed))
						return true;
				}

				// No parser accepted the text; the catch below wraps this in an
				// ExpressionParseException.
				throw new RuleException("Could not parse '" + sParse.Value + "'");
			}
			catch (ExpressionParseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Parse exceptions pass through unchanged so the innermost message survives;
				// anything else is wrapped with this span's text.
				throw new ExpressionParseException("Failed to parse row", sParse.Value, ex);
			}
		}

		/// <summary>
		/// Splits at top-level list separators into an ArgumentListNode. "1, f(2, 3)" yields two
		/// arguments because the separator inside the parentheses is not at a balanced position.
		/// </summary>
		static bool TryParse_ListSeparatedArgs(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			try
			{
				CleanedSpan[] arguments;
				TryParse_FunctionParms(expression, sParse, out arguments);

				// A single piece means no top-level separator, so the other parsers get the text.
				if (arguments.Length == 1) //No List Separated args outside the first call
					return false;

				ArgumentListNode argumentList = new ArgumentListNode();

				for (int i = 0; i < arguments.Length; i++)
				{
					ExpressionNode argument = null;
					TryParse_Argument(expression, arguments[i], flags, ref argument);

					argumentList.Add(argument);
				}

				parsed = argumentList;
				return true;
			}
			catch (ExpressionParseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ExpressionParseException("Failed to parse list separated arguments", sParse.Value, ex);
			}
		}

		/// <summary>
		/// Without flattening, or is tried before and, so or binds loosest: "a and b or c" becomes
		/// (a and b) or c. With flattening the rightmost keyword of any kind splits first, so "a or
		/// b and c" becomes (a or b) and c.
		/// </summary>
		static bool TryParse_Logical(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			//This is where order of precedence is set for the logical operators. Flipping the order also changes operator precedence.
			if (expression.FlattenLogicOperatorPrecedence)
			{
				if (TryParse_LogicalOperators(expression, sParse, _flatLogicalOperators, flags, CreateLogicalOperatorNode, ref parsed))
					return true;
			}
			else
			{
				if (TryParse_LogicalOperators(expression, sParse, _orLogicalOperators, flags, CreateLogicalOperatorNode, ref parsed))
					return true;

				if (TryParse_LogicalOperators(expression, sParse, _andLogicalOperators, flags, CreateLogicalOperatorNode, ref parsed))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Scans right to left while the regex supplies candidates from rightmost to leftmost; when
		/// the scan passes left of a candidate, the regex is rerun on the text left of it. A
		/// candidate counts only when the scan reaches its start with everything to its right
		/// balanced, so in "(a or b) and c" the "or" inside the parentheses is skipped.
		/// </summary>
		static bool TryParse_LogicalOperators(Expression expression, CleanedSpan sParse, Regex opRegex, ExpressionParseFlags flags, Func<Expression, ExpressionParseFlags, CleanedSpan, CleanedSpan, CleanedSpan, ExpressionNode> createLogicalOperatorNode, ref ExpressionNode parsed)
		{
			ParserClean pc = new ParserClean();

			try
			{
				Match op = sParse.MatchRegex(opRegex, sParse.CleanedStartIndex, sParse.CleanedLength);

				if (!op.Success)
					return false;

				int opIndex = op.Index;

				for (int j = sParse.CleanedEndIndex; j >= sParse.CleanedStartIndex; j--)
				{
					if (j < opIndex)
					{
						op = sParse.MatchRegex(opRegex, sParse.CleanedStartIndex, opIndex - sParse.CleanedStartIndex);

						if (!op.Success)
							return false;

						opIndex = op.Index;
					}

					if (pc.IsClean && j == opIndex)
					{
						// The match includes its surrounding characters; for "x and y" the match "
						// and " starts at 1 with length 5, so opStart is 2 and opEnd is 5, the
						// spaces stay with the operands, and sText covers indices 2 to 4, "and".
						int opStart = (sParse.IsCharAt(opIndex, ' ') ? opIndex + 1 : opIndex) - sParse.CleanedStartIndex;
						int opEnd = (sParse.IsCharAt(opIndex + op.Length - 1, ' ') ? opIndex - 1 : opIndex) + op.Length;

						CleanedSpan sLeft = sParse.Substring(sParse.CleanedStartIndex, opStart, sParse.StartIndex, sParse.CleanedStartIndex + opStart - 1);
						CleanedSpan sRight = sParse.Substring(opEnd, sParse.CleanedEndIndex - opEnd + 1, opEnd, sParse.EndIndex);
						CleanedSpan sText = sParse.Substring(sLeft.EndIndex + 1, sRight.StartIndex - sLeft.EndIndex - 1);

						// A ')' before the keyword was consumed by the regex; for "(a)and b" sText
						// is ")and", so the ')' is dropped from the operator and the left side is
						// widened to "(a)".
						if (sText.IsCharAt(sText.StartIndex, ')'))
						{
							sText = sText.Substring(sText.StartIndex + 1);
							sLeft = sParse.Substring(sParse.CleanedStartIndex, opStart + 1, sParse.StartIndex, sParse.CleanedStartIndex + opStart); // Extend left in place of operator symbol removal
						}

						bool mightBeFunction = false;
						// A '(' after the keyword moves to the right side, so "x and(y)" has right
						// side "(y)". If the parenthesised text holds more than one list-separated
						// argument, as in "and(y, z)", it may be a call, so the candidate is
						// passed over and the scan continues leftward.
						if (sText.IsCharAt(sText.EndIndex, '('))
						{
							sText = sText.Substring(sText.StartIndex, sText.Length - 1);
							sRight = sParse.Substring(opEnd - 1, sParse.CleanedEndIndex - opEnd + 2, opEnd - 1, sParse.EndIndex); // Extend right in place of operator symbol removal
							
							int parenLoc;
							TryParse_RightParen(sRight, sRight.StartIndex, out parenLoc);

							CleanedSpan functionArgSuspect = sRight.Substring(sRight.StartIndex + 1, parenLoc - sRight.StartIndex - 1, sRight.StartIndex + 1, parenLoc - 1);
							CleanedSpan[] functionArgs;
							TryParse_FunctionParms(expression, functionArgSuspect, out functionArgs);

							if (functionArgs.Length > 1)
							{
								mightBeFunction = true;
							}
						}

						if (!mightBeFunction)
						{
							parsed = createLogicalOperatorNode(expression, flags, sText, sLeft, sRight);
							return true;
						}
					}

					pc.CleanChar(sParse.GetCharAt(j));
				}

				// Reaching here means every candidate was rejected; an unbalanced scan is an
				// error, a balanced one means no split.
				if (!pc.IsClean)
				{
					throw new ExpressionParseException(pc.CleanDesribeError() + " in parse logical operator", sParse.Value);
				}
			}
			catch (ExpressionParseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ExpressionParseException("Failed to parse logical operator", sParse.Value, ex);
			}

			return false;
		}

		static bool TryParse_Equal(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			return TryParse_Operator(expression, sParse, _comparisonOperators, flags, ref parsed);
		}

		static bool TryParse_Addition(Expression expression, CleanedSpan textFragment, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			return TryParse_Operator(expression, textFragment, _additionSubtractionOperators, flags, ref parsed);
		}

		static bool TryParse_Mult(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			return TryParse_Operator(expression, sParse, _multDivOperators, flags, ref parsed);
		}

		static bool TryParse_Exponentiation(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			return TryParse_Operator(expression, sParse, _exponentiationOperators, flags, ref parsed);
		}

		static bool TryParse_ObjectProp(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			return TryParse_Operator(expression, sParse, _objectContextOperator, flags, ref parsed);
		}

		/// <summary>
		/// Only numbers containing the expression's decimal separator are handled here; plain
		/// integers reach TryParse_SingleItem.
		/// </summary>
		static bool TryParse_Decimal(Expression expression, CleanedSpan sParse, ref ExpressionNode parsed)
		{
			string decimalSeparator = expression.DecimalSeparator;

			// Do not check for integer values, eg no decimal separators, because those
			// are parsed in the TryParse_SingleItem

			try
			{
				if (!sParse.Contains(decimalSeparator[0]))
					return false;

				ParserClean pc = new ParserClean();
				for (int j = sParse.CleanedEndIndex; j >= sParse.CleanedStartIndex; j--)
				{
					if (pc.IsClean)
					{
						// Start of a separator that would end at j; for a one-character separator
						// this equals j.
						int jmass = j - decimalSeparator.Length + 1;

						var iiter = jmass < sParse.CleanedStartIndex ? CleanedSpan.Empty : sParse.Substring(jmass, decimalSeparator.Length);
						if (iiter.Equals(expression.DecimalSeparator, StringComparison.Ordinal))
						{
							CleanedSpan sLeft = sParse.Substring(sParse.CleanedStartIndex, jmass - sParse.CleanedStartIndex);
							CleanedSpan sRight = sParse.Substring(jmass + decimalSeparator.Length);

							// If the list separator is the same as the decimal separator, we will bypass the culture-specific decimal
							// symbol recognized when we cleaned the expression for parsing.
							var cultureToUse = CultureUtility.GetDecimalSeparator(expression.CurrentCulture)
								== CultureUtility.GetListSeparator(expression.CurrentCulture) ? CultureInfo.InvariantCulture : expression.CurrentCulture;

							// At least one side must be non-empty and both sides empty or digits
							// only: "3.25" and ".5" parse, "a.b" does not. For "1.2.3" the right
							// '.' leaves "1.2" on the left and the left '.' leaves "2.3" on the
							// right, so both are rejected and the method returns false.
							if (sLeft.IsNotEmpty || sRight.IsNotEmpty)
							{
								if (sLeft.IsEmptyOrAllDigits && sRight.IsEmptyOrAllDigits)
								{
									// The whole cleaned text is parsed, not the two halves.
									parsed = new LiteralDecimal(decimal.Parse(sParse.CleanedValue, cultureToUse), sParse);
									return true;
								}
							}
						}
					}

					pc.CleanChar(sParse.GetCharAt(j));
				}

				if (!pc.IsClean)
				{
					throw new ExpressionParseException(pc.CleanDesribeError() + " in parse decimal", sParse.Value);
				}
			}
			catch (ExpressionParseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ExpressionParseException("Failed to parse decimal", sParse.Value, ex);
			}

			return false;
		}

		/// <summary>
		/// Processes all the operations from right to left.
		/// </summary>
		static bool TryParse_Operator(Expression expression, CleanedSpan sParse, string[] operators, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			ParserClean pc = new ParserClean();

			try
			{
				// Quick reject when no operator of this group appears anywhere in the span.
				if (!sParse.Contains(operators, StringComparison.Ordinal))
					return false;

				for (int j = sParse.CleanedEndIndex; j >= sParse.CleanedStartIndex; j--)
				{
					if (pc.IsClean)
					{
						for (int i = 0; i < operators.Length; i++)
						{
							string op = operators[i];
							int imass = j - op.Length + 1;

							// A candidate that would start before the cleaned range becomes Empty,
							// which never equals an operator.
							var iiter = imass < sParse.CleanedStartIndex ? CleanedSpan.Empty : sParse.Substring(imass, op.Length);
							if (iiter.Equals(op, StringComparison.Ordinal))
							{
								int opEnd = imass + op.Length; // position past the end of the op symbol 
								CleanedSpan sLeft = sParse.Substring(sParse.CleanedStartIndex, imass - sParse.CleanedStartIndex, sParse.StartIndex, imass - 1);
								CleanedSpan sRight = sParse.Substring(opEnd, sParse.CleanedEndIndex - opEnd + 1, opEnd, sParse.EndIndex);
								CleanedSpan sOp = sParse.Substring(sLeft.EndIndex + 1, op.Length);

								if (op.Equals(_objectContextOperator[0], StringComparison.Ordinal))
								{
									#region Context Operator
									// The attribute path is taken only when attributes are
									// enabled, the right side is not a call and it holds '@' or
									// '!'. The whole span is handed over and split at the last
									// delimiter rather than at this dot, so "a.b@c" gets context
									// "a.b" and attribute "c".
									if (expression._supportAttributes.HasValue && expression._supportAttributes.Value &&
										!sRight.EndsWith(")", StringComparison.Ordinal) && sRight.LastIndexOfAny(_attribDelim) >= sRight.CleanedStartIndex)
									{
										if (TryParse_AttributeFunction(expression, sParse, flags, ref parsed))
											return true;
									}

									ExpressionNode left = null;
									ExpressionNode right = null;
									TryParse_Argument(expression, sLeft, flags, ref left);
									TryParse_Argument(expression, sRight, flags, ref right);

									// The right operand decides the result: "Order.Total" gives a
									// field with context Order, "Order.Sum(x)" a function with
									// that context, and "Order.$id$" a field named by the token;
									// any other kind, such as a literal, is an error.
									switch (right.NodeType)
									{
										case ExpressionNodeType.Field:
											parsed = new FieldNode(sRight, left);
											return true;
										case ExpressionNodeType.Function:
											FunctionNode functionNode = (FunctionNode)right;
											functionNode.AssignContext(left);
											parsed = functionNode;
											return true;
										case ExpressionNodeType.Token:
											TokenNode tokenNode = (TokenNode)right;
											parsed = new FieldNode(tokenNode.Source, left);
											return true;
										default:
											throw new ExpressionParseException("Invalid field node", sParse.CleanedValue);
									}
									#endregion Context Operator
								}
								else if (op.Equals("-", StringComparison.Ordinal) || op.Equals("+", StringComparison.Ordinal))
								{
									#region Addition or Subtraction Operator
									// A sign, not a binary operator: continue tries the remaining
									// operators at this position, and if none match the scan moves
									// left.
									if (EndsWithUnaryBoundry(sLeft))
									{
										continue;
									}

									ExpressionNode left = null;
									ExpressionNode right = null;
									TryParse_Argument(expression, sLeft, flags, ref left);
									TryParse_Argument(expression, sRight, flags, ref right);

									// An empty left side means a leading sign with nothing before
									// it, as in "-3" or "+x".
									if (left.NodeType == ExpressionNodeType.Empty)
									{
										if (op.Equals("-", StringComparison.Ordinal))
										{
											switch (right.NodeType)
											{
												case ExpressionNodeType.LiteralDecimal:
													var literalDec = (LiteralDecimal)right;
													// A minus before a numeric literal is folded into
													// the literal, and its span covers the sign: "-3"
													// becomes the integer -3.
													parsed = new LiteralDecimal(decimal.MinusOne * literalDec.DecimalValue, sParse);
													return true;
												case ExpressionNodeType.LiteralInteger:
													var literalInt = (LiteralInteger)right;
													parsed = new LiteralInteger(-1L * literalInt.IntegerValue, sParse);
													return true;
											}
										}

										// else, must be a unary boolean operator
										sOp = sOp.Substring(sOp.CleanedStartIndex, sOp.CleanedLength, sLeft.StartIndex, sOp.EndIndex);
										// Every other leading sign, including any '+', becomes a
										// unary node whose operator span is widened back to the
										// start of the empty left side.
										parsed = new UnaryOperatorNode(sOp, right);
										return true;
									}

									parsed = new OperatorNode(sOp, left, right);
									return true;
									#endregion Addition or Subtraction Operator
								}
								else
								{
									#region Everything else
									// Covers comparison, multiplication, division, exponentiation,
									// '&' and the placeholders, which need no special handling.
									ExpressionNode left = null;
									ExpressionNode right = null;
									TryParse_Argument(expression, sLeft, flags, ref left);
									TryParse_Argument(expression, sRight, flags, ref right);

									parsed = new OperatorNode(sOp, left, right);
									return true;
									#endregion Everything else
								}
							}
						}
					}

					pc.CleanChar(sParse.GetCharAt(j));
				}

				// A full scan ending unbalanced means brackets do not pair up in this span.
				if (!pc.IsClean)
				{
					throw new ExpressionParseException(pc.CleanDesribeError() + " in parse operator", sParse.CleanedValue);
				}

			}
			catch (ExpressionParseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ExpressionParseException("Failed to parse operator", sParse.Value, ex);
			}

			return false;
		}

		/// <summary>
		/// Attributes are not an expression language concept.  Only the web ui and Inspector know about them and
		/// parse them into their component parts.  It's needed because the web ui doesn't actually have the attribut info.
		/// </summary>
		static bool TryParse_AttributeFunction(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			try
			{
				// A null setting counts as disabled.
				if (expression._supportAttributes.HasValue && expression._supportAttributes.Value && sParse.LastIndexOfAny(_attribDelim) >= sParse.CleanedStartIndex)
				{
					int attriPos = sParse.LastIndexOfAny(_attribDelim);

					CleanedSpan sRight;
					CleanedSpan sLeft;
					sParse.SplitAtIndex(attriPos, out sLeft, out sRight);

					if (sLeft.CleanedLength != 0)
					{
						// sParse contained the context for the attribute
						ExpressionNode left = null;
						TryParse_Argument(expression, sLeft, flags, ref left);

						CleanedSpan sOp = sParse.Substring(attriPos, 1);

						parsed = new DeprecatedAttributeNode(sOp, sRight, left);
					}
					else
					{
						// sParse contained the entire string to be considered the attribute
						CleanedSpan sOp = sParse.Substring(attriPos, 1, sParse.StartIndex, attriPos);

						parsed = new DeprecatedAttributeNode(sOp, sRight);
					}
					return true;
				}

				return false;
			}
			catch (ExpressionParseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ExpressionParseException("Failed to parse attribute item", sParse.Value, ex);
			}
		}

		/// <summary>
		/// Checks run in a fixed order: list, quoted string, date, token, integer, attribute, true,
		/// false, null, bad characters, and finally a plain field name.
		/// </summary>
		static bool TryParse_SingleItem(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			try
			{
				CleanedSpan[] arguments;
				TryParse_FunctionParms(expression, sParse, out arguments);

				char firstNonWhitespaceChar;
				char lastNonWhitespaceChar;

				// Only reached when TryParse_ListSeparatedArgs was skipped, which happens in the
				// literals-only branch.
				if (arguments.Length > 1)
				{
					var argumentList = new ArgumentListNode();
					for (int i = 0; i < arguments.Length; i++)
					{
						var arg = arguments[i];
						ExpressionNode argument = null;
						TryParse_Argument(expression, arg, flags, ref argument);

						argumentList.Add(argument);
					}

					parsed = argumentList;
					return true;
				}

				firstNonWhitespaceChar = sParse.GetCharAt(sParse.CleanedStartIndex);
				lastNonWhitespaceChar = sParse.GetCharAt(sParse.CleanedEndIndex);

				// Check if it's a string literal (for more than one character i.e. at least a pair of quotes)
				// Format of string literal is either:
				// 1.	'abc'
				// 2.	"abc"
				if (sParse.CleanedLength > 1)
				{
					if (firstNonWhitespaceChar == '\'' && lastNonWhitespaceChar == '\'' || firstNonWhitespaceChar == '"' && lastNonWhitespaceChar == '"')
					{
						//Strip off the quotes
						CleanedSpan stringContent = sParse.Substring(sParse.CleanedStartIndex + 1, sParse.CleanedLength - 2);

						// A delimiter inside the content that is not doubled means the literal
						// ends early or has stray quotes.
						if (ContainsUnescapedQuotes(stringContent, firstNonWhitespaceChar))
							throw new ExpressionParseException("Unescaped or unmatched quote in parse single item", sParse.Value);

						parsed = new LiteralString(stringContent.Value.Replace("\"\"", "\""), sParse); //Replace escaped double quotes with unescaped
						return true;
					}

					// Check if it's a datetime literal
					if (firstNonWhitespaceChar == '#' && lastNonWhitespaceChar == '#')
					{
						//Strip off the pound symbols
						CleanedSpan dateTimeRaw = sParse.Substring(sParse.CleanedStartIndex + 1, (sParse.CleanedEndIndex - sParse.CleanedStartIndex) - 1);

						DateTime dt;
						// Text that does not parse produces the node from
						// GetInvalidDateLiteralFunction instead of an exception. RoundtripKind
						// keeps any kind in the text; Unspecified or Utc values at midnight become
						// a date, other times and Local values a date and time.
						if (!DateTime.TryParse(dateTimeRaw.Value, expression.CurrentCulture.DateTimeFormat, DateTimeStyles.RoundtripKind, out dt))
						{
							parsed = LiteralDateTime.GetInvalidDateLiteralFunction(dateTimeRaw, sParse);
						}
						else
						{
							switch (dt.Kind)
							{
								case DateTimeKind.Unspecified:
								case DateTimeKind.Utc:
									parsed = (dt.TimeOfDay == TimeSpan.Zero) ? new LiteralDate(dt, sParse) : new LiteralDateTime(dt, sParse);
									break;
								default:
									parsed = new LiteralDateTime(dt, sParse);
									break;
							}
						}
						return true;
					}

					// Check if it's a token (for more than one character i.e. at least a pair of '$$')
					// Format of token is:
					//	1.	$tokenid$
					if (firstNonWhitespaceChar == '$' && lastNonWhitespaceChar == '$')
					{
						//Strip off the dollar signs to get token id or name
						parsed = new TokenNode(sParse.Substring(sParse.CleanedStartIndex + 1, sParse.CleanedLength - 2, sParse.StartIndex, sParse.EndIndex));
						return true;
					}
				}

				// Check if it's an integer literal

				if (sParse.IsAllDigits)
				{
					string cValue = sParse.CleanedValue;
					long intValue;
					if (long.TryParse(cValue, NumberStyles.Integer, expression.CurrentCulture.NumberFormat, out intValue))
					{
						if (intValue < int.MinValue || intValue > int.MaxValue)
							parsed = new LiteralDecimal(intValue, sParse);
						else
							parsed = new LiteralInteger(intValue, sParse);
					}
					else
					{
						// Digit strings beyond the long range, such as twenty nines, fail TryParse
						// and are parsed as a decimal.
						parsed = new LiteralDecimal(decimal.Parse(cValue, NumberStyles.Any, expression.CurrentCulture.NumberFormat), sParse);
					}
					
					return true;
				}

				//If something ends with a ')' and we had gotten here, it's a fail
				if (!sParse.EndsWith(')') && TryParse_AttributeFunction(expression, sParse, flags, ref parsed))
				{
					return true;
				}

				// Check if it's boolean constant TRUE
				if (sParse.Equals("true", StringComparison.OrdinalIgnoreCase))
				{
					parsed = new LiteralBoolean(true, sParse);
					return true;
				}

				// Check if it's boolean constant FALSE
				if (sParse.Equals("false", StringComparison.OrdinalIgnoreCase))
				{
					parsed = new LiteralBoolean(false, sParse);
					return true;
				}

				// Check if it's a NULL constant
				if (sParse.Equals("null", StringComparison.OrdinalIgnoreCase))
				{
					parsed = new LiteralNull(sParse);
					return true;
				}

				// Quotes, brackets and spaces left at this point are errors: "a b" reports the
				// space as the invalid character.
				if (sParse.IndexOfAny(BadCharacters) != -1)
				{
					throw new ExpressionParseException(string.Format("Invalid character '{0}' found in parse single item", sParse.Substring(sParse.IndexOfAny(BadCharacters), 1)), sParse.Value);
				}

				// Must be a reference to a field, unless proven different
				parsed = new FieldNode(sParse, null);
				return true;
			}
			catch (ExpressionParseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ExpressionParseException("Failed to parse single item", sParse.Value, ex);
			}
		}

		/// <summary>
		/// Recognises a "name:" prefix on a call argument; every character before the first colon
		/// must be a letter, digit or underscore. "count: 5" gives name "count" and leaves the rest
		/// in sParse, while "'a:b'" is rejected because the quote is not a letter.
		/// </summary>
		static bool TryParse_ArgumentName(ref CleanedSpan sParse, out CleanedSpan argName)
		{
			if (sParse.CleanedLength >= 2)
			{
				int colonPos = sParse.IndexOf(':');
				if (colonPos > -1)
				{
					for (int i = sParse.CleanedStartIndex; i < colonPos; i++)
					{ // No leading whitespace
						char c = sParse.GetCharAt(i);
						if (!Char.IsLetterOrDigit(c) && c != '_')
						{
							argName = CleanedSpan.Empty;
							return false;
						}
					}

					sParse.SplitAtIndex(colonPos, out argName, out sParse);
					return true;
				}
			}
			argName = CleanedSpan.Empty;
			return false;
		}

		/// <summary>
		/// A call is a name followed by one parenthesised group that runs to the end of the span.
		/// </summary>
		static bool TryParse_Function(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			ParserClean pc = new ParserClean();

			try
			{
				if (sParse.IndexOfAny(_functionDelims) == -1)
					return false;

				for (int j = sParse.CleanedEndIndex; j >= sParse.CleanedStartIndex; j--)
				{
					char c = sParse.GetCharAt(j);
					// Unlike the other scans, the character is fed in before the test, so a
					// balanced state right after '(' means this paren closes everything to its
					// right.
					pc.CleanChar(c);

					int parenLoc;
					// The matching ')' must be the last cleaned character, so "f(x) g" is not a
					// call.
					if (pc.IsClean && c == '(' && TryParse_RightParen(sParse, j, out parenLoc) && parenLoc == sParse.CleanedEndIndex)
					{
						CleanedSpan sFuncName = sParse.Substring(sParse.CleanedStartIndex, j - sParse.CleanedStartIndex, sParse.StartIndex, j - 1);
						// A name containing the list separator is part of a list, not a call name.
						if (!sFuncName.Contains(expression.ListSeparator[0]))
						{
							// For "f( )" the opening span becomes "( " and the closing span starts
							// at ')'; the increment below keeps the two spans from overlapping
							// when only whitespace lies between them.
							int parenInStrIndex = sParse.IndexOfNonWhitespace(j + 1) - 1;
							int parenOutStrIndex = sParse.LastIndexOfNonWhitespace(parenLoc - 1) + 1;
							if (parenOutStrIndex <= parenInStrIndex) { parenOutStrIndex++; }

							CleanedSpan openingParenSpan = sParse.Substring(j, 1, j, parenInStrIndex);
							CleanedSpan closingParenSpan = sParse.Substring(parenLoc, 1, parenOutStrIndex, sParse.EndIndex);

							FunctionNode functionNode = new FunctionNode(sFuncName, openingParenSpan, closingParenSpan);

							CleanedSpan s = sParse.Substring(openingParenSpan.EndIndex + 1, closingParenSpan.StartIndex - openingParenSpan.EndIndex - 1);
							CleanedSpan[] parameters;
							TryParse_FunctionParms(expression, s, out parameters);
							for (int i = 0; i < parameters.Length; i++)
							{
								var param = parameters[i];
								ExpressionNode paramObj = null;
								CleanedSpan argName;
								bool argNamePresent = TryParse_ArgumentName(ref param, out argName);
								TryParse_Argument(expression, param, flags, ref paramObj);

								if (argNamePresent)
									functionNode.Arguments.Add(argName, paramObj);
								else
									functionNode.Arguments.Add(paramObj);
							}

							// An unnamed call with one argument is plain grouping, so "(a + b)"
							// yields the addition node itself.
							if (functionNode.Name.Length == 0 && functionNode.Arguments.Count == 1)
								parsed = functionNode.Arguments[0]; //Wasn't actually a function...
							else
								parsed = functionNode;

							return true;
						}
					}
				}

				if (!pc.IsClean)
				{
					throw new ExpressionParseException(pc.CleanDesribeError() + " in parse function call", sParse.Value);
				}

			}
			catch (ExpressionParseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ExpressionParseException("Failed to parse function call", sParse.Value, ex);
			}

			return false;
		}

		/// <summary>
		/// Splits left to right at each list separator found at a balanced position; it always
		/// returns true and throws on unbalanced text.
		/// </summary>
		static bool TryParse_FunctionParms(Expression expression, CleanedSpan sParse, out CleanedSpan[] parsed)
		{
			ParserClean pc = new ParserClean();

			var spanList = new List<CleanedSpan>();

			char functionDelim = expression.ListSeparator[0];

			int origStartIndex = sParse.StartIndex;
			int lastCleanedStartIndex = sParse.CleanedStartIndex;

			try
			{
				int j;
				// Stays false when the cleaned range is empty, so an empty span yields no pieces
				// rather than one empty piece.
				bool sParseHasNotBeenEmpty = false;
				for (j = sParse.CleanedStartIndex; j <= sParse.CleanedEndIndex; j++)
				{
					char c = sParse.GetCharAt(j);
					sParseHasNotBeenEmpty = true;
					pc.CleanChar(c);
					if (pc.IsClean && c == functionDelim)
					{
						// Each piece runs from just after the previous separator to just before
						// this one, so surrounding whitespace stays with the pieces.
						spanList.Add(sParse.Substring(lastCleanedStartIndex, j - lastCleanedStartIndex, origStartIndex, j - 1));
						origStartIndex = j + 1;
						lastCleanedStartIndex = j + 1;
					}
				}

				if (!pc.IsClean)
				{
					throw new ExpressionParseException(pc.CleanDesribeError() + " in parse function parameter list", sParse.Value);
				}

				if (sParseHasNotBeenEmpty)
				{
					// The last piece extends to the span's full end, keeping trailing whitespace.
					spanList.Add(sParse.Substring(lastCleanedStartIndex, j - lastCleanedStartIndex, origStartIndex, sParse.EndIndex));
				} 

				parsed = spanList.ToArray();
				return true;
			}
			catch (ExpressionParseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ExpressionParseException("Failed to parse function parameter list", sParse.Value, ex);
			}
		}

		/// <summary>
		/// Reparse is used in many situations where we already know the string must be one thing or the other -- basically
		/// where we can do what is know as a Recursive-Descent parser.
		/// </summary>
		static bool TryParse_Argument(Expression expression, CleanedSpan sParse, ExpressionParseFlags flags, ref ExpressionNode parsed)
		{
			try
			{
				return TryParse_Row(expression, sParse, flags, ref parsed);
			}
			catch (ExpressionParseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ExpressionParseException("Failed to parse argument", sParse.Value, ex);
			}
		}


		#region Evil Logical Operator Manipulation Functions

		/// <summary>
		/// This is a terrible, terrible function. Fires ill omen if touched.
		/// </summary>
		internal static OperationGroupNode ParseLogicOperationGroup(ExpressionNode expression, ExpressionParseFlags flags)
		{
			CultureState originalCultureState = new CultureState(CultureInfo.CurrentCulture);
			StringBuilder stringBuilder = new StringBuilder(ExpressionNode.AverageExpressionStringCapacity);
			// The node is written back to text with the current culture so it can be split again.
			expression.BuildNodeExpression(ref stringBuilder, ref originalCultureState);

			string expressionString = stringBuilder.ToString();
			CleanedSpan parseString = new CleanedSpan(expressionString);
			// Parsing uses this new Expression's separators and settings.
			Expression tryExpr = new Expression(expressionString);
			List<ExpressionNode> memberArray = new List<ExpressionNode>();

			// More than one member is required, so a lone operand does not become a group.
			if (evil_tryparse_LogicalParms(tryExpr, parseString, _flatLogicalOperators, flags, memberArray) && memberArray.Count > 1)
			{
				OperationGroupNode opNode = new OperationGroupNode(LogicGroup_Operation_Type, memberArray[0]);
				for (int i = 1; i < memberArray.Count; i++)
					opNode.AddFragment((OperationFragmentNode)memberArray[i]); //Will throw if it's not an OperationFragmentNode

				//OperationGroupNode should now be the new top level node for whatever ours was (root)
				return opNode;
			}

			return null;
		}

		/// <summary>
		/// Reuses the logical scan but swaps in a builder that records fragments: the rightmost
		/// operator and its right operand are inserted at the front, then the left side is scanned
		/// again. The builder returns null, so only the boolean result matters.
		/// </summary>
		private static bool evil_tryparse_LogicalParms(Expression expression, CleanedSpan sParse, Regex opRegex, ExpressionParseFlags flags, List<ExpressionNode> memberArray)
		{
			Func<Expression, ExpressionParseFlags, CleanedSpan, CleanedSpan, CleanedSpan, ExpressionNode> createLogicalOperatorNode =
				(Expression exp, ExpressionParseFlags f, CleanedSpan opText, CleanedSpan lhs, CleanedSpan rhs) =>
				{
					ExpressionNode parsedRight = null;
					TryParse_Argument(expression, rhs, flags, ref parsedRight); //Parse the right argument as it'll be the only one

					OperationFragmentNode fragment = new OperationFragmentNode(opText, parsedRight); //create the OperatorFragmentNode
					// Operators are found right to left, so inserting at the front leaves the list
					// in source order.
					memberArray.Insert(0, fragment); //insert node at the top of the list

					// When the left side has no further operator it is the first operand of the
					// chain and goes to the front of the list.
					if (!evil_tryparse_LogicalParms(expression, lhs, opRegex, f, memberArray))
					{
						ExpressionNode parsedLeft = null;
						TryParse_Argument(expression, lhs, flags, ref parsedLeft);
						memberArray.Insert(0, parsedLeft);
					}
					return null;
				};

			ExpressionNode parsed = null;
			return TryParse_LogicalOperators(expression, sParse, opRegex, flags, createLogicalOperatorNode, ref parsed);
		}
		#endregion

	}
}
