using System;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category representing a template vocabulary placeholder
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class PlaceholderCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public PlaceholderCategory() : base() { }
		/// <summary>
		/// PlaceholderCategory constructor
		/// </summary>
		public PlaceholderCategory(Category parentContextCategory, TemplatePlaceholderDef def)
			: base(parentContextCategory.Name + "." + def.Name)
		{ }
		/// <summary>
		/// PlaceholderCategory serialization constructor.
		/// </summary>
		public PlaceholderCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// A placeholder's name is its parent context name followed by "." and the placeholder
		/// name, so the same placeholder under different parents gets different categories.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.PlaceholderCategory; }
		}
	}
}
