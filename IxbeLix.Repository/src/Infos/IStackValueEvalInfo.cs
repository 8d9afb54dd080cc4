
/*
 * An eval info identified by a string value key.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IStackValueEvalInfo : IEvalInfo
    {
      string ValueKey { get; }

    }
}
#pragma warning restore 1591
