using System.Xml;

namespace IxbeLix.Common.Configuration
{
	/// <summary>
	/// A configuration section of IxbeLix that can write itself out as configuration XML.
	/// </summary>
	public interface IConfigSectionHandler
	{
		/// <summary>
		/// Writes the section as its configuration element.
		/// </summary>
		void WriteConfiguration(XmlWriter writer);
	}
}
