namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// The "_SqlQuery" suffix keeps a query's name different from a field or folder that has the
	/// same name under the same parent.
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class SqlQueryCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public SqlQueryCategory() : base() { }
		/// <summary>
		/// SqlQueryCategory constructor
		/// </summary>
		public SqlQueryCategory(Category parentContextCategory, SqlQueryDef query)
			: base(parentContextCategory.Name + "." + query.Name + "_SqlQuery") { }
		/// <summary>
		/// SqlQueryCategory serialization constructor.
		/// </summary>
		public SqlQueryCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// This category reports the SqlQueryCategory type.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.SqlQueryCategory; }
		}
	}
}
