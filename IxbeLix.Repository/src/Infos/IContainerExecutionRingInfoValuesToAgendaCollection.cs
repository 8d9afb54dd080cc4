namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ValueInfo members.
    /// </summary>
    internal interface IContainerExecutionRingInfoValuesToAgendaCollection : IInfoCollection<IValueInfo>
    {
    }
}
