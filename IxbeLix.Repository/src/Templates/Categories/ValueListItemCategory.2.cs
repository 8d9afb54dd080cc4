using System;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Represents a value list item category.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ValueListItemCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public ValueListItemCategory() : base() { }
		/// <summary>
		/// ValueListItemCategory serialization constructor.
		/// </summary>
		public ValueListItemCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// The name is always empty unless it comes from deserialized data.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.ValueListItemCategory; }
		}
	}
}
