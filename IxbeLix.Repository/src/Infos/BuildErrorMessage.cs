/*
 * Pairs an authoring error code with its final message text, which Create builds from a composite
 * format template and positional tokens. When the template is null or string.Format throws, Create
 * instead uses the code followed by the comma-joined tokens in parentheses, so a message is always
 * produced.
 */
using IxbeLix.Annotations;
using IxbeLix.Repository.Expressions;
using System.Linq;

#nullable enable

namespace IxbeLix.Repository.Infos
{
    [PublicAPI]
    internal class BuildErrorMessage
    {
        internal BuildErrorMessage(AuthoringErrorCode errorCode, string errorMessage)
        {
            AuthoringErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public AuthoringErrorCode AuthoringErrorCode { get; }
        public string ErrorMessage { get; }

        public override string ToString()
        {
            return ErrorMessage;
        }

        public static BuildErrorMessage Create(AuthoringErrorCode errorCode, string messageTemplateString)
        {
            return Create(errorCode, messageTemplateString, new string[0]);
        }

        public static BuildErrorMessage Create(AuthoringErrorCode errorCode, string? messageTemplateString, params string?[]? ordinalTokens)
        {
            string? messageText = null;
            if (messageTemplateString != null)
            {
                try
                {
                    // A null token array makes ToArray throw here, and the empty catch absorbs it,
                    // so the call ends in the fallback with empty parentheses.
                    messageText = string.Format(messageTemplateString, ordinalTokens.ToArray());
                }
                catch
                {
                }
            }

            if (messageText != null)
                return new BuildErrorMessage(errorCode, messageText);

            string tokenString = ordinalTokens == null ? "" : string.Join(",", ordinalTokens);
            // Example: tokens "a" and "b" give the code's string form followed by "(a,b)".
            return new BuildErrorMessage(errorCode, string.Format("{0}({1})", errorCode, tokenString));
        }
    }
}
