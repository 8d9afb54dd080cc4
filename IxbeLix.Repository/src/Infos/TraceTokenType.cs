/*
 * The two token kinds that ITraceTokenInfo reports: literal text or a placeholder.
 */
#pragma warning disable 1591  // Generated code
namespace IxbeLix.Repository.Infos
{
  internal enum TraceTokenType
  {
    Literal,
    Placeholder,
  }
}
#pragma warning restore 1591
