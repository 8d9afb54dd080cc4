using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// The decisions (rows) of a decision table.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DecisionDefCollection : Collection<DecisionDef>
	{
		[NonSerialized]
		private DecisionTableDef _decisionTable;

		/// <summary>
		/// Gets or sets the decision table the decisions belong to.
		/// </summary>
		[XmlIgnore]
		public DecisionTableDef DecisionTable
		{
			get { return _decisionTable; }
			set { _decisionTable = value; }
		}

		/// <summary>
		/// Tells whether a decision takes exactly the given condition values; Guid.Empty entries
		/// stand for "any value" and are ignored.
		/// </summary>
		public bool ContainsDecision(Guid[] conditionValueIds)
		{
			var wanted = new HashSet<Guid>();
			foreach (Guid valueId in conditionValueIds)
			{
				if (valueId != Guid.Empty)
					wanted.Add(valueId);
			}

			foreach (DecisionDef decision in this)
			{
				if (decision.ConditionNodes.Count != wanted.Count)
					continue;

				bool matches = true;
				foreach (ConditionNodeDef node in decision.ConditionNodes)
				{
					if (!wanted.Contains(node.SourceValueID))
					{
						matches = false;
						break;
					}
				}
				if (matches)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Tells whether a decision uses the condition or action value with the given ID.
		/// </summary>
		public bool ContainsID(Guid valueId)
		{
			foreach (DecisionDef decision in this)
			{
				foreach (ConditionNodeDef node in decision.ConditionNodes)
				{
					if (node.SourceValueID == valueId)
						return true;
				}
				foreach (ActionNodeDef node in decision.ActionNodes)
				{
					if (node.SourceValueID == valueId)
						return true;
				}
			}
			return false;
		}

		protected override void InsertItem(int index, DecisionDef item)
		{
			base.InsertItem(index, item);
			item.SetParent(this);
		}

		protected override void SetItem(int index, DecisionDef item)
		{
			base.SetItem(index, item);
			item.SetParent(this);
		}
	}
}
