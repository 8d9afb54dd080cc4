namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Actions (EvalInfo members).
    /// </summary>
    internal interface IUpdateCollectionEvalInfoActionsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
