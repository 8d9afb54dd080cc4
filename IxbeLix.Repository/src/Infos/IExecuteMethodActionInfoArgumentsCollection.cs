namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Arguments (ExecuteMethodArgumentInfo members).
    /// </summary>
    internal interface IExecuteMethodActionInfoArgumentsCollection : IInfoCollection<IExecuteMethodArgumentInfo>
    {
    }
}
