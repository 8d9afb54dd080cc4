namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Parameters (RuleSetParameterInfo members).
    /// </summary>
    internal interface IRuleSetInfoParametersCollection : IInfoCollection<IRuleSetParameterInfo>
    {
    }
}
