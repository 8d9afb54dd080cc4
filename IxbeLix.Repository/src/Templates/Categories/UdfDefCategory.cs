using System;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category representing a user-defined function
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class UdfDefCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public UdfDefCategory()
			: base()
		{ }
		/// <summary>
		/// UdfDefCategory serialization constructor.
		/// </summary>
		public UdfDefCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{ }
		/// <summary>
		/// The name is empty unless it is deserialized, because no constructor takes a name.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.UdfDefCategory; }
		}
	}
}
