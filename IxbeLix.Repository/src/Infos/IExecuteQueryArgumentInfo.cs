/*
 * Query argument: source definition, the IParameterInfo it targets, and the eval giving its input.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteQueryArgumentInfo : IInfo, Info
    {
        ISourceDefInfo SourceDefInfo { get; }

        IParameterInfo ParameterInfo { get; }

        IEvalInfo InputValueEval { get; }
    }
}
