
/*
 * XPath form of the query action. It shares ReturnFirstRow and DefaultValueEvalInfo with the SQL
 * form but has no command type or output mappings.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteXPathQueryActionInfo : IExecuteQueryActionInfo, IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IXPathQueryInfo SourceXPathQuery { get; }

        IEvalInfo SourceXPathQueryContainerEvalInfo { get; }

        bool ReturnFirstRow { get; }

        IEvalInfo DefaultValueEvalInfo { get; }
    }
}
