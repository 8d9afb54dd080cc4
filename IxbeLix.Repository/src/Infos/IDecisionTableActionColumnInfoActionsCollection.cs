namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Actions (DecisionTableActionInfo members).
    /// </summary>
    internal interface IDecisionTableActionColumnInfoActionsCollection : IInfoCollection<IDecisionTableActionInfo>
    {
    }
}
