namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the FieldConstraintInfo members.
    /// </summary>
    internal interface IFieldInfoFieldConstraintsCollection : IInfoCollection<IFieldConstraintInfo>
    {
    }
}
