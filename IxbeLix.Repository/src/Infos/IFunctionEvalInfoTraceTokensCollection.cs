namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the TraceTokens (TraceTokenInfo members).
    /// </summary>
    internal interface IFunctionEvalInfoTraceTokensCollection : IInfoCollection<ITraceTokenInfo>
    {
    }
}
