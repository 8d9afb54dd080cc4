/*
 * A trace token, typed as a literal or a placeholder by TraceTokenType.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ITraceTokenInfo : IInfo
    {
      TraceTokenType TokenType { get; }

    }
}
#pragma warning restore 1591
