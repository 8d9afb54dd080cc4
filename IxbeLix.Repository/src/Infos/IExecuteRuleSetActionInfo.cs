/*
 * Has the same members as the member rule set action: one Action eval and an arguments has-members
 * flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteRuleSetActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IEvalInfo Action { get; }

        bool Arguments_HasMembers { get; }
    }
}
