
/*
 * Eval built from an effective-date eval, a created-date eval and a collection of version dates.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IGetVersionIndexEvalInfo : IEvalInfo, IInfo, Info
    {
        IEvalInfo EffectiveDateEval { get; }

        IEvalInfo CreatedDateEval { get; }

        IGetVersionIndexEvalInfoVersionDatesCollection VersionDates { get; }

        bool VersionDates_HasMembers { get; }
    }
}
