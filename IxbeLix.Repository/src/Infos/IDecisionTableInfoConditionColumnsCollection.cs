namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ConditionColumns (DecisionTableConditionColumnInfo members).
    /// </summary>
    internal interface IDecisionTableInfoConditionColumnsCollection : IInfoCollection<IDecisionTableConditionColumnInfo>
    {
    }
}
