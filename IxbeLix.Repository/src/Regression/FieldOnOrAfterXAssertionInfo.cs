namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the FieldOnOrAfterX assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class FieldOnOrAfterXAssertionInfo : FieldComparisonAssertionInfo {
        /// <summary>Gets the display name for the Field is on or after date assertion</summary>
        protected override string TemplateDisplayName => "Field is on or after date";

        /// <summary>Gets the business language version for the Field is on or after date assertion</summary>
        protected override string TemplateBusinessLanguagePrototype => "Field $" + this.Args[0] + "$ is on or after $" + this.Args[1] + "$";

        /// <summary>Creates an instance of the FieldOnOrAfterXAssertionInfo class</summary>
        public FieldOnOrAfterXAssertionInfo()
            : base(AssertionType.FieldOnOrAfterX)
        { }
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // Reads as "<field> is on or after <formatted date>". The date is whatever
            // FormattedExpectedValue yields, so its format comes from there.
            return (assertionDef.TargetElementDisplayName + " is on or after " + assertionDef.FormattedExpectedValue);
        }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Field is on or after [date]";
    }
}
