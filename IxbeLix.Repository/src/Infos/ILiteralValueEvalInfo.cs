namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of LiteralValueEvalInfo; it adds nothing to IEvalInfo.
    /// </summary>
    internal interface ILiteralValueEvalInfo : IEvalInfo
    {
    }
}
