/*
 * Binds a function parameter to an input eval and to an output-value target eval, along with a
 * name and source definition.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteMethodArgumentInfo : IInfo, Info
    {
        ISourceDefInfo SourceDefInfo { get; }

        string ArgumentName { get; }

        IFunctionParameterInfo ParameterInfo { get; }

        IEvalInfo EvalToOutputValueTarget { get; }

        IEvalInfo InputValueEval { get; }
    }
}
