/*
 * Field-is-after assertion built entirely on FieldComparisonAssertionInfo, which supplies the
 * conversion logic; this class adds only the FieldIsAfterX type and its wording.
 */
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public class FieldIsAfterXAssertionInfo : FieldComparisonAssertionInfo
	{
		public FieldIsAfterXAssertionInfo() : base(AssertionType.FieldIsAfterX)
		{
		}

		protected override string TemplateDisplayName => "Field is after date";

		/// <summary>
		/// Uses the base Args, so the text reads "Field $name$ is after $value$".
		/// </summary>
		protected override string TemplateBusinessLanguagePrototype => "Field $" + Args[0] + "$ is after $" + Args[1] + "$";

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			return string.Format("{0} is after {1}", assertionDef.TargetElementDisplayName, assertionDef.FormattedExpectedValue);
		}
		public override string DisplayName => "Field is after [date]";
	}
}
