namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
    /// <summary>
    /// Filter directive for common use Xsd elements.
    /// </summary>
    public enum XsdDirectiveType
    {
        /// <summary>
        /// The XSD construct kinds that a filter directive can include.
        /// </summary>
        SimpleType,
        ComplexType,
        Attribute,
        Element,
        ModelGroup
    }
}
