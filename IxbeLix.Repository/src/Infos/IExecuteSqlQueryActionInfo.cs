/*
 * Adds the members for a SQL query on top of the inherited result mapping and arguments. These are
 * the source query and command type, a container eval for the query, a return-first-row flag,
 * output mappings and a default value eval.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteSqlQueryActionInfo : IExecuteQueryActionInfo, IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        ISqlQueryInfo SourceSqlQuery { get; }

        SqlQueryCommandType CommandType { get; }

        IEvalInfo SourceSqlQueryContainerEvalInfo { get; }

        bool ReturnFirstRow { get; }

        IExecuteSqlQueryActionInfoOutputMappingsCollection OutputMappings { get; }

        bool OutputMappings_HasMembers { get; }

        IEvalInfo DefaultValueEvalInfo { get; }
    }
}
