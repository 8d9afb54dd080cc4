using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using System.ComponentModel;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.RuleElements {
	#region CopyEntityActionDef

	/// <summary>
	/// Raise event when copy entity should occur.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class CopyEntityActionDef : RuleActionDef, IHandleCalcDefFormulaTextChanged {
		#region constructors

		/// <summary>
		/// Construct with null strings.
		/// </summary>
		public CopyEntityActionDef() : this(null, null) { }
		#endregion
        #region IsAllowedInParentContext

        /// <summary>
        /// Allow drag and drop, cut and paste.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public override bool IsAllowedInParentContext {
            // A def with no owning rule set is always accepted; only an optimized rule set rejects
            // it outright, and a sequential one rejects it only as a direct child, so nesting it
            // under another element inside a sequential rule set is still allowed.
            get {
                // if trace then basic
                if (this.ThisRuleSet == null) { return true; }
                // only if not optimized
                if (this.ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet) { return false; }
                // if sequential and direct child then NOT allowed
                if (this.ThisRuleSet.IsSequentialOrEquivRestrictedRuleSet
                && this.Parent == this.ThisRuleSet) {
                    return false;
                }
                return true;
            }
        }
        #endregion
        #region RuleActionType

        /// <summary>
        /// Action type is CopyEntity.
        /// </summary>
        [XmlAttribute]
        public override RuleActionType RuleActionType {
            get { return RuleActionType.CopyEntity; }
        }
        #endregion
		#region constructors

		/// <summary>
		/// Construct with copy from & to expressions.
		/// </summary>
		/// <param name="copyFrom"></param>
		/// <param name="copyTo"></param>
		public CopyEntityActionDef(string copyFrom, string copyTo) {

			// Each FormulaText assignment goes through the lazy CopyFromField and CopyToField
			// getters, which create the CalcDef with this def as parent before the text is set.
			this.CopyFromField.FormulaText = copyFrom;
			this.CopyToField.FormulaText = copyTo;

		}
		#endregion
		#region CopyFromField

		/// <summary>
		/// CalcDef for the expression that returns the CustomEntity instance
		/// to copy from.
		/// </summary>
		[ModelProperty()]
		public CalcDef CopyFromField {
			get {
				// Lazy creation means the getter never returns null, so CopyFromFieldName and the
				// search and validation code can read FormulaText without a null check.
				if (_copyFromField == null) {
					_copyFromField = new CalcDef(this);
				}
				return _copyFromField;
			}
			set {
                // The change notice fires only when the reference differs, but SetParent runs on
                // every non-null assignment, so reassigning the same CalcDef still reattaches it
                // to this def.
                if (_copyFromField != value) {
                    _copyFromField = value;
                    OnPropertyChanged("CopyFromField");
                }
				if (_copyFromField != null) {
					_copyFromField.SetParent(this);
				}
			}
		}
        private CalcDef _copyFromField;
		#endregion
		#region CopyToField

		/// <summary>
		/// CalcDef for the expression that returns a non-null
		/// CustomEntity reference into which the CopyEntity values will be
		/// copied.
		/// </summary>
		[ModelProperty()]
		public CalcDef CopyToField {
			get {
				if (_copyToField == null) {
					_copyToField = new CalcDef(this);
				}
				return _copyToField;
			}
			set {
                // Same pattern as CopyFromField: notify only on a changed reference, and reparent
                // any non-null value on every set.
                if (_copyToField != value) {
                    _copyToField = value;
                    OnPropertyChanged("CopyToField");
                }
				if (_copyToField != null) {
					_copyToField.SetParent(this);
				}
			}
		}
        private CalcDef _copyToField;
		#endregion
		#region CopyFromFieldName

		/// <summary>
		/// Convenience property to get/set the field being copied from.
		/// </summary>
		[XmlIgnore]
		public string CopyFromFieldName {
			get { return this.CopyFromField.FormulaText; }
			set { this.CopyFromField.FormulaText = value; }
		}
		#endregion
		#region CopyToFieldName

		/// <summary>
		/// Convenience property to get/set the name of the field being copied
		/// to.
		/// </summary>
		[XmlIgnore]
		public string CopyToFieldName {
			get { return this.CopyToField.FormulaText; }
			set { this.CopyToField.FormulaText = value; }
		}
		#endregion

        #region CopyMode

        /// <summary>
        /// CopyMode is the type of copy to perform.
        /// </summary>
        public CopyMode CopyMode
        {
            get
            {
                return _copyMode;
            }
            set
            {
                _copyMode = value;
            }
        }
        /// <summary>
        /// New defs start as a shallow copy; IsValid below accepts only values from ShallowCopy
        /// through DeepCopy.
        /// </summary>
        private CopyMode _copyMode = CopyMode.ShallowCopy;

        #endregion
		#region FindModifiedDifferences

		/// <summary>
		/// Returns true if there are any changes; false otherwise.
		/// </summary>
		/// <param name="editedDef"></param>
		/// <param name="messages"></param>
		/// <returns></returns>
		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef,IxbeLix.Repository.Differences.RuleRepositoryDifferenceMessageCollection messages) {

			bool bHasDifferences = false;

			CopyEntityActionDef editedCopyEntityActionDef = (CopyEntityActionDef)editedDef;

			// Names are compared with ordinal string equality, so a change in case or surrounding
			// spaces counts as a difference.
			if (this.CopyFromFieldName != editedCopyEntityActionDef.CopyFromFieldName) {

				bHasDifferences = true;
				base.AddStandardChangeMessage(messages, "'From' field name",
					this.CopyFromFieldName, editedCopyEntityActionDef.CopyFromFieldName);
			}

			if (this.CopyToFieldName != editedCopyEntityActionDef.CopyToFieldName) {

				bHasDifferences = true;
				base.AddStandardChangeMessage(messages, "'To' field name",
					this.CopyToFieldName, editedCopyEntityActionDef.CopyToFieldName);
			}

            if (this.CopyMode != editedCopyEntityActionDef.CopyMode)
            {
                bHasDifferences = true;
                base.AddStandardChangeMessage(messages, "copy mode",
                    this.CopyMode.ToString(), editedCopyEntityActionDef.CopyMode.ToString());
            }

			return bHasDifferences;
		}
		#endregion
		#region HandleRuleRefactor

		/// <summary>
		/// Refactoring method that fixes up the references we have.
		/// </summary>
		/// <param name="e"></param>
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e) {

			// Both expressions are rewritten before the versions so that every version sees the
			// same refactor arguments after the current def is updated.
			ChangeCalcExpressionAsNeeded(this.CopyFromField, e);
			ChangeCalcExpressionAsNeeded(this.CopyToField, e);

            foreach (RuleElementVersion version in this.Versions)
                version.HandleRuleRefactor(e);

		}
		#endregion

		#region AuthoringElementTypeName

		/// <summary>
		/// Returns type name.
		/// </summary>
		[XmlIgnore]
		public override string AuthoringElementTypeName {
			get {
				return "Copy Entity";
			}
		}
		#endregion
		#region AuthoringContextName

		/// <summary>
		/// Build the name that shows above the property grid.
		/// </summary>
		[XmlIgnore]
		public override string AuthoringContextName {
			get {
				// Trim throws if FormulaText is null; the placeholder is shown only when the
				// from-expression is blank, even when the to-expression has text.
				if (this.CopyFromField.FormulaText.Trim() == string.Empty) {
					return "<Copy Entity>";
				}
				else {
					return "Copy "
						+ this.CopyFromField.FormulaText
						+ " to "
						+ this.CopyToFieldName;
				}
			}
		}
		#endregion
		#region CheckForValidationErrors

		//<summary>
		//Identify any validation errors for this def and its children.
		//</summary>
		//<param name="errors"></param>
		internal override void CheckForValidationErrors(List<CompileError> errors) {

			base.CheckForValidationErrors(errors);

            RepositoryValidation.CheckFor_InvalidName(this, false, this.Name, false, errors);

            // IsNullOrWhiteSpace rejects null, empty and whitespace-only formulas, so an
            // expression of spaces only is reported as missing.
            if (String.IsNullOrWhiteSpace(this.CopyFromField.FormulaText))
                errors.Add(RepositoryValidationErrors.FromFieldIsRequired(this));

            if (String.IsNullOrWhiteSpace(this.CopyToField.FormulaText))
                errors.Add(RepositoryValidationErrors.ToFieldIsRequired(this));

            if (!this.CopyMode.IsValid())
                errors.Add(RepositoryValidationErrors.CopyModeInvalid(this, this.CopyMode.ToString()));

        }
		#endregion
		#region ContainsText
		/// <summary>
		/// Does the expression represented by this def contain the search
		/// text?
		/// </summary>
		/// <param name="searchMode">search mode</param>
		/// <param name="searchText">search text</param>
		/// <param name="recurseIntoChildren">recurse into children?</param>
		/// <returns></returns>
		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren) {

            RuleTextSearchContext retVal = base.ContainsText(searchMode, searchText, recurseIntoChildren);

            if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions) {

                // Only the formula text is lowered, so the match succeeds only when the caller has
                // already lowered searchText; an upper-case search string never matches.
                if (this.CopyFromField.FormulaText.ToLower().IndexOf(searchText) > -1
                   || this.CopyToField.FormulaText.ToLower().IndexOf(searchText) > -1) {
                    retVal |= RuleTextSearchContext.Expressions;
                    }
                }

            return retVal;
            }
        #endregion
        #region OnCalcDefFormulaTextChanged

        /// <summary>
        /// Fired when either of the CopyTo/From FormulaText properties is set.
        /// </summary>
        void IHandleCalcDefFormulaTextChanged.OnCalcDefFormulaTextChanged() {
            // One callback serves both CalcDefs and cannot tell which formula changed, so both
            // name properties are announced every time.
            OnPropertyChanged("CopyFromFieldName");
            OnPropertyChanged("CopyToFieldName");
            }
        #endregion

        #region SupportsPlatform
        /// <summary>
        /// If the specified runtime platform does not support certain aspects of this rule element, this method identifies those unsupported rule elements.
        /// </summary>
        /// <param name="platform">The target platform.</param>
        /// <param name="error">The build error message that is returned if the element is not supported for the target platform.</param>
        /// <returns>True if the platform supports the element, false if it does not.</returns>
        internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error) {

            // The element is supported only on these two platforms; every other platform gets an
            // error that names JavaScript as the unsupported target.
            if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None) {
                error = null;
                return true;
            }

            error = AuthoringErrorMessages.Factory.PlatformNotSupportedRuleElement(this.Name, PlatformValidation.JavaScript.ToString());
            return false;
            }
        #endregion

        }
		#endregion

    #region CopyModeExtensions

    internal static class CopyModeExtensions {
        public static bool IsValid(this CopyMode copyMode, CopyMode lowest = CopyMode.ShallowCopy) {
            // The range check depends on the enum order ByReference, ShallowCopy, DeepCopy: copy entity
            // starts at ShallowCopy, the collection actions at ByReference, their default; a value
            // cast from an out-of-range integer fails validation.
            return copyMode >= lowest && copyMode <= CopyMode.DeepCopy;
            }
        }
    #endregion
}
