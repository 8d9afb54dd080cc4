/*
 * An XPath query tied to an XML document info, with query text and a parameter collection.
 */
using IxbeLix.Repository.EndPoints;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IXPathQueryInfo : IDataInfo
    {
      string QueryText { get; }
      IXmlDocumentInfo XmlDocumentInfo { get; }
      IXPathQueryInfoParametersCollection Parameters { get; }
      bool Parameters_HasMembers { get; }

    }
}
#pragma warning restore 1591
