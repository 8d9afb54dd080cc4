using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// The condition value that a decision (row) takes in one condition column.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ConditionNodeDef
	{
		[NonSerialized]
		private ConditionNodeDefCollection _containingCollection;

		public ConditionNodeDef()
		{
		}

		public ConditionNodeDef(Guid sourceDimensionId, Guid sourceValueId)
		{
			SourceDimensionID = sourceDimensionId;
			SourceValueID = sourceValueId;
		}

		/// <summary>
		/// The ID of the condition column.
		/// </summary>
		public Guid SourceDimensionID { get; set; }

		/// <summary>
		/// The ID of the condition value in the column.
		/// </summary>
		public Guid SourceValueID { get; set; }

		internal void SetParent(ConditionNodeDefCollection containingCollection)
		{
			_containingCollection = containingCollection;
		}

		private ConditionValueDefCollection GetColumnValues()
		{
			DecisionTableDef table = _containingCollection?.Decision?.DecisionCollection?.DecisionTable;
			ConditionDimensionDef column = table?.Conditions?.GetByDimensionId(SourceDimensionID);
			return column?.ConditionValues;
		}

		/// <summary>
		/// Returns the position of the value in its column, or -1 when it cannot be found.
		/// </summary>
		public int GetValueIndex()
		{
			ConditionValueDefCollection values = GetColumnValues();
			return values == null ? -1 : values.IndexOf(SourceValueID);
		}

		/// <summary>
		/// Returns the display name of the value, or null when it cannot be found.
		/// </summary>
		public string GetValueDisplayName()
		{
			ConditionValueDefCollection values = GetColumnValues();
			int index = values == null ? -1 : values.IndexOf(SourceValueID);
			return index < 0 ? null : values[index].DisplayName;
		}
	}
}
