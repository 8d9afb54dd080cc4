namespace IxbeLix.Repository.Expressions
{
    using System;
    using System.ComponentModel;

    using IxbeLix.Common.Exceptions;

    /// <summary>
    /// Represents a runtime exception that occurs when parsing a source expression or rule fragment.
    /// </summary>
    public class ExpressionParseException : RuleException
    {
        /// <summary>
        /// This constructor is intended for internal use by the designer tools.
        /// </summary>
        /// <param name="message">Our standard error message.</param>
        /// <param name="formulaFragment">Source expression or rule fragment that was parsed.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExpressionParseException(string message, string formulaFragment)
            : this(message, formulaFragment, ParseExceptionType.Fragment, null)
        {
        }

        /// <summary>
        /// This constructor is intended for internal use by the designer tools.
        /// </summary>
        /// <param name="message">Our standard error message.</param>
        /// <param name="formulaFragment">Source expression or rule fragment that was parsed.</param>
        /// <param name="exceptionType"><see cref="ParseExceptionType"/> enumerator value representing the kind of expression that was parsed.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExpressionParseException(string message, string formulaFragment, ParseExceptionType exceptionType)
            : this(message, formulaFragment, exceptionType, null)
        {
        }

        /// <summary>
        /// This constructor is intended for internal use by the designer tools.
        /// </summary>
        /// <param name="message">Our standard error message.</param>
        /// <param name="formulaFragment">Source expression or rule fragment that was parsed.</param>
        /// <param name="inner">Inner exception attached to this exception instance.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExpressionParseException(string message, string formulaFragment, Exception inner)
            : this(message, formulaFragment, ParseExceptionType.Fragment, inner)
        {
        }

        /// <summary>
        /// This constructor is intended for internal use by the designer tools.
        /// </summary>
        /// <param name="message">Our standard error message.</param>
        /// <param name="parseText">Source expression or rule fragment that was parsed.</param>
        /// <param name="exceptionType"><see cref="ParseExceptionType"/> enumerator value representing the kind of expression that was parsed.</param>
        /// <param name="inner">Inner exception attached to this exception instance.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExpressionParseException(string message, string parseText, ParseExceptionType exceptionType, Exception inner)
            : base(message + GetTypeText(exceptionType) + parseText + "'", inner)
        {
        }

        /// <summary>
        /// Gives the text placed between the caller's message and the parsed text. The public
        /// constructor adds a closing quote, which pairs with the opening quote ending each string
        /// here. For example, message "Bad token", Expression and "a+" give "Bad token in source
        /// expression='a+'".
        /// </summary>
        private static string GetTypeText(ParseExceptionType exceptionType)
        {
            // Only Expression and Fragment have text. Any other value throws a RuleException while
            // the base constructor's arguments are being built, so no ExpressionParseException is
            // created.
            switch (exceptionType)
            {
                case ParseExceptionType.Expression:
                    return " in source expression='";
                case ParseExceptionType.Fragment:
                    // No "in" appears here, unlike the Expression text. Messages are shown as
                    // produced, so changing this string changes every Fragment error message.
                    return " ixbelix fragment='";
                default:
                    throw new RuleException("Unexpected " + typeof(ParseExceptionType).Name);
            }
        }

        /// <summary>
        /// Creates an exception with the given message and inner exception.
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="innerException">Inner exception attached to this exception instance</param>
        protected ExpressionParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
