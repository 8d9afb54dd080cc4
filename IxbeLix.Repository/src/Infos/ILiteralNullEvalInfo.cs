namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of LiteralNullEvalInfo; it adds nothing to ILiteralValueEvalInfo.
    /// </summary>
    internal interface ILiteralNullEvalInfo : ILiteralValueEvalInfo
    {
    }
}
