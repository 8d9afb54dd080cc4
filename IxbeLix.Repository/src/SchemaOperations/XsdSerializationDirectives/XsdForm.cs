namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
    /// <summary>
    /// Form (Qualification) for Element  and Attribute.
    /// https://www.w3schools.com/xml/el_element.asp
    /// <example> XML: &lt;element id="test" form="adif">... </example> 
    /// </summary>
    internal enum XsdForm
    {
        /// <summary>Not specified.</summary>
        None,
        /// <summary>Qualified for Form.</summary>
        Qualified,
        /// <summary>Unqualified for Form.</summary>
        Unqualified
    }
}
