namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Values (InlineValueListItemInfo members).
    /// </summary>
    internal interface IInlineValueListInfoValuesCollection : IInfoCollection<IInlineValueListItemInfo>
    {
    }
}
