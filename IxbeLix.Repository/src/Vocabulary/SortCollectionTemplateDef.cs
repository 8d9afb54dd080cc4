/*
 * Holds a sort-collection template, made of a formula prototype that names the target collection
 * and an ordered list of sort fields. It builds a SortCollectionActionDef from a filled-in
 * template value. Refactoring, validation and search reach each sort field as well as the
 * prototype. Modification checks compare the sort fields as their joined ToText forms, so the
 * order of the fields matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.RuleElements;




namespace IxbeLix.Repository.Vocabulary
{
	/// <summary>
	/// Defines the serialized properties and child properties for a sort collection template
	/// </summary>
	/// <remarks>
	/// This class is instantiated by the Designer to retain all properties and edits created with a sort collection template.
	/// </remarks>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SortCollectionTemplateDef : DefTemplateBaseDef
	{
		/// <summary>
		/// Raw target collection text, accessed in Formula format through the syntax-invariant
		/// helpers together with _collectionPrototypeError.
		/// </summary>
		private String _targetCollectionPrototype;
		private Boolean _collectionPrototypeError;
		private NameSortOrderDefCollection _sortFields;

		public SortCollectionTemplateDef()
		{
			// Assigned through the property, so a change notification is raised during
			// construction. The new collection takes this template as its parent.
			SortFields = new NameSortOrderDefCollection(this);
		}

		public String TargetCollectionPrototype
		{
			get { return RuleRepositoryDefBase.GetSyntaxInvariant(ref _targetCollectionPrototype, ref _collectionPrototypeError, FormulaParseFormat.Formula); }
			set
			{
				RuleRepositoryDefBase.SetSyntaxInvariant(ref _targetCollectionPrototype, ref _collectionPrototypeError, FormulaParseFormat.Formula, value);
				this.OnPropertyChanged("TargetCollectionPrototype");
			}
		}

		public NameSortOrderDefCollection SortFields
		{
			get
			{
				return _sortFields;
			}
			set
			{
				if (_sortFields != value)
				{
					_sortFields = value;
					this.OnPropertyChanged("SortFields");
				}
			}
		}

		#region RuleRepositoryDefBase Overrides
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			base.HandleRuleRefactor(e);
			// After the base handling, the same refactor event goes to the prototype and then to
			// every sort field.
			this.ChangePrototypeAsNeeded(ref this._targetCollectionPrototype, e);
			foreach (NameSortOrderDef nameSortOrder in this.SortFields)
			{
				nameSortOrder.HandleRuleRefactor(e);
			}
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { this.SortFields };
		} 
		#endregion

		#region DefBase Overrides

		protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
		{
			base.GetInvalidMessagesListInternal(ruleAppValidation, errors);
			if (string.IsNullOrEmpty(this.TargetCollectionPrototype))
			{
				// A missing prototype is reported, but validation still continues into each sort
				// field so all errors are collected.
				errors.Add(RepositoryValidationErrors.TargetCollectionPrototypeIsRequired(this));
			}
			foreach (NameSortOrderDef field in this.SortFields)
			{
				field.CheckForValidationErrors(errors);
			}
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions &&
				this.TargetCollectionPrototype.ToLower().IndexOf(searchText) > -1)
			{
				result |= RuleTextSearchContext.Expressions;
			}
			// Sort fields are searched only when recurseIntoChildren is set, and their flags are
			// ORed into the result.
			if (recurseIntoChildren)
			{
				foreach (NameSortOrderDef field in this.SortFields)
				{
					result |= field.ContainsText(searchMode, searchText, recurseIntoChildren);
				}
			}
			return result;
		}

		internal protected override bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
		{
			// Base checks run first; the sort fields are compared only if the base found no
			// change.
			bool anyChanges = base.CheckForModified(editedDef, forSecurity);
			SortCollectionTemplateDef editedDataLoadAction = (SortCollectionTemplateDef)editedDef;
			if (!anyChanges)
			{
				List<string> fieldsChanging = new List<string>();

				foreach (NameSortOrderDef field in this.SortFields)
				{
					fieldsChanging.Add(field.ToText());
				}

				List<string> fieldsChanged = new List<string>();
				foreach (NameSortOrderDef field in editedDataLoadAction.SortFields)
				{
					fieldsChanged.Add(field.ToText());
				}

				string fieldsChangingText = String.Join(", ", fieldsChanging.ToArray());
				string fieldsChangedText = String.Join(", ", fieldsChanged.ToArray());

				// Fields are compared as ToText strings joined with ", ", so two fields A and B
				// give "A, B", which differs from "B, A" after reordering.
				anyChanges = fieldsChangingText != fieldsChangedText;
			}
			return anyChanges;
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool anyChanges = base.FindModifiedDifferences(editedDef, messages);

			SortCollectionTemplateDef editedAction = (SortCollectionTemplateDef)editedDef;

			if (this.TargetCollectionPrototype != editedAction.TargetCollectionPrototype)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "target collection prototype", this.TargetCollectionPrototype, editedAction.TargetCollectionPrototype);
			}
			List<string> fieldsChanging = new List<string>();

			foreach (NameSortOrderDef field in this.SortFields)
			{
				fieldsChanging.Add(field.ToText());
			}

			List<string> fieldsChanged = new List<string>();
			foreach (NameSortOrderDef field in editedAction.SortFields)
			{
				fieldsChanged.Add(field.ToText());
			}

			string fieldsChangingText = String.Join(", ", fieldsChanging.ToArray());
			string fieldsChangedText = String.Join(", ", fieldsChanged.ToArray());

			if (fieldsChangingText != fieldsChangedText)
			{
				anyChanges = true;
				// The two joined field lists become the before and after text of a single "member
				// values" message.
				AddStandardChangeMessage(messages, "member values", fieldsChangingText, fieldsChangedText);
			} return anyChanges;
		}
		#endregion

		#region TemplateDef Overrides

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
		{
			SortCollectionActionDef sortAction = new SortCollectionActionDef();

			// guid and name for findability from placeholder panel, etc
			sortAction.Name = valueDef.Name;
			sortAction.Guid = valueDef.Guid;

			PlaceholderExpression targetCollection = new PlaceholderExpression(this.TargetCollectionPrototype);
			// Placeholders in the target prototype are filled from the template value's arguments.
			targetCollection.FillFromArguments(valueDef.PlaceholderValues);

			string contextName;
			if (valueDef.IsInReferencedContext(out contextName))
			{
				// In a referenced context the placeholder contexts are unwrapped and the whole
				// collection expression is wrapped in that context.
				UnwrapPlaceholderContexts(targetCollection);
				sortAction.CollectionName = WrapContext(contextName, targetCollection.ToString());
			}
			else
			{
				sortAction.CollectionName = targetCollection.ToString();
			}

			foreach (NameSortOrderDef field in this.SortFields)
			{
				// Each sort field is copied into a new NameSortOrderDef with the same name and
				// sort order, so the action holds its own instances rather than the template's.
				sortAction.SortFields.Add(new NameSortOrderDef(field.Name, field.SortOrder));
			}

			return sortAction;
		}

		public override TemplateType TemplateType
		{
			get { return Repository.Vocabulary.TemplateType.SortCollection; }
		}

		#endregion
	}
}
