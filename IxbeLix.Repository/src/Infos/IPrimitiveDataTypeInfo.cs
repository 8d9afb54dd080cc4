/*
 * Primitive data type with Guid, element-reference and value-list flags.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IPrimitiveDataTypeInfo : IDataTypeInfo, IInfo, Info
    {
        bool IsGuid { get; }

        bool IsElementReference { get; }

        bool IsValueList { get; }
    }
}
