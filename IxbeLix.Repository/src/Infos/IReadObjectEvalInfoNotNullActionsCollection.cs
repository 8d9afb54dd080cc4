namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the NotNullActions (EvalInfo members).
    /// </summary>
    internal interface IReadObjectEvalInfoNotNullActionsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
