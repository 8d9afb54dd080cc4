namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Parameters (SqlQueryValueListParameterInfo members).
    /// </summary>
    internal interface ISqlQueryValueListInfoParametersCollection : IInfoCollection<ISqlQueryValueListParameterInfo>
    {
    }
}
