namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the InitializeVariablesEvals (EvalInfo members).
    /// </summary>
    internal interface IRuleSetInfoInitializeVariablesEvalsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
