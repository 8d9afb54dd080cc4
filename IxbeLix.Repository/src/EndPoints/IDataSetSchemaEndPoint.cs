/*
 * Adds a read-only IgnoreReadonlySettings flag to ISchemaEndPoint; with no access modifier, the
 * interface is internal.
 */
using IxbeLix.Repository;
using System.Reflection;
using System.Xml.Serialization;

namespace IxbeLix.Repository.EndPoints
{
    [Obfuscation(ApplyToMembers=true)]
    interface IDataSetSchemaEndPoint : ISchemaEndPoint
    {
        bool IgnoreReadonlySettings { get; }
    }
}
