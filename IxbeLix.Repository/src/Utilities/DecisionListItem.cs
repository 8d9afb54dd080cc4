/*
 * Specializes the generic list item for decision definitions, so each item sorts and displays by
 * the decision's relative path.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using IxbeLix.Repository;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.ViewsAndControllers;

namespace IxbeLix.Repository.Utilities
{
	/// <summary>
	/// Represents a <see cref="DecisionDef"/> in a <see cref="DecisionList"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never), DebuggerDisplay("{Path}")]
	public sealed class DecisionListItem : DefListItem<DecisionDef, DecisionListItem>
	{
		public readonly bool IsContextRuleSet;

		/// <summary>
		/// All the work, including trimming the path against context and ruleContext, happens in
		/// the base constructor.
		/// </summary>
		public DecisionListItem(DecisionDef def, RuleRepositoryDefBase context, RuleSetDef ruleContext, IEnumerable<RuleRepositoryDefBase> fullPathElements)
			: base(def, context, ruleContext, fullPathElements)
		{
		}
	}
}
