namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Rows (DecisionTableRowInfo members).
    /// </summary>
    internal interface IDecisionTableInfoRowsCollection : IInfoCollection<IDecisionTableRowInfo>
    {
    }
}
