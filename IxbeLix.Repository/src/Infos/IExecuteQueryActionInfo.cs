/*
 * Base shape for query actions, with a result mapping and arguments; the SQL and XPath query
 * action interfaces extend it.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteQueryActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IValueMappingInfo ResultMapping { get; }

        IExecuteQueryActionInfoArgumentsCollection Arguments { get; }

        bool Arguments_HasMembers { get; }
    }
}
