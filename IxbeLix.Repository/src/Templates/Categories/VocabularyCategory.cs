/*
 * Names a vocabulary node either by the vocabulary's own name or, when a parent context is given,
 * by the parent's name, a dot and the vocabulary's name.
 */
using System;
using System.Runtime.Serialization;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Templates.Categories
{
    [Serializable]
    [DataContract]
    public class VocabularyCategory : Category
    {
        public VocabularyCategory()
            : base()
        {
        }

        /// <summary>
        /// VocabularyCategory constructor used by vocabulary.
        /// </summary>
        public VocabularyCategory(IxbeLix.Repository.Vocabulary.VocabularyDef vocab)
            : base(vocab.Name)
        {
        }

        /// <summary>
        /// A null definition is accepted here: parent "App" gives "App._nullVocabSurrogate" instead
        /// of failing, while a vocabulary named "Terms" gives "App.Terms". The one-argument
        /// constructor reads vocab.Name directly, so passing null there throws.
        /// </summary>
        public VocabularyCategory(Category parentContextCategory, IxbeLix.Repository.Vocabulary.VocabularyDef def)
            : base(parentContextCategory.Name + $".{(def == null ? "_nullVocabSurrogate" : def.Name)}")
        {
        }

        public VocabularyCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public override IxbeLix.Repository.Templates.Categories.CategoryType CategoryType
        {
            get
            {
                return CategoryType.VocabularyCategory;
            }
        }
    }
}
