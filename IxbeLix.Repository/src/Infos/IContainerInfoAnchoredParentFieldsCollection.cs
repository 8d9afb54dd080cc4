namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the AnchoredParentFields (FieldInfo members).
    /// </summary>
    internal interface IContainerInfoAnchoredParentFieldsCollection : IInfoCollection<IFieldInfo>
    {
    }
}
