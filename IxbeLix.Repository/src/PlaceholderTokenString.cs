using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A text with $name$ tokens, as used in the URI, body and header prototypes of REST
	/// operations. Blanks between the dollar signs and the name are allowed and dropped, so
	/// "$ id $" is the token "$id$". A dollar sign that does not enclose a name is plain text.
	/// </summary>
	public sealed class PlaceholderTokenString
	{
		private static readonly Regex TokenPattern = new Regex(@"\$\s*([A-Za-z_][A-Za-z0-9_]*)\s*\$", RegexOptions.CultureInvariant);

		private readonly List<string> _tokens = new List<string>();

		public PlaceholderTokenString(string value)
		{
			Text = TokenPattern.Replace(value ?? string.Empty, match =>
			{
				string token = "$" + match.Groups[1].Value + "$";
				_tokens.Add(token);
				return token;
			});
		}

		/// <summary>
		/// Gets the text with every token written as $name$.
		/// </summary>
		public string Text { get; }

		/// <summary>
		/// Gets the tokens in order of appearance (a token used twice is listed twice), each
		/// written as $name$.
		/// </summary>
		public IReadOnlyList<string> Tokens
		{
			get { return _tokens; }
		}

		/// <summary>
		/// Writes every token of the value as $name$, ready for the tokens to be replaced by
		/// their values.
		/// </summary>
		/// <returns>True when the value contains at least one token.</returns>
		public static bool ParsePlaceholderTokenString(string value, out string text)
		{
			PlaceholderTokenString parsed = new PlaceholderTokenString(value);
			text = parsed.Text;
			return parsed.Tokens.Count > 0;
		}
	}
}
