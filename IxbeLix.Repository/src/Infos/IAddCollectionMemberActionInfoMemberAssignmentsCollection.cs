namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the CollectionMemberAssignmentInfo members.
    /// </summary>
    internal interface IAddCollectionMemberActionInfoMemberAssignmentsCollection : IInfoCollection<ICollectionMemberAssignmentInfo>
    {
    }
}
