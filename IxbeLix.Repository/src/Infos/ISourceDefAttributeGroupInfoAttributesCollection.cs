namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Attributes (SourceDefAttributeInfo members).
    /// </summary>
    internal interface ISourceDefAttributeGroupInfoAttributesCollection : IInfoCollection<ISourceDefAttributeInfo>
    {
    }
}
