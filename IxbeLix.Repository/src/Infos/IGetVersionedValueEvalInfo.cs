
/*
 * Eval pairing a version index eval with a collection of version values.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IGetVersionedValueEvalInfo : IEvalInfo, IInfo, Info
    {
        IEvalInfo VersionIndexEvalInfo { get; }

        IGetVersionedValueEvalInfoVersionValuesCollection VersionValues { get; }

        bool VersionValues_HasMembers { get; }
    }
}
