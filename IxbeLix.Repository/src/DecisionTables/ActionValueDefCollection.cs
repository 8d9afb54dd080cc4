using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// The values of a decision table action column.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ActionValueDefCollection : Collection<ActionValueDef>
	{
		/// <summary>
		/// Tells whether a value has the given ID.
		/// </summary>
		public bool Contains(Guid valueId)
		{
			return IndexOf(valueId) >= 0;
		}

		/// <summary>
		/// Returns the index of the value with the given ID, or -1.
		/// </summary>
		public int IndexOf(Guid valueId)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].ValueID == valueId)
					return i;
			}
			return -1;
		}
	}
}
