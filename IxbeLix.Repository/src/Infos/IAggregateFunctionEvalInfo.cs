namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of AggregateFunctionEvalInfo; it adds nothing to IFunctionEvalInfo.
    /// </summary>
    internal interface IAggregateFunctionEvalInfo : IFunctionEvalInfo
    {
    }
}
