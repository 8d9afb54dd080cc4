namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ArgumentValues (NamedEvalValuePairInfo members).
    /// </summary>
    internal interface IExecuteRuleSetEvalInfoArgumentValuesCollection : IInfoCollection<INamedEvalValuePairInfo>
    {
    }
}
