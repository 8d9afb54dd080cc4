namespace IxbeLix.Repository.Infos
{
    internal interface IExternalAssemblyInfo : IInfo, Info
    {
        ISourceDefInfo SourceDefInfo { get; }

        string AssemblyName { get; }

        bool SchemaIsActivated { get; }

        string AssemblyFullPath { get; }

        IExternalAssemblyInfoClassesCollection Classes { get; }

        bool Classes_HasMembers { get; }
    }
}
