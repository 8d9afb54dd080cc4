namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// The "_DataTable" suffix keeps a table's name different from a sibling that has the same
	/// name.
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class TableCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public TableCategory() : base() { }
		/// <summary>
		/// TableCategory constructor
		/// </summary>
		public TableCategory(Category parentContextCategory, TableDef table)
			: base(parentContextCategory.Name + "." + table.Name + "_DataTable") { }
		/// <summary>
		/// TableCategory serialization constructor.
		/// </summary>
		public TableCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// The type reported here is SqlQueryCategory, the same value that SqlQueryCategory
		/// reports.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.SqlQueryCategory; }
		}
	}
}
