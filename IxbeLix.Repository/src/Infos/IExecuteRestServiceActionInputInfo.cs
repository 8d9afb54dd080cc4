/*
 * One input: name, declared data type, and the eval that sources its value.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteRestServiceActionInputInfo : IInfo, Info
    {
        string InputName { get; }

        IDataTypeInfo InputType { get; }

        IEvalInfo InputValueSourceEvalInfo { get; }
    }
}
