namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Kind of an info class or info property, as marked by InfoAttribute and InfoPropertyAttribute.
    /// </summary>
    internal enum InfoType
    {
        Evaluation,
        Other,
    }
}
