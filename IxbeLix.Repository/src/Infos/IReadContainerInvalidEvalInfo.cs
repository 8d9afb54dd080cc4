/*
 * Eval whose only own member is a source container info.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IReadContainerInvalidEvalInfo : IEvalInfo, IInfo, Info
    {
        IContainerInfo SourceContainerInfo { get; }
    }
}
