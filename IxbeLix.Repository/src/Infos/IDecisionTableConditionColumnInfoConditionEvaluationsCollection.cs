namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ConditionEvaluations (DecisionTableConditionEvaluationInfo members).
    /// </summary>
    internal interface IDecisionTableConditionColumnInfoConditionEvaluationsCollection : IInfoCollection<IDecisionTableConditionEvaluationInfo>
    {
    }
}
