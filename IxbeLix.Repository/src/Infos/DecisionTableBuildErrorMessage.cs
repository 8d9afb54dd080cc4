/*
 * Extends the build error message with the decision table row and column where the error was
 * found. Create follows the same formatting and fallback rules as the base factory and passes the
 * cell position through unchanged on both paths.
 */
using IxbeLix.Annotations;
using System.Linq;

#nullable enable

namespace IxbeLix.Repository.Infos
{
	[PublicAPI]
	internal sealed class DecisionTableBuildErrorMessage : BuildErrorMessage
	{
		internal DecisionTableBuildErrorMessage(AuthoringErrorCode errorCode, string errorMessage,
											int row, int column)
			: base(errorCode, errorMessage)
		{
			Row = row;
			Column = column;
		}

		public int Row { get; internal set; }
		public int Column { get; internal set; }

		public static DecisionTableBuildErrorMessage Create(AuthoringErrorCode errorCode, string messageTemplateString, int row, int column)
		{
			return Create(errorCode, messageTemplateString, row, column, new string[0]);
		}

		public static DecisionTableBuildErrorMessage Create(AuthoringErrorCode errorCode,
			string? messageTemplateString, int row, int column,
			params string?[]? ordinalTokens)
		{
			string? messageText = null;
			if (messageTemplateString != null)
			{
				try
				{
					messageText = string.Format(messageTemplateString, ordinalTokens.ToArray());
				}
				catch
				{}
			}

			if (messageText != null)
				return new DecisionTableBuildErrorMessage(errorCode, messageText, row, column);

			string tokenString = ordinalTokens == null ? "" : string.Join(",", ordinalTokens);
			// In the fallback, tokens "1" and "2" give the code's string form followed by "(1,2)",
			// and row and column are kept.
			return new DecisionTableBuildErrorMessage(errorCode, string.Format("{0}({1})", errorCode, tokenString), row, column);
		}

	}
}
