namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the DataTypes (DataTypeInfo members).
    /// </summary>
    internal interface IRuleApplicationInfoDataTypesCollection : IInfoCollection<IDataTypeInfo>
    {
    }
}
