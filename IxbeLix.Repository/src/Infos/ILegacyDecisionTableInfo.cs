namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of LegacyDecisionTableInfo; it adds nothing to ITransformedSourceDefInfo.
    /// </summary>
    internal interface ILegacyDecisionTableInfo : ITransformedSourceDefInfo
    {
    }
}
