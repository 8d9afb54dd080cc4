namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ValueEvals (EvalInfo members).
    /// </summary>
    internal interface IDictionaryCollectionAccessorEvalInfoValueEvalsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
