using System;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category representing a template vocabulary
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class VocabularyCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public VocabularyCategory() : base() { }
		/// <summary>
		/// VocabularyCategory constructor used by vocabulary.
		/// </summary>
		public VocabularyCategory(TemplateVocabularyDef vocab)
			: base(vocab.Name)
		{ }
		/// <summary>
		/// VocabularyCategory serialization constructor.
		/// </summary>
		public VocabularyCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }

		/// <summary>
		/// Uses the vocabulary name alone, with no rule application prefix, so vocabularies with
		/// the same name share one category.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.VocabularyCategory; }
		}
	}
}
