/*
 * External class with a name, full name, alias and assembly name, a reference to its assembly
 * info, and its methods with a has-members flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExternalClassInfo : IInfo, Info
    {
        string Name { get; }

        string AssemblyName { get; }

        string FullName { get; }

        string Alias { get; }

        IExternalAssemblyInfo ExternalAssemblyInfo { get; }

        IExternalClassInfoMethodsCollection Methods { get; }

        bool Methods_HasMembers { get; }
    }
}
