/*
 * Holds one argument of a ruleset call defined by a template: the name of a parameter on the
 * called ruleset and the prototype expression for its value. It follows that ruleset parameter
 * through renames and reports validation errors and diffs. It also gives a text form that
 * ExecuteRulesetTemplateDef joins to compare whole parameter lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.Vocabulary
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteRulesetParameterDef : RuleRepositoryDefBase
	{
		private string _fieldName;
		private string _fieldValuePrototype;

		public ExecuteRulesetParameterDef()
		{
		}

		/// <summary>
		/// The fields are set directly, so building a parameter this way raises no change
		/// notifications.
		/// </summary>
		public ExecuteRulesetParameterDef(string fieldName, string fieldValuePrototype)
		{
			_fieldName = fieldName;
			_fieldValuePrototype = fieldValuePrototype;
		}

		public string FieldName
		{
			get { return _fieldName; }
			set
			{
				if (_fieldName != value)
				{
					_fieldName = value;
					OnPropertyChanged("FieldName");
				}
			}
		}

		public string FieldValuePrototype
		{
			get { return _fieldValuePrototype; }
			set
			{
				if (_fieldValuePrototype != value)
				{
					_fieldValuePrototype = value;
					OnPropertyChanged("FieldValuePrototype");
				}
			}
		}

	    /// <summary>
	    /// FieldName follows a rename only when the renamed definition is a RuleSetParameterDef
	    /// with exactly the old name. After the switch, the prototype is passed to
	    /// ChangePrototypeAsNeeded for every event type, whether or not it is a rename.
	    /// </summary>
	    internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
	        switch (e.RefactorType)
	        {
                case RuleRefactorType.DefRenaming:

	                var renameDefEvent = (DefNameRefactorEventArgs) e;

                    // parameter on called ruleset has been renamed                
                    if (renameDefEvent.Def is RuleSetParameterDef && FieldName == renameDefEvent.OldName)
	                {
	                    FieldName = renameDefEvent.NewName;
	                }

                    break;
	        }

        
            ChangePrototypeAsNeeded(ref _fieldValuePrototype, e);
        }

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);

			if (FieldName == null || FieldName.Length == 0)
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "FieldName is required."));
			}
		}

		/// <summary>
		/// Field values are lower-cased before the search, but searchText is used as given. An
		/// upper-case letter in searchText can therefore never match.
		/// </summary>
		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			var textFoundContext = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name && FieldName.ToLower().IndexOf(searchText) > -1)
			{
				textFoundContext |= RuleTextSearchContext.Name;
			}

			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions && FieldValuePrototype.ToLower().IndexOf(searchText) > -1)
			{
				textFoundContext |= RuleTextSearchContext.Expressions;
			}

			return textFoundContext;
		}

	    /// <summary>
	    /// Unlike the template overrides, this does not start from the base result. Only a changed
	    /// field name or prototype marks the parameter as modified.
	    /// </summary>
	    protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, Differences.RuleRepositoryDifferenceMessageCollection messages)
		{
			var modified = false;
			var otherDef = (ExecuteRulesetParameterDef) editedDef;

			if (FieldName != otherDef.FieldName)
			{
				modified = true;
				AddStandardChangeMessage(messages, "field name", FieldName, otherDef.FieldName);
			}

			if (FieldValuePrototype != otherDef.FieldValuePrototype)
			{
				modified = true;
				AddStandardChangeMessage(messages, "field value prototype", FieldValuePrototype, otherDef.FieldValuePrototype);
			}

			return modified;
		}

        /// <summary>
        /// Used to compare parameter sets during change detection incident of a changed execute ruleset template.
        /// </summary>
        internal string ToText()
        {
            // For FieldName "a" and prototype "1" this gives "Name: a, Expression: 1".
            return string.Format("Name: {0}, Expression: {1}", this.FieldName, this.FieldValuePrototype);
        }
    }
}
