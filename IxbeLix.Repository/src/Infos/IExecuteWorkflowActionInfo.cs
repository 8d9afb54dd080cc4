/*
 * Action info holding a workflow info and a Timeout typed as decimal.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteWorkflowActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        decimal Timeout { get; }

        IWorkflowInfo WorkflowInfo { get; }
    }
}
