namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the TransientChildContainers (LogicInfo members).
    /// </summary>
    internal interface IRuleSetInfoTransientChildContainersCollection : IInfoCollection<ILogicInfo>
    {
    }
}
