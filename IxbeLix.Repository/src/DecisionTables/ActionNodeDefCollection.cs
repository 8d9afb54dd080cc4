using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// The action values of a decision (row), one per action column.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ActionNodeDefCollection : Collection<ActionNodeDef>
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
		public ActionNodeDef GetByDimensionId(Guid dimensionId)
		{
			foreach (ActionNodeDef node in this)
			{
				if (node.SourceDimensionID == dimensionId)
					return node;
			}
			return null;
		}

		protected override void InsertItem(int index, ActionNodeDef item)
		{
			base.InsertItem(index, item);
			item.SetParent(this);
		}

		protected override void SetItem(int index, ActionNodeDef item)
		{
			base.SetItem(index, item);
			item.SetParent(this);
		}
	}
}
