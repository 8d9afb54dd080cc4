namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category representing a user-defined function library
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class UdfLibraryCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public UdfLibraryCategory()
			: base()
		{ }
		/// <summary>
		/// UdfLibraryCategory serialization constructor.
		/// </summary>
		public UdfLibraryCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{ }
		/// <summary>
		/// Only the default and serialization constructors exist, so the name is empty unless it
		/// comes from deserialization.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.UdfLibraryCategory; }
		}
	}
}
