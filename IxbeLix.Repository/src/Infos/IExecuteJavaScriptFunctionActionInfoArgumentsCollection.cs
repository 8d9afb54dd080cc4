namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Arguments (ExecuteJavaScriptFunctionArgumentInfo members).
    /// </summary>
    internal interface IExecuteJavaScriptFunctionActionInfoArgumentsCollection : IInfoCollection<IExecuteJavaScriptFunctionArgumentInfo>
    {
    }
}
