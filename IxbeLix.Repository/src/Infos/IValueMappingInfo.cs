/*
 * Maps an external value name to an internal value eval. It supports nested child mappings, has
 * flags for auto mapping, ignoring children, appending to existing collections and being a
 * collection, and carries a DataType.
 */
using System.Web.Services.Description;
using System.Xml.Schema;
using System.Xml.Serialization;

using IxbeLix.Repository.EndPoints;
using IxbeLix;
using System.ServiceModel;
using System.Xml.XPath;
using System.Security.Cryptography.X509Certificates;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IValueMappingInfo : IInfo
    {
      string ExternalValueName { get; }
      IEvalInfo InternalValueEval { get; }
      IValueMappingInfoChildMappingsCollection ChildMappings { get; }
      bool ChildMappings_HasMembers { get; }
      bool AppendToExistingCollection { get; }
      bool AutoMap { get; }
      bool IgnoreChildMappings { get; }
      DataType DataType { get; }
      bool IsCollection { get; }

    }
}
#pragma warning restore 1591
