/*
 * Function signature: name, return type as both IDataTypeInfo and CLR type, a has-return-value
 * flag, and parameters.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IFunctionInfo : IInfo, Info
    {
        ISourceDefInfo SourceDefInfo { get; }

        string Name { get; }

        IDataTypeInfo ReturnType { get; }

        ICLRTypeInfo CLRReturnType { get; }

        bool HasReturnValue { get; }

        IFunctionInfoParametersCollection Parameters { get; }

        bool Parameters_HasMembers { get; }

        bool RefreshExternalSourcePaths_HasMembers { get; }
    }
}
