namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ActionColumns (DecisionTableActionColumnInfo members).
    /// </summary>
    internal interface IDecisionTableInfoActionColumnsCollection : IInfoCollection<IDecisionTableActionColumnInfo>
    {
    }
}
