/*
 * A workflow data source described entirely by strings: the compiled type, linked URL, context
 * property name and assembly references.
 */
using IxbeLix.Repository.EndPoints;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IWorkflowInfo : IDataInfo
    {
      string CompiledWorkflowType { get; }
      string LinkedWorkflowUrl { get; }
      string ContextPropertyName { get; }
      string AssemblyReferences { get; }

    }
}
#pragma warning restore 1591
