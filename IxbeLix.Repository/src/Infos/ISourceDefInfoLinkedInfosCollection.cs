namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Info members.
    /// </summary>
    internal interface ISourceDefInfoLinkedInfosCollection : IInfoCollection<IInfo>
    {
    }
}
