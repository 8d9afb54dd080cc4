namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ContainerExecutionRings (ContainerExecutionRingInfo members).
    /// </summary>
    internal interface IContainerInfoContainerExecutionRingsCollection : IInfoCollection<IContainerExecutionRingInfo>
    {
    }
}
