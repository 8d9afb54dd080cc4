using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Vocabulary
{
	/// <summary>
	/// Includes or excludes one template (by its ID) from the vocabulary available at this level.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class TemplateAvailabilitySetting : RuleRepositoryDefBase
	{
		public TemplateAvailabilitySetting()
		{
		}

		public TemplateAvailabilitySetting(Guid id, TemplateAvailability filter)
		{
			ID = id;
			Filter = filter;
		}

		/// <summary>
		/// Gets or sets the guid of the template the setting applies to.
		/// </summary>
		[XmlAttribute]
		public Guid ID { get; set; }

		/// <summary>
		/// Gets or sets whether the template is included or excluded.
		/// </summary>
		[XmlAttribute]
		public TemplateAvailability Filter { get; set; }
	}
}
