namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Arguments (EvalInfo members).
    /// </summary>
    internal interface IExternalMethodEvalInfoArgumentsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
