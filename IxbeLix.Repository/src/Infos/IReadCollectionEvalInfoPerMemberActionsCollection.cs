namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the PerMemberActions (EvalInfo members).
    /// </summary>
    internal interface IReadCollectionEvalInfoPerMemberActionsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
