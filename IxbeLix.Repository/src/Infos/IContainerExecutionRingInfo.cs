/*
 * One execution ring of a container: its ring number, its owning container, and flags for its
 * walk, execute and agenda items.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IContainerExecutionRingInfo : IInfo
    {
        int RingNumber { get; }
        IContainerInfo Container { get; }
        bool ValuesToWalk_HasMembers { get; }
        bool ValuesToExecute_HasMembers { get; }
        bool ValuesToAgenda_HasMembers { get; }
    }
}
