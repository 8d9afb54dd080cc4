
/*
 * Creates trace token infos through the provider. The two parenthesis tokens are made once in the
 * constructor and then shared, while the argument separator, literals and placeholders are new
 * infos created on every call.
 */
namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Builds the common trace tokens like parenthesis and comma separators so that a common set is used throughout for a lower memory footprint. 
    /// </summary>
    internal sealed class TraceTokenProvider
    {
        readonly IRuleAppInfoProvider _provider; 
        public readonly TraceTokenLiteralInfo OpenParenthesisToken;
        public readonly TraceTokenLiteralInfo CloseParenthesisToken;

        public TraceTokenProvider(IRuleAppInfoProvider provider)
        {
            _provider = provider;
            OpenParenthesisToken = _provider.NewInfo<TraceTokenLiteralInfo>();
            OpenParenthesisToken.Literal = "(";
            CloseParenthesisToken = _provider.NewInfo<TraceTokenLiteralInfo>();
            CloseParenthesisToken.Literal = ")";
        }

        public TraceTokenLiteralInfo FunctionArgumentSeparatorToken
        {
            get
            {
                TraceTokenLiteralInfo argumentSeparator;
                // Each read of this property creates a new info with ", " as its text, so two
                // reads return two distinct objects.
                argumentSeparator = _provider.NewInfo<TraceTokenLiteralInfo>();
                argumentSeparator.Literal = ", ";
                return argumentSeparator;
            }
        }

        public TraceTokenLiteralInfo CreateLiteral(string literal)
        {
            TraceTokenLiteralInfo info;
            info = _provider.NewInfo<TraceTokenLiteralInfo>();
            info.Literal = literal;
            return info;
        }

        /// <summary>
        /// Placeholder tokens store the given eval info instead of literal text.
        /// </summary>
        public TraceTokenPlaceholderInfo CreatePlaceholder(EvalInfo info)
        {
            TraceTokenPlaceholderInfo tokenInfo;
            tokenInfo = _provider.NewInfo<TraceTokenPlaceholderInfo>();
            tokenInfo.PlaceholderEvalInfo = info;
            return tokenInfo; 
        }

    }
}
