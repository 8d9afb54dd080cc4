namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the FieldOnOrBeforeX assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class FieldOnOrBeforeXAssertionInfo : FieldComparisonAssertionInfo {
        /// <summary>Gets the display name for the Field is on or before date assertion</summary>
        protected override string TemplateDisplayName => "Field is on or before date";

        /// <summary>Gets the business language version for the Field is on or before date assertion</summary>
        protected override string TemplateBusinessLanguagePrototype => "Field $" + this.Args[0] + "$ is on or before $" + this.Args[1] + "$";

        /// <summary>Creates an instance of the FieldOnOrBeforeXAssertionInfo class</summary>
        public FieldOnOrBeforeXAssertionInfo()
            : base(AssertionType.FieldOnOrBeforeX)
        { }
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // Reads as "<field> is on or before <formatted date>". Only the wording differs from
            // the on-or-after check, and any change here affects only the display text, not the
            // saved expression.
            return (assertionDef.TargetElementDisplayName + " is on or before " + assertionDef.FormattedExpectedValue);
        }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Field is on or before [date]";
    }
}
