using System;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Represents the category and assumed context of a field that was declared based 
	/// on its position in the definition tree.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class FieldCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public FieldCategory() : base() { }
		/// <summary>
		/// FieldCategory constructor, this must be the name of the field (and impersonated, e.g. "Context.SubObject.Field")
		/// because you cannot get to the field's parent entity from the field.
		/// </summary>
		public FieldCategory(Category parentContextCategory, FieldDef field)
			: base(parentContextCategory.Name + "." + field.Name)
		{ }

		/// <summary>
		/// Internal implementation
		/// </summary>
		internal FieldCategory(Category parentContextCategory, Decisions.DecisionFieldDef field)
			: base(parentContextCategory.Name + "." + field.Name)
		{ }

		/// <summary>
		/// FieldCategory serialization constructor.
		/// </summary>
		public FieldCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }

		/// <summary>
		/// The parent's full name is needed because the field alone does not give its parent. For
		/// example, "App.Customer" with field "Age" gives "App.Customer.Age".
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.FieldCategory; }
		}
	}
}
