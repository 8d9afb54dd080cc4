namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Categories (CategoryInfo members).
    /// </summary>
    internal interface IRuleApplicationInfoCategoriesCollection : IInfoCollection<ICategoryInfo>
    {
    }
}
