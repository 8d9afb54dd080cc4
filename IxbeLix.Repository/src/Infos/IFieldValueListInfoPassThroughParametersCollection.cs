namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the PassThroughParameters (FieldValueListParameterInfo members).
    /// </summary>
    internal interface IFieldValueListInfoPassThroughParametersCollection : IInfoCollection<IFieldValueListParameterInfo>
    {
    }
}
