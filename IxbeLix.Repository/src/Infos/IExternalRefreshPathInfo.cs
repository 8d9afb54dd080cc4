/*
 * A path string and a flag marking it recursive.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExternalRefreshPathInfo : IInfo, Info
    {
        string Path { get; }

        bool IsRecursive { get; }
    }
}
