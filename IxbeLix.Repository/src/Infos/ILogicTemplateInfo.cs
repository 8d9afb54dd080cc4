/*
 * Info whose only own member is its source definition.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface ILogicTemplateInfo : IInfo, Info
    {
        ISourceDefInfo SourceDefInfo { get; }
    }
}
