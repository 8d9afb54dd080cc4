namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
    /// <summary>
    /// None is set when optional is the default; Optional is the value given explicitly.
    /// </summary>
    internal enum XsdAttributeUse
    {
        /// <summary>
        /// The attribute may be used or omitted.
        /// Set default when attribute type is optional.
        /// </summary>
        None,
        Optional,
        /// <summary>
        /// Restricted from using, or removed from content.
        /// </summary>
        Prohibited,
        /// <summary>
        /// User must include attribute.
        /// Set default when attribute type is required.
        /// </summary>
        Required
    }
}
