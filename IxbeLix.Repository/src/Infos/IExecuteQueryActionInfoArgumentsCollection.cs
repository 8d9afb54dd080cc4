namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Arguments (ExecuteQueryArgumentInfo members).
    /// </summary>
    internal interface IExecuteQueryActionInfoArgumentsCollection : IInfoCollection<IExecuteQueryArgumentInfo>
    {
    }
}
