/*
 * A data info located by a single source path string.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IXmlDocumentPathInfo : IDataInfo
    {
      string SourcePath { get; }

    }
}
#pragma warning restore 1591
