using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// The condition columns of a decision table.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ConditionDimensionDefCollection : Collection<ConditionDimensionDef>
	{
		[NonSerialized]
		private DecisionTableDef _decisionTable;

		/// <summary>
		/// Gets or sets the decision table the columns belong to.
		/// </summary>
		[XmlIgnore]
		public DecisionTableDef DecisionTable
		{
			get { return _decisionTable; }
			set { _decisionTable = value; }
		}

		/// <summary>
		/// Returns the index of the column with the given name, or -1.
		/// </summary>
		public int IndexOf(string name)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Name == name)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Returns the column with the given ID, or null.
		/// </summary>
		public ConditionDimensionDef GetByDimensionId(Guid dimensionId)
		{
			foreach (ConditionDimensionDef dimension in this)
			{
				if (dimension.DimensionID == dimensionId)
					return dimension;
			}
			return null;
		}

		protected override void InsertItem(int index, ConditionDimensionDef item)
		{
			base.InsertItem(index, item);
			item.SetParent(this);
		}

		protected override void SetItem(int index, ConditionDimensionDef item)
		{
			base.SetItem(index, item);
			item.SetParent(this);
		}
	}
}
