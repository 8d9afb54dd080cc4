/*
 * Parameter with a name, index, data type and a System.Data ParameterDirection such as Input,
 * Output or InputOutput.
 */
using System.Data;

namespace IxbeLix.Repository.Infos
{
    internal interface IParameterInfo : IInfo, Info
    {
        string ParameterName { get; }

        int ParameterIndex { get; }

        IDataTypeInfo ParameterType { get; }

        ParameterDirection ParameterDirection { get; }
    }
}
