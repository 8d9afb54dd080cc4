/*
 * Greater-than assertion built on FieldComparisonAssertionInfo, which supplies the conversion
 * logic; this class adds only the FieldIsGreaterThanX type and its wording.
 */
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public class FieldIsGreaterThanXAssertionInfo : FieldComparisonAssertionInfo
	{
		public FieldIsGreaterThanXAssertionInfo() : base(AssertionType.FieldIsGreaterThanX)
		{
		}

		protected override string TemplateDisplayName => "Field is greater than value";

		/// <summary>
		/// With the base Args this reads "Field $name$ is greater than $value$".
		/// </summary>
		protected override string TemplateBusinessLanguagePrototype => "Field $" + Args[0] + "$ is greater than $" + Args[1] + "$";

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			return string.Format("{0} is greater than {1}", assertionDef.TargetElementDisplayName, assertionDef.FormattedExpectedValue);
		}
		public override string DisplayName => "Field is greater than [value]";
	}
}
