namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of CurrentContextFunctionEvalInfo; it adds nothing to IFunctionEvalInfo.
    /// </summary>
    internal interface ICurrentContextFunctionEvalInfo : IFunctionEvalInfo
    {
    }
}
