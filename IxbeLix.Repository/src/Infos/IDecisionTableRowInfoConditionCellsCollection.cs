namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ConditionCells (DecisionTableConditionInfo members).
    /// </summary>
    internal interface IDecisionTableRowInfoConditionCellsCollection : IInfoCollection<IDecisionTableConditionInfo>
    {
    }
}
