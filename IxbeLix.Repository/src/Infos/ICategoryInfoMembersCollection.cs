namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Members (Info members).
    /// </summary>
    internal interface ICategoryInfoMembersCollection : IInfoCollection<IInfo>
    {
    }
}
