namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Represents a value list category.
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ValueListCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public ValueListCategory() : base() { }
		/// <summary>
		/// ValueListCategory serialization constructor.
		/// </summary>
		public ValueListCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// No constructor builds a name, so the name is empty unless it is deserialized.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.ValueListCategory; }
		}
	}
}
