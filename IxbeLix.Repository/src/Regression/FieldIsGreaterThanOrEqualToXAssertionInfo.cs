/*
 * Greater-than-or-equal assertion on FieldComparisonAssertionInfo, which supplies the conversion
 * logic; this class adds only the FieldIsGreaterThanOrEqualToX type and its wording.
 */
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public class FieldIsGreaterThanOrEqualToXAssertionInfo : FieldComparisonAssertionInfo
	{
		public FieldIsGreaterThanOrEqualToXAssertionInfo() : base(AssertionType.FieldIsGreaterThanOrEqualToX)
		{
		}

		protected override string TemplateDisplayName => "Field is greater than or equal to value";

		/// <summary>
		/// With the base Args this reads "Field $name$ is greater than or equal to $value$".
		/// </summary>
		protected override string TemplateBusinessLanguagePrototype => "Field $" + Args[0] + "$ is greater than or equal to $" + Args[1] + "$";

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			return string.Format("{0} is greater than or equal to {1}", assertionDef.TargetElementDisplayName, assertionDef.FormattedExpectedValue);
		}
		public override string DisplayName => "Field is greater than or equal to [value]";
	}
}
