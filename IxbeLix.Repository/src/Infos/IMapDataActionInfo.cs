
/*
 * Data-mapping action with a source document type, source and target expression evals, and flags
 * for ignoring casting and data shape errors and for case-insensitive name matching.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IMapDataActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        SourceDocumentDataType SourceType { get; }

        IEvalInfo SourceExpressionEval { get; }

        IEvalInfo TargetExpressionEval { get; }

        bool IgnoreCastingErrors { get; }

        bool IgnoreDataShapeErrors { get; }

        bool UseCaseInsensitiveNameMatch { get; }
    }
}
