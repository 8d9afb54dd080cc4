namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of TemplateFunctionEvalInfo; it adds nothing to IFunctionEvalInfo.
    /// </summary>
    internal interface ITemplateFunctionEvalInfo : IFunctionEvalInfo
    {
    }
}
