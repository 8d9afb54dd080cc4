/*
 * One embedded schema of a web service, kept as a string together with its SchemaType.
 */
using System;
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IWebServiceEmbeddedSchemaInfo : IInfo
    {
      WebServiceEmbeddedSchemaInfo.SchemaType Type { get; }
      string Schema { get; }

    }
}
#pragma warning restore 1591
