/*
 * Action info holding a RestOperationInfo, input values with a has-members flag, and an eval for
 * where the return value is assigned.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteRestServiceActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IEvalInfo AssignReturnValueTargetEval { get; }

        RestOperationInfo RestOperation { get; }

        IExecuteRestServiceActionInfoInputValuesCollection InputValues { get; }

        bool InputValues_HasMembers { get; }
    }
}
