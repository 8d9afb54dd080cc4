namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category for Assignable Fields
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class AssignableFieldCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public AssignableFieldCategory() : base() { }
		
		/// <summary>
		/// AssignableFieldCategory constructor used by Entity
		/// </summary>
		public AssignableFieldCategory(EntityReferenceCategory entityCategory) : base(entityCategory.Name + "AssignableField") { }

		/// <summary>
		/// This public constructor is required for use in the EntityCategory context.
		/// This allows us to get to Assignable Fields from an existing EntityContext.
		/// </summary>
		public AssignableFieldCategory(EntityContextCategory entityCategory) : base(entityCategory.Name + "AssignableField") { }

		/// <summary>
		/// Constructor providing an existing category name.
		/// This private constructor is required for internal appends. We do not want users to be able to give a name
		/// any string they want.
		/// </summary>
		/// <param name="existingCategory">Name of the category.</param>
		private AssignableFieldCategory(string existingCategory) : base(existingCategory) { }

		/// <summary>
		/// AssignableFieldCategory serialization constructor.
		/// </summary>
		public AssignableFieldCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }


		/// <summary>
		/// Maps a primitive data type to its assignable field category, using the private
		/// constructor so the name comes only from the fixed category constants. Any data type
		/// without a case here, such as Complex or Entity, yields null rather than an exception, so
		/// callers must check the result.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static AssignableFieldCategory FromPrimitive(DataType dataType)
		{
			// Decimal fields are named from DataType.Number, so Number and Decimal refer to the
			// same kind of value here.
			switch (dataType)
			{
				case DataType.Boolean:
					return new AssignableFieldCategory(TemplateCategories.SchemaElement.Field.AssignableField.AssignableBooleanField);
				case DataType.Date:
					return new AssignableFieldCategory(TemplateCategories.SchemaElement.Field.AssignableField.AssignableDateField);
				case DataType.DateTime:
					return new AssignableFieldCategory(TemplateCategories.SchemaElement.Field.AssignableField.AssignableDateTimeField);
				case DataType.Integer:
					return new AssignableFieldCategory(TemplateCategories.SchemaElement.Field.AssignableField.AssignableIntegerField);
				case DataType.Number:
					return new AssignableFieldCategory(TemplateCategories.SchemaElement.Field.AssignableField.AssignableDecimalField);
				case DataType.String:
					return new AssignableFieldCategory(TemplateCategories.SchemaElement.Field.AssignableField.AssignableStringField);
				default:
					return null;
			}
		}

		/// <summary>
		/// Each category class reports a fixed CategoryType, which lets a caller tell categories
		/// apart without inspecting the name.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.AssignableFieldCategory; }
		}
	}
}
