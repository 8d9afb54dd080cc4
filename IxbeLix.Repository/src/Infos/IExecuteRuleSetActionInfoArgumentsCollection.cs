namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ExecuteRuleSetArgumentInfo members.
    /// </summary>
    internal interface IExecuteRuleSetActionInfoArgumentsCollection : IInfoCollection<IExecuteRuleSetArgumentInfo>
    {
    }
}
