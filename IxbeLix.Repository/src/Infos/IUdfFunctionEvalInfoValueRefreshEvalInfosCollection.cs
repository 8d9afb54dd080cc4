namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ValueRefreshEvalInfos (EvalInfo members).
    /// </summary>
    internal interface IUdfFunctionEvalInfoValueRefreshEvalInfosCollection : IInfoCollection<IEvalInfo>
    {
    }
}
