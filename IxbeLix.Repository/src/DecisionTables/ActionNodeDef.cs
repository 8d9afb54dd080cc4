using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// The action value that a decision (row) takes in one action column.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ActionNodeDef
	{
		[NonSerialized]
		private ActionNodeDefCollection _containingCollection;

		public ActionNodeDef()
		{
		}

		public ActionNodeDef(Guid sourceDimensionId, Guid sourceValueId)
		{
			SourceDimensionID = sourceDimensionId;
			SourceValueID = sourceValueId;
		}

		/// <summary>
		/// The ID of the action column.
		/// </summary>
		public Guid SourceDimensionID { get; set; }

		/// <summary>
		/// The ID of the action value in the column.
		/// </summary>
		public Guid SourceValueID { get; set; }

		internal void SetParent(ActionNodeDefCollection containingCollection)
		{
			_containingCollection = containingCollection;
		}

		private ActionValueDefCollection GetColumnValues()
		{
			DecisionTableDef table = _containingCollection?.Decision?.DecisionCollection?.DecisionTable;
			ActionDimensionDef column = table?.Actions?.GetByDimensionId(SourceDimensionID);
			return column?.ActionValues;
		}

		/// <summary>
		/// Returns the position of the value in its column, or -1 when it cannot be found.
		/// </summary>
		public int GetValueIndex()
		{
			ActionValueDefCollection values = GetColumnValues();
			return values == null ? -1 : values.IndexOf(SourceValueID);
		}

		/// <summary>
		/// Returns the display text of the value, or null when it cannot be found.
		/// </summary>
		public string GetValueDisplayName()
		{
			ActionValueDefCollection values = GetColumnValues();
			int index = values == null ? -1 : values.IndexOf(SourceValueID);
			return index < 0 ? null : values[index].DisplayText;
		}
	}
}
