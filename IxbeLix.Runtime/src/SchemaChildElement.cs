namespace IxbeLix.Runtime
{
	using Repository.Infos;

	/// <summary>
	/// Represents a schema child element that has context during rule execution.  This element type
	/// is read-write and operations are synchronized against concurrent rule sessions executing
	/// against the shared <see cref="Project"/>.
	/// </summary>
	public abstract class SchemaChildElement : SchemaElement
	{
		/// <summary>
		/// Internal constructor, so only this assembly can create schema child elements; all
		/// arguments pass unchanged to the base.
		/// </summary>
		internal SchemaChildElement(System.Guid containerId, IInfo valueInfo, IElementContext context)
			:base(containerId, valueInfo, context)
		{
		}
	}
}
