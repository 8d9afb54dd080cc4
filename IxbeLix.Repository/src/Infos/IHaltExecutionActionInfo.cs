
/*
 * Halt action with a halt-all flag and its message held both as a source expression and as an
 * eval.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IHaltExecutionActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        bool HaltAllExecution { get; }

        string MessageSourceExpression { get; }

        IEvalInfo MessageEvalInfo { get; }
    }
}
