/*
 * Named input with its data type.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IRestOperationInputInfo : IInfo, Info
    {
        string Name { get; }

        IDataTypeInfo DataType { get; }
    }
}
