namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ExpressionTemplates (ExpressionTemplateInfo members).
    /// </summary>
    internal interface IVocabularyInfoExpressionTemplatesCollection : IInfoCollection<IExpressionTemplateInfo>
    {
    }
}
