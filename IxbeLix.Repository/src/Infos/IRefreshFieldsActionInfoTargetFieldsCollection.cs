namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the TargetFields (EvalInfo members).
    /// </summary>
    internal interface IRefreshFieldsActionInfoTargetFieldsCollection : IInfoCollection<IEvalInfo>
    {
    }
}
