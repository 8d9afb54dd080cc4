namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Parameters (FunctionParameterInfo members).
    /// </summary>
    internal interface IFunctionInfoParametersCollection : IInfoCollection<IFunctionParameterInfo>
    {
    }
}
