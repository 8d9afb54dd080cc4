/*
 * Action with target fields, their has-members flag and a Recurse flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IRefreshFieldsActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        bool Recurse { get; }

        IRefreshFieldsActionInfoTargetFieldsCollection TargetFields { get; }

        bool TargetFields_HasMembers { get; }
    }
}
