using System;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The sort order settings of the versions grid of a rule application; stored among the rule
	/// application's attributes only when they are to be persisted.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class VersionGridSortOrderSettings : IAttributeSerializable
	{
		/// <summary>
		/// Gets or sets whether the sort order is saved with the rule application.
		/// </summary>
		[XmlAttribute]
		public bool PersistVersionGridSortOrder { get; set; }

		/// <summary>
		/// Reads settings written by <see cref="IAttributeSerializable.XmlSerialize"/>.
		/// </summary>
		public static VersionGridSortOrderSettings Deserialize(string xml)
		{
			using (CultureUtility.SwitchThreadCultureToInvariant())
			{
				return (VersionGridSortOrderSettings)XmlSerializationUtility.GetObjectFromXmlString(xml, typeof(VersionGridSortOrderSettings), true);
			}
		}

		string IAttributeSerializable.XmlSerialize()
		{
			using (CultureUtility.SwitchThreadCultureToInvariant())
			{
				return XmlSerializationUtility.ObjectToXML(this, true);
			}
		}
	}
}
