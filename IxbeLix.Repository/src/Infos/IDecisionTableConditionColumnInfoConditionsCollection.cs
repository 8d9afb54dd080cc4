namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Conditions (DecisionTableConditionInfo members).
    /// </summary>
    internal interface IDecisionTableConditionColumnInfoConditionsCollection : IInfoCollection<IDecisionTableConditionInfo>
    {
    }
}
