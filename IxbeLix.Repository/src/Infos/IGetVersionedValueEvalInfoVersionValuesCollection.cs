namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the VersionValues (EvalInfo members).
    /// </summary>
    internal interface IGetVersionedValueEvalInfoVersionValuesCollection : IInfoCollection<IEvalInfo>
    {
    }
}
