namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of OperatorEvalInfo; it adds nothing to IFunctionEvalInfo.
    /// </summary>
    internal interface IOperatorEvalInfo : IFunctionEvalInfo
    {
    }
}
