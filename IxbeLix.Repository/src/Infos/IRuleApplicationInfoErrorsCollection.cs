namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Errors (BuildErrorInfo members).
    /// </summary>
    internal interface IRuleApplicationInfoErrorsCollection : IInfoCollection<IBuildErrorInfo>
    {
    }
}
