namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of TraceTokenPlaceholderInfo; it adds nothing to ITraceTokenInfo.
    /// </summary>
    internal interface ITraceTokenPlaceholderInfo : ITraceTokenInfo
    {
    }
}
