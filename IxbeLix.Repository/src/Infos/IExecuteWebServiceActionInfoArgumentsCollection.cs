namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Arguments (ValueMappingInfo members).
    /// </summary>
    internal interface IExecuteWebServiceActionInfoArgumentsCollection : IInfoCollection<IValueMappingInfo>
    {
    }
}
