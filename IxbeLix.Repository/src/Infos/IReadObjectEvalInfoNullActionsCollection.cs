namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the NullActions (EvalInfo members).
    /// </summary>
    internal interface IReadObjectEvalInfoNullActionsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
