/*
 * Read-only wrapper over a list of expression templates, handed out as the ReadOnly view by a
 * vocabulary's editable template collection.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    internal class ReadOnlyVocabularyInfoExpressionTemplatesCollection : ReadOnlyInfoCollection<IExpressionTemplateInfo>, IVocabularyInfoExpressionTemplatesCollection
    {
        internal ReadOnlyVocabularyInfoExpressionTemplatesCollection(List<IExpressionTemplateInfo> inner)
            : base(inner)
        {
        }
    }
}
