/*
 * A literal trace token that carries its literal text.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ITraceTokenLiteralInfo : ITraceTokenInfo
    {
      string Literal { get; }

    }
}
#pragma warning restore 1591
