/*
 * Internal execution models; None is 0 and so the default value.
 */
namespace IxbeLix.Repository.Infos
{
    internal enum ExecutionModel
    {
        None,
        Explicit,
        Finite,
        Infinite,
        ContainerWalkByRing
    }
}
