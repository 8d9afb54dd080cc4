using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// Outcast Connectors
	/// </summary>
	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public enum OutcastStatus
	{
		/// <summary>
		/// Locked/Isolated
		/// </summary>
		Outcast,
		
		/// <summary>
		/// Locked, but can be used by both Outcasts and Citizens
		/// </summary>
		Mercenary,

		/// <summary>
		/// Unlocked and can be used only by Outcasts
		/// </summary>
		Recluse,

		/// <summary>
		/// Unlocked connector
		/// </summary>
		Citizen
	}
}
