namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of UnaryOperatorEvalInfo; it adds nothing to IFunctionEvalInfo.
    /// </summary>
    internal interface IUnaryOperatorEvalInfo : IFunctionEvalInfo
    {
    }
}
