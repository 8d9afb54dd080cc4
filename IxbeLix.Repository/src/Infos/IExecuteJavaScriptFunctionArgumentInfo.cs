/*
 * One argument: source definition, name, and the eval supplying its input value.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteJavaScriptFunctionArgumentInfo : IInfo, Info
    {
        ISourceDefInfo SourceDefInfo { get; }

        string ArgumentName { get; }

        IEvalInfo InputValueEval { get; }
    }
}
