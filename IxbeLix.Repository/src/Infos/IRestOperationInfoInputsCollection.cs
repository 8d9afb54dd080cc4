namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Inputs (RestOperationInputInfo members).
    /// </summary>
    internal interface IRestOperationInfoInputsCollection : IInfoCollection<IRestOperationInputInfo>
    {
    }
}
