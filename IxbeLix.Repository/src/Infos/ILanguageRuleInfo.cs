namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of LanguageRuleInfo; it adds nothing to ITransformedSourceDefInfo.
    /// </summary>
    internal interface ILanguageRuleInfo : ITransformedSourceDefInfo
    {
    }
}
