/*
 * Describes an XML schema end point: its name, source definition and serializer. It also holds
 * flags for entity creation, value-list binding, constraints and validation on read, and the
 * XmlSchemaSet used for validation.
 */
using IxbeLix.Repository.EndPoints;
using System.Xml.Schema;
using IxbeLix.Repository.Serialization;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISchemaEndPointXmlInfo : IInfo
    {
      ISourceDefInfo SourceDefInfo { get; }
      ContainerSerializer Serializer { get; }
      string EndPointName { get; }
      bool AllowDuplicateEntityRenderingOnWriteXml { get; }
      bool CreateEntitiesForAnonymousComplexTypes { get; }
      bool BindFieldsToValueLists { get; }
      bool CreateConstraints { get; }
      bool IsDatabaseSchema { get; }
      bool ValidateOnReadXml { get; }
      bool IsUnboundSchema { get; }
      bool IsXsdBoundSchema { get; }
      XmlSchemaSet ValidatingXmlSchemaSet { get; }

    }
}
#pragma warning restore 1591
