namespace IxbeLix.Repository
{
	/// <summary>
	/// Values are explicit, starting at 0 with Template.
	/// </summary>
	public enum InvalidTemplateNameType
	{

		/// <summary>
		/// Indicates the name type is a template
		/// </summary>
		Template=0,

		/// <summary>
		/// Indicates the name type is a field
		/// </summary>
		Field=1,

		/// <summary>
		/// Indicates the name type is an entity
		/// </summary>
		Entity=2
	}
}
