namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Placeholders (ExpressionTemplatePlaceholderInfo members).
    /// </summary>
    internal interface IExpressionTemplateInfoPlaceholdersCollection : IInfoCollection<IExpressionTemplatePlaceholderInfo>
    {
    }
}
