namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the DenyConstraints (FieldConstraintInfo members).
    /// </summary>
    internal interface ICheckConstraintsActionInfoDenyConstraintsCollection : IInfoCollection<IFieldConstraintInfo>
    {
    }
}
