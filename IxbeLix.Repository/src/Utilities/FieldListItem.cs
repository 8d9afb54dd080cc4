/*
 * Result type of the field collection: its one constructor passes the definition, the context, the
 * rule set context and the full path of definitions straight to the DefListItem base.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Utilities
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerDisplay("{Path}")]
    public sealed class FieldListItem : DefListItem<RuleRepositoryDefBase, FieldListItem>
    {
        public FieldListItem(RuleRepositoryDefBase def, RuleRepositoryDefBase context, RuleSetDef ruleContext, IEnumerable<RuleRepositoryDefBase> fullPathElements) : base(def, context, ruleContext, fullPathElements)
        {
        }
    }
}
