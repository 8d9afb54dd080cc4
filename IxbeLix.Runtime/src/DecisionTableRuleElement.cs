/*
 * Builds the table's row rule elements on first access, one for each row info, and caches them.
 * Name lookup accepts only the form "RowN" with a one-based N.
 */
using System;
using System.Linq;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	internal sealed class DecisionTableRuleElement : Rule
	{
		private readonly DecisionTableInfo _decisionTableInfo;
		private Collection<Rule> _rowElements;

		public DecisionTableRuleElement(Guid containerId, IInfo valueInfo, IElementContext tracker) : base(containerId, valueInfo, tracker)
		{
			_decisionTableInfo = (DecisionTableInfo) valueInfo;
		}

		public override Collection<Rule> RuleElements
		{
			get
			{
				if (_rowElements == null)
				{
					var rows = _decisionTableInfo.Rows
						.Select(rowInfo => new DecisionTableRowRuleElement(ContainerId, _decisionTableInfo, Context, rowInfo.RowIndex))
						.ToArray();
					_rowElements = new Collection<Rule>(rows, rowName =>
					{
						int index;
						// Example: "Row3" parses to 3 and gives rows[2]. "Row0", a bare "Row", a
						// non-numeric suffix or an N above the row count returns null.
						if (System.Globalization.CultureInfo.InvariantCulture.CompareInfo.IndexOf(rowName, "Row", System.Globalization.CompareOptions.None)==0 && 
							int.TryParse(rowName.Substring(3), out index)
							&& index > 0 && index <= _decisionTableInfo.Rows.Count)
						{
							return rows[index - 1];
						}
						return null;
					});
				}
				return _rowElements;
			}
		}
	}
}
