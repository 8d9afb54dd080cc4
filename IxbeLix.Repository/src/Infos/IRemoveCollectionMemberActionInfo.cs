
/*
 * Removal action with a target collection eval and two selection evals, one by member index and
 * one by a where condition.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IRemoveCollectionMemberActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IEvalInfo TargetCollectionEvalInfo { get; }

        IEvalInfo RemoveMemberIndexEvalInfo { get; }

        IEvalInfo RemoveMembersWhereEvalInfo { get; }
    }
}
