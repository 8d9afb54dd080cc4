/*
 * Info that adds only a Name string.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface INamedInfo : IInfo, Info
    {
        string Name { get; }
    }
}
