namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the FieldIsLessThanX assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class FieldIsLessThanXAssertionInfo : FieldComparisonAssertionInfo {
        /// <summary>Gets the display name for the Field is less than value assertion</summary>
        protected override string TemplateDisplayName => "Field is less than value";

        /// <summary>Gets the business language version for the Field is less than value assertion</summary>
        protected override string TemplateBusinessLanguagePrototype => "Field $" + this.Args[0] + "$ is less than $" + this.Args[1] + "$";

        /// <summary>Creates an instance of the FieldIsLessThanXAssertionInfo class</summary>
        public FieldIsLessThanXAssertionInfo()
            : base(AssertionType.FieldIsLessThanX)
        { }
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // The text is built from the target's display name and the already formatted expected
            // value, so it reads the way the user entered it rather than as a raw stored string.
            return (assertionDef.TargetElementDisplayName + " is less than " + assertionDef.FormattedExpectedValue);
        }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Field is less than [value]";
    }
}
