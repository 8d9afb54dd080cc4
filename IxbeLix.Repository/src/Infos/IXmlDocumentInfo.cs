/*
 * Versionable XML document data that can also list all of its versions.
 */
using System.Collections.Generic;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IXmlDocumentInfo : IVersionableDataInfo
    {

      IEnumerable<IDataVersionInfo> GetVersions();
    }
}
#pragma warning restore 1591
