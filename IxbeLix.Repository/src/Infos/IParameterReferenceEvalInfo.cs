/*
 * Eval that refers to a parameter by name, with its data type.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IParameterReferenceEvalInfo : IEvalInfo, IInfo, Info
    {
        string ParameterName { get; }

        IDataTypeInfo DataType { get; }
    }
}
