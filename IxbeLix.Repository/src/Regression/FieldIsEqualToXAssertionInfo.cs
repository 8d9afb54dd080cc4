/*
 * Field-equals assertion on FieldComparisonAssertionInfo, which supplies the conversion logic;
 * this class adds only the FieldIsEqualToX type and its wording.
 */
using System.Xml.Serialization;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.Regression
{
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public class FieldIsEqualToXAssertionInfo : FieldComparisonAssertionInfo
	{
		public FieldIsEqualToXAssertionInfo() : base(AssertionType.FieldIsEqualToX)
		{
			// Runs after the base constructor has added its six categories, so the value
			// placeholder also accepts a boolean, matching the Boolean case in ToExpression.
			RightCategories.Add(TemplateCategories.Primitive.Boolean.BooleanValue.BooleanDesigner);
		}

		protected override string TemplateDisplayName => "Field is equal to value";

		/// <summary>
		/// Gives "Field $name$ is equal to $value$".
		/// </summary>
		protected override string TemplateBusinessLanguagePrototype => "Field $" + Args[0] + "$ is equal to $" + Args[1] + "$";

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			return string.Format("{0} is equal to {1}", assertionDef.TargetElementDisplayName, assertionDef.FormattedExpectedValue);
		}
		public override string DisplayName => "Field is equal to [value]";
	}
}
