using System;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Represents a value list query category.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ValueListQueryCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public ValueListQueryCategory() : base() { }
		/// <summary>
		/// ValueListQueryCategory serialization constructor.
		/// </summary>
		public ValueListQueryCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// No named constructor exists, so the name comes only from deserialization.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.ValueListQueryCategory; }
		}
	}
}
