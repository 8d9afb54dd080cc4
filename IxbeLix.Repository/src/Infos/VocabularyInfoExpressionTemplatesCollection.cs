/*
 * Editable expression template collection of a VocabularyInfo, with a cached read-only view.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
    internal class VocabularyInfoExpressionTemplatesCollection : InfoCollection<ExpressionTemplateInfo, IExpressionTemplateInfo>
    {
        private ReadOnlyVocabularyInfoExpressionTemplatesCollection _readOnlyCopy;

        public VocabularyInfo VocabularyInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Takes the provider from the parent vocabulary, which must therefore already have one.
        /// </summary>
        public VocabularyInfoExpressionTemplatesCollection(VocabularyInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            VocabularyInfo = parentInfo;
        }

        public ReadOnlyVocabularyInfoExpressionTemplatesCollection ReadOnly
        {
            get
            {
                return _readOnlyCopy ?? (_readOnlyCopy = 
                    new ReadOnlyVocabularyInfoExpressionTemplatesCollection(base.ToReadOnlyList()));
            }
        }

        /// <summary>
        /// Every change sets the vocabulary's ExpressionTemplates_HasMembers to true and clears the
        /// cache, so the next ReadOnly call wraps the current list.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            VocabularyInfo.ExpressionTemplates_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
