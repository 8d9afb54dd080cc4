using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Shared;
using System;
using System.Data;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository
{
	/// <summary>
	/// XML document schema.
	/// </summary>
	/// <include file='RepositoryCommentsShared.xml' path='comments/class/*'/>    
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class XmlDocumentDef : DataElementDef
	{
		private XmlDocumentSettings _settings = new XmlDocumentSettings();

		/// <summary>
		/// XmlDocumentDef must have parameterless constructor for xml repository serialization. 
		/// </summary>
		/// <include file='RepositoryCommentsShared.xml' path='comments/ctor/*'/>        
		public XmlDocumentDef()
		{
        }

		/// <summary>
		/// Creates a new instance of <see cref="XmlDocumentDef"/> with the specified name.
		/// </summary>
		/// <param name="name">Name of this XML document</param>
		/// <include file='RepositoryCommentsShared.xml' path='comments/ctor/*'/>        
		public XmlDocumentDef(string name) : base(name)
		{
            // Self-assignment runs the setter so the field-initialized settings get this instance
            // as parent. The parameterless constructor does not do this.
            Settings = Settings;
		}

		/// <summary>
		/// Creates a new instance of <see cref="XmlDocumentDef"/> with the specified name.
		/// </summary>
		/// <param name="name">Name of this XML document</param>
		/// <param name="settings">Settings that control this XML document.</param>
		/// <include file='RepositoryCommentsShared.xml' path='comments/ctor/*'/>        
		public XmlDocumentDef(string name, XmlDocumentSettings settings) : base(name)
		{
			// null is accepted, but the members below dereference Settings without checking for
			// it.
			Settings = settings;
		}

		//
		// local properties
		//

		/// <summary>
		/// Data element type.
		/// </summary>
		public override DataElementType DataElementType
		{
			get
			{
				return DataElementType.XmlDocument;
			}
		}

		/// <summary>
		/// Indicates whether this data element's source requires version dates to resolve properly under the event model.
		/// </summary>
		/// <value>True if the end point element directly requires version dates to resolve. (because it must indicatively select a version internally without being explicitly told to use a specific version by its version name)</value>
		public override bool NeedsVersionDatesToResolve
		{
			// Having any version means version dates are needed to choose among them.
			get { return this.Settings.Versions.Count > 0; }
		}

		/// <summary>
		/// The core settings bundle for this XML document.
		/// </summary>
		[ModelProperty]
		public XmlDocumentSettings Settings
		{
			get
			{
				return _settings;
			}
			set
			{
				_settings = value;
				if (_settings != null)
				{
					_settings.SetParent(this);
				}
			}
		}

		//
		// local methods
		//
		/// <summary>
		/// Adds a version to the <see cref="XmlDocumentDef.Settings"/>&lt;see cref="XmlDocumentSettings"/&gt;.<see cref="XmlDocumentSettings.Versions"/>&lt;see cref="RuleVersion"/&gt; custom collection.
		/// </summary>
		/// <param name="name">Version name.</param>
		/// <param name="createdDate">Defines when they version has been created..</param>
		/// <param name="effectiveDate">Date at which the version becomes effective.</param>
		/// <param name="createdDateFormula">Formula for created date.</param>
		/// <param name="effectiveDateFormula">Formula for effective date.</param>
		/// <param name="versionSettings">The <see cref="XmlDocumentSettings"/> instance for this version.</param>        
		/// <returns>The newly createion <see cref="RuleVersion"/> instance.</returns>
		/// <include file='RepositoryCommentsShared.xml' path='comments/method[@name="AddVersion"]/*'/>
		public RuleVersion AddVersion(string name, DateTime createdDate, DateTime effectiveDate, string createdDateFormula, string effectiveDateFormula, XmlDocumentSettings versionSettings)
		{
			var version = new RuleVersion(name, createdDate, effectiveDate, createdDateFormula, effectiveDateFormula, versionSettings);
			Settings.Versions.Add(version);
			return version;
		}

		/// <summary>
		/// Adds a version to the <see cref="XmlDocumentDef.Settings"/>&lt;see cref="XmlDocumentSettings"/&gt;.<see cref="XmlDocumentSettings.Versions"/>&lt;see cref="RuleVersion"/&gt; custom collection.
		/// </summary>
		/// <param name="name">Version name.</param>
		/// <param name="createdDate">Defines when they version has been created..</param>
		/// <param name="effectiveDate">Date at which the version becomes effective.</param>
		/// <param name="createdDateFormula">Formula for created date. (pass null to keep existing as-is)</param>
		/// <param name="effectiveDateFormula">Formula for effective date. (pass null to keep existing as-is)</param>
		/// <param name="versionSettings">The <see cref="XmlDocumentSettings"/> instance for this version. Pass null for all defaults.</param>
		/// <returns>The newly createion <see cref="RuleVersion"/> instance.</returns>
		/// <exception cref="FormatException">One or more date fields is out of range/non-valid.</exception>
		/// <include file='RepositoryCommentsShared.xml' path='comments/method[@name="AddVersion"]/*'/>
		public RuleVersion AddVersion(string name, string createdDate, string effectiveDate, string createdDateFormula, string effectiveDateFormula, XmlDocumentSettings versionSettings)
		{
			var version = new RuleVersion(name, createdDate, effectiveDate, createdDateFormula, effectiveDateFormula, versionSettings);
			Settings.Versions.Add(version);
			return version;
		}

		/// <summary>
		/// Adds an override scenario to the <see cref="XmlDocumentDef.Settings"/>&lt;see cref="XmlDocumentSettings"/&gt;.<see cref="XmlDocumentSettings.Overrides"/>&lt;see cref="RuleOverride"/&gt; custom collection.
		/// </summary>
		/// <param name="overrideWhen">The expression for this override scenario.</param>
		/// <param name="overrideSettings">The <see cref="XmlDocumentSettings"/> instance for this override.</param>
		/// <returns>The newly created <see cref="RuleOverride"/> instance.</returns>        
		/// <include file='RepositoryCommentsShared.xml' path='comments/method[@name="AddOverride-Concise"]/*'/>
		public RuleOverride AddOverride(string overrideWhen, XmlDocumentSettings overrideSettings)
		{
			var ruleOverride = new RuleOverride(overrideWhen, overrideSettings);
			Settings.Overrides.Add(ruleOverride);
			return ruleOverride;
		}

		/// <summary>
		/// Returns a singleton DataTable containing end point names valid for this XmlDocumentDef's <see cref="Settings"/>&lt;see cref="XmlDocumentSettings"/&gt;.<see cref="XmlDocumentSettings.SourceType"/>.
		/// </summary>
		/// <remarks>
		/// If this XmlDocumentDef's source type is inline, the singleton DataTable will have no rows.
		/// </remarks>
		/// <returns>A singleton DataTable containing one string column of &quot;ValueMember&quot; and &quot;DisplayMember&quot; names with the same values.</returns>
		public DataTable GetEndPointNames()
		{
			DataTable result = TypeUtils.CreateListDataTable();
			// Inline sources have no end points, so the result stays an empty table.
			if (Settings.SourceType == XmlDocumentSourceType.Linked)
			{
				foreach (var endPoint in ThisRuleApp.EndPoints)
				{
					// Only XmlDocumentPathDef end points are listed. Blank and duplicate names are
					// skipped.
					if (endPoint is XmlDocumentPathDef)
					{
						TypeUtils.AddToListDataTableOnlyIfNotBlankNotDup(result, endPoint.Name, endPoint.Name);
					}

				}
			}
			return result;
		}

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            var isDifferent = false;
            // Throws InvalidCastException if the edited def is not an XmlDocumentDef.
            var e = (XmlDocumentDef)editedDef;

            // Ordinal string comparison, so changes in case or whitespace count as differences.
            if (Settings.InlineXml != e.Settings.InlineXml)
            {
                isDifferent = true;
                AddStandardChangeMessage(messages, "Inline XML", Settings.InlineXml, e.Settings.InlineXml);
            }
            if (Settings.SourceLocationXmlDocumentPathEndpoint != e.Settings.SourceLocationXmlDocumentPathEndpoint)
            {
                isDifferent = true;
                AddStandardChangeMessage(messages, "source end point", Settings.SourceLocationXmlDocumentPathEndpoint, e.Settings.SourceLocationXmlDocumentPathEndpoint);
            }

            return isDifferent;
        }

        [XmlIgnore]
        public override string AuthoringElementTypeName
        {
            get
            {
                switch (Settings.SourceType)
                {
                    case XmlDocumentSourceType.Linked:
                        return "Linked XML Document";
                    case XmlDocumentSourceType.Inline:
                        return "Inline XML Document";
                }

                // Any source type other than Linked or Inline throws.
                throw new RuleException("Unsupported XmlDocumentSourceType: " + Settings.SourceType);
            }
        }

		/// <summary>
		/// Runs validation for this Def class type. Validation howerver depends on what type element is being validated
		/// and if it is Orphaned or not. For a list of error messages see <see cref="Repository.RepositoryValidationErrors"/>.
		/// </summary>
		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);

			RepositoryValidation.CheckFor_BlankOrInvalidName(this, Name, false, errors);
			switch (Settings.SourceType)
			{
				case XmlDocumentSourceType.Inline:
					// Whitespace-only text counts as missing. The getter never returns null, so
					// Trim is always safe here.
					if (Settings.InlineXml.Trim() == string.Empty)
					{
						errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "InLineXml is required."));
					}
					break;
				case XmlDocumentSourceType.Linked:
					if (Settings.SourceLocationXmlDocumentPathEndpoint.Trim() == string.Empty)
					{
						errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "SourceLocationXmlDocumentPathEndpoint is required."));
					}
					break;
				default:
					// Covers enum values outside Linked and Inline, for example ones cast from an
					// integer.
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Unsupported SourceType: " + Settings.SourceType));
					break;
			}
			Settings.CheckForValidationErrors(errors);
		}

        /// <summary>
        /// Indicates if current model element supports a platform.
        /// </summary>
        /// <param name="platform"><see cref="PlatformValidation"/> object.</param>
        /// <param name="error"><see cref="BuildErrorMessage"/> object.</param>
        /// <returns>True if current model element supports a platform and false if it does not.</returns>
        internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
        {
            if (platform == PlatformValidation.IxbeLix ||
                platform == PlatformValidation.None)
            {
                error = null;
                return true;
            }

            // The error always names JavaScript, whatever platform was passed in.
            error = AuthoringErrorMessages.Factory.PlatformNotSupportedDataElement(Name, PlatformValidation.JavaScript.ToString());
            return false;
        }
	}
}
