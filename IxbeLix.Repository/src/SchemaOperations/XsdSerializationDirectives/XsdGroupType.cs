namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
    /// <summary>Types of Xsd Content Model.</summary>
    internal enum XsdGroupType
    {
        /// <summary>The elements in the group must appear in an instance document in the order given in the content model group.</summary>
        Sequence,
        /// <summary>Only one of the elements contained in the content model group may appear in an element instance document.</summary>
        Choice,
        /// <summary>A model in which only the elements in the content model group appear (in any order) in an element at most once.</summary>
        All
    }
}
