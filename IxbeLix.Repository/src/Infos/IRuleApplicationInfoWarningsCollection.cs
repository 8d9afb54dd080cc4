namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Warnings (BuildErrorInfo members).
    /// </summary>
    internal interface IRuleApplicationInfoWarningsCollection : IInfoCollection<IBuildErrorInfo>
    {
    }
}
