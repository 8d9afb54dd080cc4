namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the MemberEvals (EvalInfo members).
    /// </summary>
    internal interface IDictionaryCollectionAccessorEvalInfoMemberEvalsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
