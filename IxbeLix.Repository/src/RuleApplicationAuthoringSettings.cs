using System;
using System.Xml.Serialization;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Settings of a rule application that concern its authoring: the platform it targets, how
	/// rule names show in the designer tree, the item last selected and the last modification.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleApplicationAuthoringSettings
	{
		private TargetPlatform _targetPlatform = TargetPlatform.IxbeLix;

		/// <summary>
		/// Gets or sets the platform the rule application is validated for.
		/// </summary>
		public TargetPlatform TargetPlatform
		{
			get { return _targetPlatform; }
			set { _targetPlatform = value; }
		}

		/// <summary>
		/// Gets or sets which rule names show in the designer tree.
		/// </summary>
		public TreeRuleNameVisibility TreeRuleNameVisibility { get; set; }

		/// <summary>
		/// Gets or sets the guid of the item last selected in the designer.
		/// </summary>
		public Guid SelectedAuthoringItemGuid { get; set; }

		/// <summary>
		/// Gets or sets when the rule application was last modified.
		/// </summary>
		public DateTime ModifiedDateTime { get; set; }
	}
}
