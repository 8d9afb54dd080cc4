/*
 * Pairs an error code with its finished text. Create fills a template with tokens and falls back
 * to "Code(tokens)" when no text can be produced. Equality compares both code and text, while the
 * hash uses only the code, which still agrees with equality.
 */
using System;
using System.Linq;

namespace IxbeLix.Runtime
{
    internal class RuntimeErrorMessage : IEquatable<RuntimeErrorMessage>
    {
        public RuntimeErrorMessage(RuntimeErrorCode errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public RuntimeErrorCode ErrorCode { get; private set; }
        public string ErrorMessage { get; private set; }

        public override string ToString()
        {
            return ErrorMessage;
        }

        public static RuntimeErrorMessage Create(RuntimeErrorCode errorCode, string messageTemplateString)
        {
            // Passes an empty token array, so a template with no placeholders comes through
            // unchanged.
            return Create(errorCode, messageTemplateString, new string[] { });
        }

        public static RuntimeErrorMessage Create(RuntimeErrorCode errorCode, string messageTemplateString, params string[] ordinalTokens)
        {
            string message = null;
            if (messageTemplateString != null)
            {
                try
                {
                    // A template that refers to more tokens than were given throws
                    // FormatException. A null token array makes ToArray throw. Both are swallowed,
                    // which leaves message null.
                    message = string.Format(messageTemplateString, ordinalTokens.ToArray());
                }
                catch (Exception)
                {
                }
            }
            if (message == null)
            {
                var argumentString = "";
                if (ordinalTokens != null)
                {
                    argumentString = string.Join(",", ordinalTokens);
                }
                // For example, a template of "{0} to {1}" with the single token "x" fails to
                // format, so the result is the code's name followed by "(x)".
                message = string.Format("{0}({1})", errorCode, argumentString);
            }
            return new RuntimeErrorMessage(errorCode, message);
        }

        public override bool Equals(object obj)
        {
            var other = obj as RuntimeErrorMessage;
            if (other == null)
            {
                return false;
            }
            return other.ErrorCode == this.ErrorCode && other.ErrorMessage == this.ErrorMessage;
        }

        public bool Equals(RuntimeErrorMessage other)
        {
            return other != null && other.ErrorCode == this.ErrorCode && other.ErrorMessage == this.ErrorMessage;
        }

        public override int GetHashCode()
        {
            // Messages that are equal share a code, so hashing on the code alone stays consistent
            // with Equals.
            return ErrorCode.GetHashCode();
        }
    }
}
