/*
 * Defines a rule action that refreshes a list of named fields, optionally including children. The
 * names are kept in a StringCollection that both constructors create. The difference check
 * compares the lists position by position and reports removed or added trailing entries.
 * Validation requires at least one name. Rename refactoring rewrites each name in place and then
 * each stored version. Only IxbeLix or no platform may run the action.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.RuleElements
{
	[Serializable]
	[XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
	public class RefreshFieldsActionDef : RuleActionDef
	{

		#region Data Members


		/// <summary>
		/// Both constructors create this collection, so a new action starts with an empty list
		/// rather than null. The setter can still replace it with any value.
		/// </summary>
		private StringCollection _fieldNames;
		private bool _includeChildren;

		#endregion

		#region ctor

		public RefreshFieldsActionDef() : base()
		{
			_fieldNames = new StringCollection();
		}

		public RefreshFieldsActionDef(string name) : base(name)
		{
			_fieldNames = new StringCollection();
		}

		#endregion

		#region Public Properties

		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.RefreshFields; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public override bool IsAllowedInParentContext
		{
			get
			{
				// An action outside any rule set is allowed; inside one, it is refused in
				// optimized or equivalent restricted rule sets.
				if (ThisRuleSet == null) return true;
				return !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet;
			}
		}

		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return "Refresh Fields"; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Compares names by index, not as a set. For example, original [A, B, C] against edited
		/// [A, X] reports index 1 as B to X and index 2 as C to [Removed], and returns true.
		/// </summary>
		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool changesFound = false;
			RefreshFieldsActionDef editedFieldRefreshDef = (RefreshFieldsActionDef) editedDef;
			int origFieldNamesCount = this.FieldNames.Count;
			int newFieldNamesCount = editedFieldRefreshDef.FieldNames.Count;

			// With equal counts, a change is reported only if some position holds a different
			// string.
			if (origFieldNamesCount == newFieldNamesCount)
			{
				for (int i = 0; i < origFieldNamesCount; i++)
				{
					if (this.FieldNames[i] != editedFieldRefreshDef.FieldNames[i])
					{
						changesFound = true;
						AddStandardChangeMessage(messages, "field name " + i.ToString(), 
							this.FieldNames[i], 
							editedFieldRefreshDef.FieldNames[i]);
					}
				}
			}
			else if (origFieldNamesCount > newFieldNamesCount)
			{
				// A count difference is always a change, even when every shared position matches.
				changesFound = true;
				int i = 0;
				for (; i < newFieldNamesCount; i++)
				{
					if (this.FieldNames[i] != editedFieldRefreshDef.FieldNames[i])
					{
						AddStandardChangeMessage(messages, "field name " + i.ToString(), 
							this.FieldNames[i], 
							editedFieldRefreshDef.FieldNames[i]);
					}
				}

				// Continues from the index where the shared-prefix loop stopped, so only the
				// entries missing from the edited list are reported.
				for (; i < origFieldNamesCount; i++)
				{
					AddStandardChangeMessage(messages, "field name " + i.ToString(), this.FieldNames[i],
						"[Removed]");
				}
			}
			else
			{
				changesFound = true;
				int i = 0;
				for (; i < origFieldNamesCount; i++)
				{
					if (this.FieldNames[i] != editedFieldRefreshDef.FieldNames[i])
					{
						AddStandardChangeMessage(messages, "field name " + i.ToString(),
							this.FieldNames[i], 
							editedFieldRefreshDef.FieldNames[i]);
					}
				}

				// Entries beyond the original length are shown as additions, with "[Not Present]"
				// as the old value.
				for (; i < newFieldNamesCount; i++)
				{
					AddStandardChangeMessage(messages, "field name " + i.ToString(), "[Not Present]", 
						editedFieldRefreshDef.FieldNames[i]);
				}
			}

			return changesFound;
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_BlankOrInvalidName(this, Name, false, errors);

			// A null collection and an empty one both produce the same required-name error.
			if (this.FieldNames == null || this.FieldNames.Count == 0)
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "At least one field name is required."));
			}
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			for (int i = 0; i < _fieldNames.Count; i++)
			{
				string value = _fieldNames[i];
				// The helper gets the name by ref, and the collection entry is overwritten only
				// when the helper reports a change.
				if (base.ChangeStringExpressionAsNeeded(ref value, e) == true)
				{
					_fieldNames[i] = value;
				}
			}
			foreach (RuleElementVersion rev in this.Versions)
			{
				rev.HandleRuleRefactor(e);
			}
		}

		#endregion

		#region Public Properties

		public StringCollection FieldNames
		{
			get { return _fieldNames; }
			set { _fieldNames = value; }
		}

		public bool IncludeChildren
		{
			get { return _includeChildren; }
			set { _includeChildren = value; }
		}
		
		#endregion

		/// <summary>
		/// Only IxbeLix or no platform can run this action.
		/// </summary>
		internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
		{
			if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None)
			{
				error = null;
				return true;
			}
			// The error names JavaScript whatever unsupported platform was passed.
			error = AuthoringErrorMessages.Factory.PlatformNotSupportedRuleElement(this.Name, PlatformValidation.JavaScript.ToString());
			return false;
		}
	}
}
