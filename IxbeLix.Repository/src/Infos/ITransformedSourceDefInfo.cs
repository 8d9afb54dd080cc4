/*
 * Wraps a source definition and links to a parent of the same type, so these infos can form a
 * chain.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ITransformedSourceDefInfo : IInfo
    {
      ISourceDefInfo SourceDefInfo { get; }
      ITransformedSourceDefInfo ParentAssociatedSourceDefInfo { get; }

    }
}
#pragma warning restore 1591
