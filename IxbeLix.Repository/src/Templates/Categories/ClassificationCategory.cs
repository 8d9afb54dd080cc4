namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Represents a classification category.
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class ClassificationCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public ClassificationCategory() : base() { }
		/// <summary>
		/// ClassificationCategory constructor used by FieldContextCategory.
		/// </summary>
		public ClassificationCategory(Category fieldContextCategory, Classifications.ClassificationDefCollection classifications) : base(fieldContextCategory.Name + "._Classification") {}
		/// <summary>
		/// ClassificationCategory serialization constructor.
		/// </summary>
		public ClassificationCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// Names are the field context name followed by "._Classification". The classifications
		/// argument does not affect the name, so every classification under one context shares the
		/// same category.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.ClassificationCategory; }
		}
	}
}
