namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Parameters (ParameterInfo members).
    /// </summary>
    internal interface ISqlQueryInfoParametersCollection : IInfoCollection<IParameterInfo>
    {
    }
}
