
/*
 * Logic element combining the value, executable and trace-event contracts, with a visibility flag,
 * an associated transformed source and flags for legacy decision tables and language rules.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface ILogicInfo : IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        bool IsVisibleToAuthor { get; }

        ITransformedSourceDefInfo AssociatedSourceDefInfo { get; }

        bool IsLegacyDecisionTable { get; }

        bool IsLegacyDecisionTableRow { get; }

        bool IsLanguageRule { get; }
    }
}
