namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the OnCollectionMemberAdded (EvalInfo members).
    /// </summary>
    internal interface IFieldInfoOnCollectionMemberAddedCollection : IInfoCollection<IEvalInfo>
    {
    }
}
