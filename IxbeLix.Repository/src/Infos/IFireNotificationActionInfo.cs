
/*
 * Notification action with a type, multi-fire and auto-retractable flags, retraction logic, evals
 * for the message and associated field, and user value pairs with a has-members flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IFireNotificationActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        bool IsMultiFire { get; }

        NotificationType NotificationType { get; }

        bool IsAutoRetractable { get; }

        ILogicInfo RetractionLogic { get; }

        IEvalInfo MessageEvalInfo { get; }

        IEvalInfo AssociatedFieldEvalInfo { get; }

        IFireNotificationActionInfoUserValuePairsCollection UserValuePairs { get; }

        bool UserValuePairs_HasMembers { get; }
    }
}
