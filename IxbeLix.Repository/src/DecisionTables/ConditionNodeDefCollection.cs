using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// The condition values of a decision (row), one per condition column.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ConditionNodeDefCollection : Collection<ConditionNodeDef>
	{
		[NonSerialized]
		private DecisionDef _decision;

		/// <summary>
		/// Gets or sets the decision the nodes belong to.
		/// </summary>
		[XmlIgnore]
		public DecisionDef Decision
		{
			get { return _decision; }
			set { _decision = value; }
		}

		/// <summary>
		/// Returns the node of the given column, or null.
		/// </summary>
		public ConditionNodeDef GetByDimensionId(Guid dimensionId)
		{
			foreach (ConditionNodeDef node in this)
			{
				if (node.SourceDimensionID == dimensionId)
					return node;
			}
			return null;
		}

		protected override void InsertItem(int index, ConditionNodeDef item)
		{
			base.InsertItem(index, item);
			item.SetParent(this);
		}

		protected override void SetItem(int index, ConditionNodeDef item)
		{
			base.SetItem(index, item);
			item.SetParent(this);
		}
	}
}
