namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// How a property marked with LinkPropertyAttribute refers to the linked info: shared with other
    /// owners, or owned as a child.
    /// </summary>
    internal enum InfoLinkType
    {
        SharedReference,
        ParentChild,
    }
}
