/*
 * Wraps a list of expression template placeholders in a read-only collection exposed through the
 * placeholder collection interface.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    internal class ReadOnlyExpressionTemplateInfoPlaceholdersCollection : ReadOnlyInfoCollection<IExpressionTemplatePlaceholderInfo>, IExpressionTemplateInfoPlaceholdersCollection
    {
        internal ReadOnlyExpressionTemplateInfoPlaceholdersCollection(List<IExpressionTemplatePlaceholderInfo> inner)
            : base(inner)
        {
        }
    }
}
