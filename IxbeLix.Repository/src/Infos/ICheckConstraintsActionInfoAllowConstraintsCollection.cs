namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the AllowConstraints (FieldConstraintInfo members).
    /// </summary>
    internal interface ICheckConstraintsActionInfoAllowConstraintsCollection : IInfoCollection<IFieldConstraintInfo>
    {
    }
}
