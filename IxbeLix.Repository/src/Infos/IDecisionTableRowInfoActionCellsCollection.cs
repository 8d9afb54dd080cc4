namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ActionCells (DecisionTableActionInfo members).
    /// </summary>
    internal interface IDecisionTableRowInfoActionCellsCollection : IInfoCollection<IDecisionTableActionInfo>
    {
    }
}
