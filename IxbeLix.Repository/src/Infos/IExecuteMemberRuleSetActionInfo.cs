/*
 * Action info exposing one Action eval and a has-members flag for arguments.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteMemberRuleSetActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IEvalInfo Action { get; }

        bool Arguments_HasMembers { get; }
    }
}
