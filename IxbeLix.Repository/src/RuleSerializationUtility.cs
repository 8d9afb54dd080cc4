namespace IxbeLix.Repository
{
	/// <summary>
	/// Serialization settings shared by the repository's serializable types.
	/// </summary>
	public static class RuleSerializationUtility
	{
		/// <summary>
		/// The XML and data contract namespace of the repository's types.
		/// </summary>
		public const string NS = RuleRepositorySchemaDef.Namespace;
	}
}
