using static IxbeLix.Repository.Templates.TemplateCategories;

namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the FieldIsNotEqualToX assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class FieldIsNotEqualToXAssertionInfo : FieldComparisonAssertionInfo {
        /// <summary>Gets the display name for the Field is not equal to value assertion</summary>
        protected override string TemplateDisplayName => "Field is not equal to value";

        /// <summary>Gets the business language version for the Field is not equal to value assertion</summary>
        protected override string TemplateBusinessLanguagePrototype => "Field $" + this.Args[0] + "$ is not equal to $" + this.Args[1] + "$";

        /// <summary>Creates an instance of the FieldIsNotEqualToXAssertionInfo class</summary>
        public FieldIsNotEqualToXAssertionInfo()
            : base(AssertionType.FieldIsNotEqualToX)
        {
            // Adds Boolean values as an accepted category for the right-hand operand, so a field
            // can be compared as not equal to true or false. The shown comparison classes do not
            // add this category.
            RightCategories.Add(Primitive.Boolean.BooleanValue.BooleanDesigner);
        }
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // Reads as "<field> is not equal to <formatted value>". Any change here alters only
            // what is shown to the user, not the saved expression.
            return (assertionDef.TargetElementDisplayName + " is not equal to " + assertionDef.FormattedExpectedValue);
        }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Field is not equal to [value]";
    }
}
