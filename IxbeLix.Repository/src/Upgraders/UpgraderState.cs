namespace IxbeLix.Repository.Upgraders
{
    /// <summary>
    /// Values shared by the upgrade steps that rewrite the rule application XML.
    /// </summary>
    internal static class UpgraderState
    {
        /// <summary>
        /// The namespace of the elements in a saved rule application.
        /// </summary>
        public const string NamespaceUri = "http://www.ixbelix.com/XmlSchema/Schema";
    }
}
