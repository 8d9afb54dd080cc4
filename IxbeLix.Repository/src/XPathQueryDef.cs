using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data;
using System.Xml.Serialization;
using IxbeLix.Shared;
using IxbeLix.Repository.Attributes;
using IxbeLix.Common;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository
{
    /// <summary>
    /// XPath query schema
    /// </summary>
	/// <include file='RepositoryCommentsShared.xml' path='comments/class/*'/>    
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class XPathQueryDef : DataElementDef
    {
        private XPathQuerySettings _xPathQuerySettings = new XPathQuerySettings();

		/// <summary>
		/// XPathQueryDef must have parameterless constructor for xml repository serialization. 
		/// </summary>
		/// <include file='RepositoryCommentsShared.xml' path='comments/ctor/*'/>        
		public XPathQueryDef()
		{
            // Both constructors link the settings to this def, so name refactoring and validation
            // can reach the owner.
            XPathQuerySettings.SetParent(this);
        }

		/// <summary>
		/// Creates a new instance of <see cref="XPathQueryDef"/> with the specified name.
		/// </summary>
		/// <param name="name">Name of this XPath query.</param>
		/// <include file='RepositoryCommentsShared.xml' path='comments/ctor/*'/>        
		public XPathQueryDef(string name) : base(name)
		{
            XPathQuerySettings.SetParent(this);
        }

        /// <summary>
        /// XPath query param prefix ("$").
        /// </summary>
        public static readonly string XPathQueryParamPrefix = "$";

        //
		// local members
		//
        private static readonly Regex _validateXPathParamNamePattern = new Regex(@"^\" + XPathQueryParamPrefix + "[a-z0-9_]+$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches each run of characters other than "$", letters, digits and underscore. "$" is
        /// allowed anywhere, so it survives replacement.
        /// </summary>
        private static readonly Regex _validNamePattern = new Regex(@"[^\" + XPathQueryParamPrefix + "a-z0-9_]+", RegexOptions.IgnoreCase);
        /// <summary>
        /// Stricter than the validation pattern: the first character after "$" must be a letter.
        /// </summary>
        private static readonly Regex _validResultingNamePattern = new Regex(@"^\" + XPathQueryParamPrefix + "[a-z][a-z0-9_]*$", RegexOptions.IgnoreCase);

		/// <summary>
		/// Indicates whether this data element's source requires version dates to resolve properly under the event model.
		/// </summary>
		/// <value>True if the end point element directly requires version dates to resolve. (because it must indicatively select a version internally without being explicitly told to use a specific version by its version name)</value>
		public override bool NeedsVersionDatesToResolve
		{
			get { return this.XPathQuerySettings.Versions.Count > 0; }
		}

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // A read-only catalog is never changed by refactoring.
            if (CatalogState.IsReadOnly())
            {
                return;
            }
            if (e.RefactorType == RuleRefactorType.DefRenaming)
            {
                var nbrea = (DefNameRefactorEventArgs)e;
                // Only renames of XmlDocumentDef elements whose old name matches the referenced
                // document are applied.
                if (nbrea.Def is XmlDocumentDef &&
                    nbrea.OldName == this.XPathQuerySettings.DataElementName)
                {
                    this.XPathQuerySettings.DataElementName = nbrea.NewName;
                }
            }
        }

        /// <summary>
        /// Converts/makes the given candidate string into a "safe" string suitable as a valid XPath query parameter name,
        /// good for XPath query param names when calling <see cref="DataEnginePublicExtensions.AppendXPathResult"/> via API and by Xml Model Naming to propose a compatible name.
        /// </summary>
        /// <param name="candidateName">The string to convert/make valid</param>
        /// <returns>The resulting "safe" name.</returns>
        /// <remarks>
        /// As per convention, the result will have the [XPathQueryDef.XPathQueryParamPrefix] string value as the first part, but the string implementing code can't enforce that on behavior developers.
        /// </remarks>
        public static string ConvertToValidName(string candidateName)
        {
            candidateName = candidateName ?? "";
            string result = candidateName;
            // Replace already rewrites every match, so later iterations change nothing. For
            // example "my param!" becomes "my_param_".
            for (Match m = _validNamePattern.Match(candidateName); m.Success; m = m.NextMatch())
            {
                result = _validNamePattern.Replace(result, "_");
            }

            if (result == string.Empty)
            {
                // An empty or null input becomes "$", which then fails the result pattern and
                // yields "$X".
                result = XPathQueryParamPrefix;
            }
            else if (result.StartsWith(XPathQueryParamPrefix) == false)
            {
	            result = XPathQueryParamPrefix + result;
	        }

            // Inputs such as "9a" (giving "$9a") or "a$b" (giving "$a$b") fail this pattern and
            // fall back to "$X".
            if (_validResultingNamePattern.Match(result).Success == false)
            {
                return XPathQueryParamPrefix + "X";
            }

            return result;
        }
        
		/// <summary>
		/// Returns a DataTable containing XML document names across all the rule application.
		/// </summary>
		/// <returns>A DataTable of document names containing one string column of &quot;ValueMember&quot; and &quot;DisplayMember&quot; names with the same values.</returns>
		public DataTable GetXmlDocumentNames()
		{
            DataTable result = TypeUtils.CreateListDataTable();
            foreach (DataElementDef dataElementDef in ThisRuleApp.DataElementsRoot.GetAllDataElements())
            {
                // Inactive documents are left out. Duplicate and blank names are skipped.
                if (dataElementDef is XmlDocumentDef && dataElementDef.IsActive == true)
                {
                    TypeUtils.AddToListDataTableOnlyIfNotBlankNotDup(result, dataElementDef.Name, dataElementDef.Name);
                }
            }
			return result;
		}

		/// <summary>
		/// Data element type.
		/// </summary>
		public override DataElementType DataElementType
		{
			get
			{
				return DataElementType.XPathQuery;
			}
		}

		/// <summary>
		/// Adds a version to the <see cref="XPathQueryDef.XPathQuerySettings"/>&lt;see cref="XPathQuerySettings"/&gt;.<see cref="XPathQuerySettings.Versions"/>&lt;see cref="RuleVersion"/&gt; custom collection.
		/// </summary>
		/// <param name="name">Version name.</param>
		/// <param name="createdDate">Defines when they version has been created..</param>
		/// <param name="effectiveDate">Date at which the version becomes effective.</param>
		/// <param name="createdDateFormula">Formula for created date.</param>
		/// <param name="effectiveDateFormula">Formula for effective date.</param>
		/// <param name="versionXPathQuerySettings">The <see cref="XPathQuerySettings"/> instance for this version.</param>        
		/// <returns>The newly createion <see cref="RuleVersion"/> instance.</returns>
		/// <include file='RepositoryCommentsShared.xml' path='comments/method[@name="AddVersion"]/*'/>
		public RuleVersion AddVersion(string name, DateTime createdDate, DateTime effectiveDate, string createdDateFormula, string effectiveDateFormula, XPathQuerySettings versionXPathQuerySettings)
		{
			var version = new RuleVersion(name, createdDate, effectiveDate, createdDateFormula, effectiveDateFormula, versionXPathQuerySettings);
            XPathQuerySettings.Versions.Add(version);
			return version;
		}
        
		/// <summary>
		/// Adds a version to the <see cref="XPathQueryDef.XPathQuerySettings"/>&lt;see cref="XPathQuerySettings"/&gt;.<see cref="XPathQuerySettings.Versions"/>&lt;see cref="RuleVersion"/&gt; custom collection.
		/// </summary>
		/// <param name="name">Version name.</param>
		/// <param name="createdDate">Defines when they version has been created..</param>
		/// <param name="effectiveDate">Date at which the version becomes effective.</param>
		/// <param name="createdDateFormula">Formula for created date. (pass null to keep existing as-is)</param>
		/// <param name="effectiveDateFormula">Formula for effective date. (pass null to keep existing as-is)</param>
		/// <param name="versionXPathQuerySettings">The <see cref="XPathQuerySettings"/> instance for this version. Pass null for all defaults.</param>
		/// <returns>The newly createion <see cref="RuleVersion"/> instance.</returns>
		/// <exception cref="FormatException">One or more date fields is out of range/non-valid.</exception>
		/// <include file='RepositoryCommentsShared.xml' path='comments/method[@name="AddVersion"]/*'/>
		public RuleVersion AddVersion(string name, string createdDate, string effectiveDate, string createdDateFormula, string effectiveDateFormula, XPathQuerySettings versionXPathQuerySettings)
		{
			var version = new RuleVersion(name, createdDate, effectiveDate, createdDateFormula, effectiveDateFormula, versionXPathQuerySettings);
            XPathQuerySettings.Versions.Add(version);
			return version;
		}
        
		/// <summary>
		/// Adds an override scenario to the <see cref="XPathQueryDef.XPathQuerySettings"/>&lt;see cref="XPathQuerySettings"/&gt;.<see cref="XPathQuerySettings.Overrides"/>&lt;see cref="RuleOverride"/&gt; custom collection.
		/// </summary>
		/// <param name="overrideWhen">The expression for this override scenario.</param>
		/// <param name="overrideXPathQuerySettings">The <see cref="XPathQuerySettings"/> instance for this override.</param>
		/// <returns>The newly created <see cref="RuleOverride"/> instance.</returns>
		/// <include file='RepositoryCommentsShared.xml' path='comments/method[@name="AddOverride-Concise"]/*'/>
		public RuleOverride AddOverride(string overrideWhen, XPathQuerySettings overrideXPathQuerySettings)
		{
			var ruleOverride = new RuleOverride(overrideWhen, overrideXPathQuerySettings);
            XPathQuerySettings.Overrides.Add(ruleOverride);
			return ruleOverride;
		}

		/// <summary>
		/// Settings that control this XPath query.
		/// </summary>
		[ModelProperty]
		public XPathQuerySettings XPathQuerySettings
		{
			get
			{
				return _xPathQuerySettings;
			}
			set
			{
				_xPathQuerySettings = value;
				if (_xPathQuerySettings != null)
				{
					_xPathQuerySettings.SetParent(this);
				}
			}
		}

        internal String Validate()
        {
            foreach (var param in this.XPathQuerySettings.Parameters)
            {
                // This check uses the looser pattern, so "$1a" passes here but is flagged by
                // CheckForValidationErrors.
                if (_validateXPathParamNamePattern.Match(param).Success == false)
                {
                    return "Invalid XPath Query param name: " + param;
                }
            }
            return null;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            var isDifferent = false;
            var e = (XPathQueryDef)editedDef;

            // Ordinal comparisons, so changes in case or whitespace are reported.
            if (this.XPathQuerySettings.DataElementName != e.XPathQuerySettings.DataElementName)
            {
                isDifferent = true;
                AddStandardChangeMessage(messages, "XML document", this.XPathQuerySettings.DataElementName, e.XPathQuerySettings.DataElementName);
            }
            if (this.XPathQuerySettings.QueryText != e.XPathQuerySettings.QueryText)
            {
                isDifferent = true;
                AddStandardChangeMessage(messages, "query expression", this.XPathQuerySettings.QueryText, e.XPathQuerySettings.QueryText);
            }

            return isDifferent;
        }

        [XmlIgnore]
        public override string AuthoringElementTypeName
        {
            get { return "XPath Query"; }
        }

		/// <summary>
		/// Runs validation for this Def class type. Validation howerver depends on what type element is being validated
		/// and if it is Orphaned or not. For a list of error messages see <see cref="Repository.RepositoryValidationErrors"/>.
		/// </summary>
		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);

			RepositoryValidation.CheckFor_BlankOrInvalidName(this, Name, true, errors);


			// Stops here because every later check dereferences the settings.
			if (this.XPathQuerySettings == null)
			{
				errors.Add(RepositoryValidationErrors.QuerySettingsAreNull(this, Name));
				return;
			}
			
			if (String.IsNullOrWhiteSpace(this.XPathQuerySettings.QueryText))
			{
				errors.Add(RepositoryValidationErrors.QueryTextIsRequired(this));
			}

			foreach (var param in this.XPathQuerySettings.Parameters)
			{
				// A blank name converts to "$X", which is offered as the suggestion.
				var converted = ConvertToValidName(param);
				if (string.IsNullOrWhiteSpace(param))
                {
                    errors.Add(RepositoryValidationErrors.XpathQueryParameterNameIsBlankWithSuggest(this, converted));
                }
                else if (converted != param)
                {
                    errors.Add(RepositoryValidationErrors.XpathQueryParameterNameIsInvalidWithSuggest(this, param, converted));
                }
            }

			this.XPathQuerySettings.CheckForValidationErrors(errors);
		}

        /// <summary>
        /// Indicates if current model element supports a platform.
        /// </summary>
        /// <param name="platform"><see cref="PlatformValidation"/> object.</param>
        /// <param name="error"><see cref="BuildErrorMessage"/> object.</param>
        /// <returns>True if current model element supports a platform and false if it does not.</returns>
        internal override bool SupportsPlatform(Repository.Platforms.PlatformValidation platform, out Infos.BuildErrorMessage error)
        {
            if (platform == Repository.Platforms.PlatformValidation.IxbeLix ||
                platform == Repository.Platforms.PlatformValidation.None)
            {
                error = null;
                return true;
            }

            // The error always names JavaScript, whatever platform was passed in.
            error = Infos.AuthoringErrorMessages.Factory.PlatformNotSupportedDataElement(Name, Repository.Platforms.PlatformValidation.JavaScript.ToString());
            return false;
        }
    }
}
