namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the AttributeGroups (SourceDefAttributeGroupInfo members).
    /// </summary>
    internal interface ISourceDefInfoAttributeGroupsCollection : IInfoCollection<ISourceDefAttributeGroupInfo>
    {
    }
}
