namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the InputValues (ExecuteRestServiceActionInputInfo members).
    /// </summary>
    internal interface IExecuteRestServiceActionInfoInputValuesCollection : IInfoCollection<IExecuteRestServiceActionInputInfo>
    {
    }
}
