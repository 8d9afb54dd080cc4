using System;
using System.Collections.Generic;
using System.Text;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Utilities;

namespace IxbeLix.Repository.Vocabulary
{
	/// <summary>
	/// Changes the value given to a placeholder.
	/// </summary>
	/// <param name="placeholderValue">The value, to be changed in place.</param>
	public delegate void PlaceholderValueUpdater(ref string placeholderValue);

	/// <summary>
	/// A template prototype read as text and <c>$name$</c> placeholders. The placeholders can be
	/// given values; <see cref="ToString"/> then returns the prototype with the values in place of
	/// the placeholders, and a placeholder without a value stays as <c>$name$</c>.
	/// </summary>
	public sealed class PlaceholderExpression
	{
		private const char PlaceholderDelimiter = '$';

		private sealed class Segment
		{
			public readonly string Text;
			public readonly bool IsPlaceholder;
			public string Value;

			public Segment(string text, bool isPlaceholder)
			{
				Text = text;
				IsPlaceholder = isPlaceholder;
			}

			public override string ToString()
			{
				if (!IsPlaceholder)
					return Text;
				return Value ?? PlaceholderDelimiter + Text + PlaceholderDelimiter;
			}
		}

		private readonly List<Segment> _segments = new List<Segment>();
		private readonly FormulaParseFormat _parseFormat;
		private bool _hasBrokenPlaceholder;

		public PlaceholderExpression(string prototype)
			: this(prototype, FormulaParseFormat.Formula)
		{
		}

		public PlaceholderExpression(string prototype, ExpressionParseFlags parseFlags)
			: this(prototype, GetParseFormat(parseFlags))
		{
		}

		public PlaceholderExpression(string prototype, FormulaParseFormat parseFormat)
		{
			_parseFormat = parseFormat;
			Parse(prototype ?? string.Empty);
		}

		private static FormulaParseFormat GetParseFormat(ExpressionParseFlags parseFlags)
		{
			if ((parseFlags & ExpressionParseFlags.TokenizedExpressionFormat) == ExpressionParseFlags.TokenizedExpressionFormat)
				return FormulaParseFormat.Token;
			if ((parseFlags & ExpressionParseFlags.LiteralsOnly) == ExpressionParseFlags.LiteralsOnly)
				return FormulaParseFormat.Literal;
			return FormulaParseFormat.Formula;
		}

		private void Parse(string prototype)
		{
			var text = new StringBuilder();
			int position = 0;
			while (position < prototype.Length)
			{
				int start = prototype.IndexOf(PlaceholderDelimiter, position);
				if (start < 0)
				{
					text.Append(prototype, position, prototype.Length - position);
					break;
				}

				int end = prototype.IndexOf(PlaceholderDelimiter, start + 1);
				if (end < 0)
				{
					// a '$' without its closing '$': the rest is kept as text
					_hasBrokenPlaceholder = true;
					text.Append(prototype, position, prototype.Length - position);
					break;
				}

				text.Append(prototype, position, start - position);
				if (end == start + 1)
				{
					// "$$" names no placeholder and is kept as it is
					text.Append(PlaceholderDelimiter, 2);
				}
				else
				{
					AddText(text);
					_segments.Add(new Segment(prototype.Substring(start + 1, end - start - 1), true));
				}
				position = end + 1;
			}
			AddText(text);
		}

		private void AddText(StringBuilder text)
		{
			if (text.Length == 0)
				return;
			_segments.Add(new Segment(text.ToString(), false));
			text.Length = 0;
		}

		/// <summary>
		/// Gets how the prototype is parsed as an expression.
		/// </summary>
		public FormulaParseFormat ParseFormat
		{
			get { return _parseFormat; }
		}

		/// <summary>
		/// Gets whether the prototype has a placeholder that is not terminated.
		/// </summary>
		public bool HasBrokenPlaceholder
		{
			get { return _hasBrokenPlaceholder; }
		}

		/// <summary>
		/// Gets the names of the placeholders in the prototype, each once, in order of appearance.
		/// </summary>
		public IEnumerable<string> PlaceholderNames
		{
			get
			{
				var names = new List<string>();
				foreach (Segment segment in _segments)
				{
					if (segment.IsPlaceholder && !names.Contains(segment.Text))
						names.Add(segment.Text);
				}
				return names;
			}
		}

		public bool ContainsPlaceholder(string name)
		{
			foreach (Segment segment in _segments)
			{
				if (segment.IsPlaceholder && string.Equals(segment.Text, name, StringComparison.Ordinal))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gives every placeholder of the given name the given value.
		/// </summary>
		public void FillPlaceholder(string name, string value)
		{
			foreach (Segment segment in _segments)
			{
				if (segment.IsPlaceholder && string.Equals(segment.Text, name, StringComparison.Ordinal))
					segment.Value = value;
			}
		}

		/// <summary>
		/// Gives each placeholder the value held under its name; placeholders without a value
		/// there are left as they are.
		/// </summary>
		public void FillFromArguments(ExpressionDictionary placeholderValues)
		{
			if (placeholderValues == null)
				return;

			foreach (Segment segment in _segments)
			{
				string value;
				if (segment.IsPlaceholder && placeholderValues.TryGetValue(segment.Text, out value))
					segment.Value = value;
			}
		}

		/// <summary>
		/// Gives each placeholder the expression of the function argument of the same name.
		/// </summary>
		internal void FillFromArguments(UserFunctionExpression userFunction)
		{
			if (userFunction == null)
				return;

			foreach (Segment segment in _segments)
			{
				if (segment.IsPlaceholder)
					segment.Value = userFunction.GetExpressionForArgName(segment.Text);
			}
		}

		/// <summary>
		/// Changes the value of every placeholder that has been given one.
		/// </summary>
		public void UpdatePlaceholderValues(PlaceholderValueUpdater updater)
		{
			foreach (Segment segment in _segments)
			{
				if (segment.IsPlaceholder && segment.Value != null)
					updater(ref segment.Value);
			}
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			foreach (Segment segment in _segments)
				builder.Append(segment.ToString());
			return builder.ToString();
		}
	}
}
