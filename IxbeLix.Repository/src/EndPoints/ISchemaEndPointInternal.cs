/*
 * Internal extension of ISchemaEndPoint that handles def rename events and builds an ISchemaCache
 * for a given endpoint override.
 */
using IxbeLix.Repository;
using System.Reflection;

namespace IxbeLix.Repository.EndPoints
{
    [Obfuscation]
    internal interface ISchemaEndPointInternal : ISchemaEndPoint
    {
        void OnDefRenaming(RuleRepositoryDefRenameEventArgs e);
        ISchemaCache BuildSchemaCache(ISchemaEndPointInternal endPointOverride);
    }
}
