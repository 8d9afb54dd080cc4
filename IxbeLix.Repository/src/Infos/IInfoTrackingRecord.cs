/*
 * Info recording a type name and built and building flags.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IInfoTrackingRecord : IInfo, Info
    {
        string InfoTypeName { get; }

        bool IsBuilt { get; }

        bool IsBuilding { get; }
    }
}
