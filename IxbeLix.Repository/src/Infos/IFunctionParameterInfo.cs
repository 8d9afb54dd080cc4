/*
 * Parameter info that also records the parameter's CLR type.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IFunctionParameterInfo : IParameterInfo, IInfo, Info
    {
        ICLRTypeInfo ParameterCLRType { get; }
    }
}
