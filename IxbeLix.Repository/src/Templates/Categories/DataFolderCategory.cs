namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category representing a data folders
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class DataFolderCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public DataFolderCategory() : base() { }
		/// <summary>
		/// DataFolderCategory constructor used by rule app
		/// </summary>
		public DataFolderCategory(Category parentContextCategory, DataFolderDef folder) : base(parentContextCategory.Name + "." + folder.Name) { }
		/// <summary>
		/// This public constructor is required for use in the EntityCategory context.
		/// This allows us to get to the data folder from an existing EntityContext
		/// </summary>
		public DataFolderCategory(string parentContextCateogry) : base(parentContextCateogry) { }
		/// <summary>
		/// DataFolderCategory serialization constructor.
		/// </summary>
		public DataFolderCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// A folder's name is its parent context name followed by "." and the folder name. The
		/// string constructor instead uses a ready-made name exactly as given.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.DataFolderCategory; }
		}
	}
}
