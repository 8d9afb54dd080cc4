namespace IxbeLix.Runtime
{
	/// <summary>
	/// This interface is used by various schema element instance classes, to enable
	/// generic processing of children regardless of class type.
	/// </summary>
	public interface ISchemaElementContainer
	{
		/// <summary>
		/// Retrieves all the schema element instances contained
		/// by this instance, directly.
		/// </summary>
		/// <returns>A list of schema element instances.</returns>
		Collection<SchemaChildElement> GetSchemaElements();

		/// <summary>
		/// A strongly-typed collection of <see cref="Field"/>s.
		/// </summary>
		Collection<Field> Fields { get; }

		/// <summary>
		/// A strongly-typed collection of (child) <see cref="Collection"/>s.
		/// </summary>
		Collection<Collection> Collections { get; }
	}
}
