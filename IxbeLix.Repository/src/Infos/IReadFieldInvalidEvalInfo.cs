/*
 * Eval whose only own member is a source field info.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IReadFieldInvalidEvalInfo : IEvalInfo, IInfo, Info
    {
        IFieldInfo SourceFieldInfo { get; }
    }
}
