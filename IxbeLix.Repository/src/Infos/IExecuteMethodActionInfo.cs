
/*
 * Action info built from a function info and a source library name, an eval for the instance
 * container, and argument and value-refresh collections, each paired with a has-members flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteMethodActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        string SourceLibraryName { get; }

        IFunctionInfo FunctionInfo { get; }

        IEvalInfo InstanceContainerEval { get; }

        IExecuteMethodActionInfoArgumentsCollection Arguments { get; }

        bool Arguments_HasMembers { get; }

        IExecuteMethodActionInfoValueRefreshEvalInfosCollection ValueRefreshEvalInfos { get; }

        bool ValueRefreshEvalInfos_HasMembers { get; }

        IEvalInfo EvalToResultTarget { get; }
    }
}
