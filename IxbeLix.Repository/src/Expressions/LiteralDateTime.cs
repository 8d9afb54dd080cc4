/*
 * Represents a date-and-time constant in an expression tree, holding the DateTime value and the
 * CleanedSpan text it came from. Each build method writes the value between '#' marks through
 * RenderString rather than copying the source text, so output follows the requested culture and
 * the invariant culture gives an ISO-style form. Equality, hashing and ordering use only the
 * DateTime value. Date text that could not be parsed becomes a function call node through
 * GetInvalidDateLiteralFunction instead.
 */
using System;
using System.Globalization;
using System.Text;
using System.ComponentModel;
using IxbeLix.Common;

namespace IxbeLix.Repository.Expressions
{
	[Serializable]
	public sealed class LiteralDateTime :
		LiteralNode
	{
		private readonly DateTime _dateTime;
		internal const string InvalidDateLiteralFunctionName = "InvalidDateLiteral";

		/// <summary>
		/// The source text is built with the current culture's default format; it only fills the
		/// span, since rendering recomputes from the value.
		/// </summary>
		public LiteralDateTime(DateTime dateTime) : this(dateTime, GetText(dateTime))
		{
			_dateTime = dateTime;
		}

		internal LiteralDateTime(DateTime dateTime, CleanedSpan source) : base(source)
		{
			_dateTime = dateTime;
		}

		static CleanedSpan GetText(DateTime value)
		{
			return new CleanedSpan(value.ToString());
		}

		/// <summary>
		/// Keeps an invalid date in the tree as a call to InvalidDateLiteral whose single string
		/// argument is the raw text re-wrapped in '#'. The original leading and trailing text moves
		/// onto the call, so the layout around it survives.
		/// </summary>
		internal static FunctionNode GetInvalidDateLiteralFunction(CleanedSpan dateSpan, CleanedSpan source)
		{
			FunctionNode node = new FunctionNode(InvalidDateLiteralFunctionName);
			node.ReplaceLeadingTrailingText(source.CleanedLeadingSpan, source.CleanedTrailingSpan);
			node.Arguments.Add(new LiteralString("#" + dateSpan.Value + "#"));
			return node;
		}

		public override DataType DataType
		{
			get { return DataType.DateTime; }
		}

		public DateTime DateTimeValue
		{
			get { return _dateTime; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string LiteralStringValue
		{
			get	{ return RenderString(CultureInfo.CurrentCulture); }
		}

		public override string BuildNodeExpression()
		{
			return BuildNodeExpression(CultureInfo.CurrentCulture);
		}

		string RenderString(CultureInfo cultureInfo)
		{
			string result;

			// Matched with CultureInfo.Equals, so only a culture equal to the invariant one takes
			// the ISO branch. K appends Z for Utc, an offset for Local and nothing for
			// Unspecified, and O is used only when milliseconds are nonzero.
			if(cultureInfo.Equals(CultureInfo.InvariantCulture))
			{
				result = _dateTime.ToString(_dateTime.Millisecond == 0 ? "yyyy-MM-ddTHH:mm:ssK" : "O", cultureInfo);
			}
			else if(_dateTime.Kind == DateTimeKind.Unspecified)
			{
				// The requested culture gives both the patterns and the separators and digits.
				result = _dateTime.ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo) + " " +
					_dateTime.ToString(cultureInfo.DateTimeFormat.LongTimePattern, cultureInfo);
			}
			else
			{
				// For Local and Utc values, K is appended to the time pattern, so the kind
				// survives as an offset or Z in culture-specific output.
				result = _dateTime.ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo) + " " +
					_dateTime.ToString(cultureInfo.DateTimeFormat.LongTimePattern + "K", cultureInfo);
			}

			return result;
		}

		public override string BuildNodeExpression(CultureInfo cultureInfo)
		{
			StringBuilder builder = new StringBuilder(ExpressionNode.AverageExpressionStringCapacity);
			CultureState cultureState = new CultureState(cultureInfo);
			BuildNodeExpression(ref builder, ref cultureState);
			return builder.ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void BuildNodeExpression(ref StringBuilder builder, ref CultureState cultureState)
		{
			Source.AppendLeadingText(builder);
			builder.Append("#");
			// The cast needs cultureState.FormatProvider to be a CultureInfo; any other provider
			// throws InvalidCastException.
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

		public override ExpressionNodeType NodeType
		{
			get { return ExpressionNodeType.LiteralDateTime; }
		}

		public override int CompareTo(object obj)
		{
			if (obj == null) return 1;
			// Nodes of other types are ordered ordinally by class name: LiteralDateTime and
			// LiteralDecimal first differ at 'a' versus 'e', so the date literal sorts first.
			if (!(obj is LiteralDateTime)) return string.CompareOrdinal(GetType().Name, obj.GetType().Name);
			LiteralDateTime objNode = (LiteralDateTime) obj;
			return DateTime.Compare(_dateTime, objNode._dateTime);
		}

		public override int GetHashCode()
		{
			return _dateTime.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (!(obj is LiteralDateTime)) return false;
			return (CheckNonNullEquality(this, (LiteralDateTime) obj));
		}

		public static bool operator ==(LiteralDateTime node1, LiteralDateTime node2)
		{
			if ((object)node2 == null) return ((object) node1 == null);
			if ((object)node1 == null) return false;
			return CheckNonNullEquality(node1, node2);
		}

		public static bool operator !=(LiteralDateTime node1, LiteralDateTime node2)
		{
			return !(node1 == node2);
		}

		static bool CheckNonNullEquality(LiteralDateTime node1, LiteralDateTime node2)
		{
			// DateTime equality compares ticks only, so values that differ just in Kind are equal
			// here even though RenderString prints them differently.
			return(node1.DateTimeValue == node2.DateTimeValue);
		}

		internal DateTime Value
		{
			get { return _dateTime; }
		}

		internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
		{
			CleanedSpan span = Source.ReplaceLeadingTrailingCleanedSpans(leadingText, trailingText);
			// Finds the opening '#' inside the replaced span so the cleaned part starts at the
			// literal itself; the length still comes from the old Source, which is read before the
			// assignment.
			int actualStartIndex = span.Source.IndexOf('#', span.StartIndex, span.Length);
			Source = span.Substring(actualStartIndex, Source.CleanedLength, span.StartIndex, span.EndIndex);
		}
	}
}
