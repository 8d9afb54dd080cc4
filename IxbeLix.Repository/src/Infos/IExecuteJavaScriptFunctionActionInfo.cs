
/*
 * Action info with a source function name, an async flag, arguments with a has-members flag, and
 * an eval for the result target.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteJavaScriptFunctionActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        string SourceFunctionName { get; }

        bool IsAsync { get; }

        IExecuteJavaScriptFunctionActionInfoArgumentsCollection Arguments { get; }

        bool Arguments_HasMembers { get; }

        IEvalInfo EvalToResultTarget { get; }
    }
}
