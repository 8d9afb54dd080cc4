namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// How a container's logic is scheduled.
    /// </summary>
    internal enum ExecutionModel
    {
        None,
        Explicit,
        Finite,
        Infinite,
        ContainerWalkByRing,
        /// <summary>
        /// Like Explicit logic, held logic is placed in a ring instead of running on its own.
        /// </summary>
        HoldQueue
    }
}
