namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the NewMemberActions (EvalInfo members).
    /// </summary>
    internal interface IAddCollectionMemberEvalInfoNewMemberActionsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
