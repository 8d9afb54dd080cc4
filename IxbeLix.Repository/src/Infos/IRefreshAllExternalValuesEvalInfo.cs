namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of RefreshAllExternalValuesEvalInfo; it adds nothing to IEvalInfo.
    /// </summary>
    internal interface IRefreshAllExternalValuesEvalInfo : IEvalInfo
    {
    }
}
