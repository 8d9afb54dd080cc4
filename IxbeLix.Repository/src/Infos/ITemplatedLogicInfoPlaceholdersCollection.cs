namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Placeholders (TemplatedLogicPlaceholderInfo members).
    /// </summary>
    internal interface ITemplatedLogicInfoPlaceholdersCollection : IInfoCollection<ITemplatedLogicPlaceholderInfo>
    {
    }
}
