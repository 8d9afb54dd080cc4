/*
 * Extends the ruleset-execution template so that the ruleset runs against a member collection of
 * the current entity, optionally filtered by an expression. The target ruleset is found by
 * resolving the collection name relative to this entity to a field and looking the ruleset up
 * through that field. Building an action first lets the inherited code fill the ruleset target and
 * parameters. It then fills placeholders in the collection name and filter and sets them on an
 * ExecuteMemberRuleSetActionDef. Refactoring, validation, text search and difference reporting
 * each extend the base behavior with these two extra values.
 */
namespace IxbeLix.Repository.Vocabulary
{
	using System;
	using System.Collections.Generic;

	using IxbeLix.Repository.Differences;
	using IxbeLix.Repository.RuleElements;
	using IxbeLix.Repository.Templates;
    using System.ComponentModel;

    [Serializable]
	[global::System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteMemberRulesetTemplateDef : ExecuteRulesetTemplateDef
	{

		public ExecuteMemberRulesetTemplateDef()
		{

		}

		#region Public Properties
		/// <summary>
		/// Gets the name of an entity or object that is a member of the current entity.
		/// </summary>
		public string TargetCollectionName
		{
			get
			{
				return this._targetCollectionName;
			}
			set
			{
				// Change notification fires only when the value actually differs.
				if (this._targetCollectionName != value)
				{
					this._targetCollectionName = value;
					this.OnPropertyChanged("TargetCollectionName");
				}
			}
		}

		/// <summary>
		/// Gets whether the target member should be filtered by a prototype expression.
		/// </summary>
		public string FilteredByPrototype
		{
			get
			{
				// Reads and writes go through the syntax-invariant helpers, which also receive the
				// parse-error flag for the stored formula text.
				return RuleRepositoryDefBase.GetSyntaxInvariant(ref this._filteredByPrototype, ref this._filteredByPrototypeError, FormulaParseFormat.Formula);
			}
			set
			{
				// Unlike TargetCollectionName, notification is raised on every assignment, even an
				// unchanged one.
				RuleRepositoryDefBase.SetSyntaxInvariant(ref this._filteredByPrototype, ref this._filteredByPrototypeError, FormulaParseFormat.Formula, value);
				this.OnPropertyChanged("FilteredByPrototype");
			}
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Base handling runs first, then both stored strings are rewritten in place by reference.
		/// </summary>
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			base.HandleRuleRefactor(e);
			this.ChangePrototypeAsNeeded(ref this._targetCollectionName, e);
			this.ChangePrototypeAsNeeded(ref this._filteredByPrototype, e);
		}

		/// <summary>
		/// Resolves the collection name relative to this entity. Only a FieldDef result leads to a
		/// ruleset lookup by TargetRulesetName; any other context, or none, gives null.
		/// </summary>
		protected override RuleSetDef GetTargetRuleSet()
		{
			IContainsFields relativeContext = EntityDef.GetRelativeContext(this.TargetCollectionName, this.ThisEntity, this.ThisRuleApp);
			if (relativeContext != null && relativeContext is FieldDef)
			{
				return ExecuteActionDef.GetRuleSet(this.ThisRuleApp, null, relativeContext as FieldDef, null, this.TargetRulesetName);
			}
			return null;
		}

		/// <summary>
		/// The collection-name error is added before the base errors, so it appears first in the
		/// list. The filter is checked for placeholder usage only when the template declares
		/// placeholders and the filter is non-empty.
		/// </summary>
		protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
		{
			if (string.IsNullOrEmpty(this.TargetCollectionName))
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "TargetCollectionName is required."));
			}

			base.GetInvalidMessagesListInternal(ruleAppValidation, errors);

			if (this.Placeholders.Count > 0)
			{
				if (!string.IsNullOrEmpty(this.FilteredByPrototype))
				{
					this.ValidatePlaceholderUsages("Filtered By", new PlaceholderExpression(this.FilteredByPrototype), false, errors);
				}
			}
		}

		#endregion

		#region IRuleTextSearch Methods

		/// <summary>
		/// Returns a value indicating whether the current <see cref="RuleRepositoryDefBase"/> contains the search text
		/// and in what given context.
		/// </summary>
		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext foundLocation = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name)
			{
				// Both searches lower-case stored text only; a null collection name never matches
				// (the filter getter already maps null to empty).
				if (this.TargetCollectionName != null && this.TargetCollectionName.ToLower().IndexOf(searchText) > -1) foundLocation |= RuleTextSearchContext.Name;
			}

			// The filter is searched as an expression, separately from the name search above.
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
			{
				if (this.FilteredByPrototype.ToLower().IndexOf(searchText) > -1) foundLocation |= RuleTextSearchContext.Expressions;
			}
			
			return foundLocation;
		}
		#endregion

		#region IComparable Members
		/// <summary>
		/// Adds a message for each of the two extra values that differs, on top of the base
		/// differences.
		/// </summary>
		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool modified = base.FindModifiedDifferences(editedDef, messages);

			var sourceDef = (ExecuteMemberRulesetTemplateDef)editedDef;

			if (this.TargetCollectionName != sourceDef.TargetCollectionName)
			{
				modified = true;
				AddStandardChangeMessage(messages, "target collection", this.TargetCollectionName, sourceDef.TargetCollectionName);
			}

			if (this.FilteredByPrototype != sourceDef.FilteredByPrototype)
			{
				modified = true;
				AddStandardChangeMessage(messages, "filteredBy prototype", this.FilteredByPrototype, sourceDef.FilteredByPrototype);
			}

			return modified;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Hidden from editor completion but still callable. The inherited helper sets the ruleset
		/// target and parameters before the collection and filter are filled from the same
		/// placeholder arguments. Both are read from the stored fields, not through the
		/// FilteredByPrototype getter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
		{
			ExecuteMemberRuleSetActionDef executeMemberRuleSetActionDef = new ExecuteMemberRuleSetActionDef();
			executeMemberRuleSetActionDef.Name = valueDef.Name;
			executeMemberRuleSetActionDef.Guid = valueDef.Guid;
			this.BuildTargetAndParameterValues(valueDef, executeMemberRuleSetActionDef);
			PlaceholderExpression targetCollectionExp = new PlaceholderExpression(this._targetCollectionName);
			targetCollectionExp.FillFromArguments(valueDef.PlaceholderValues);

			PlaceholderExpression filteredByExp = new PlaceholderExpression(this._filteredByPrototype);
			filteredByExp.FillFromArguments(valueDef.PlaceholderValues);
			// In a referenced context both texts have their placeholder contexts unwrapped and are
			// then wrapped in that context; otherwise the filled text is used directly.
			if (valueDef.IsInReferencedContext(out string referencedContext))
			{
				DefTemplateBaseDef.UnwrapPlaceholderContexts(targetCollectionExp);
				executeMemberRuleSetActionDef.Collection.FormulaText = DefTemplateBaseDef.WrapContext(referencedContext, targetCollectionExp.ToString());
				DefTemplateBaseDef.UnwrapPlaceholderContexts(filteredByExp);
				executeMemberRuleSetActionDef.FilteredBy.FormulaText = DefTemplateBaseDef.WrapContext(referencedContext, filteredByExp.ToString());
			}
			else
			{
				executeMemberRuleSetActionDef.Collection.FormulaText = targetCollectionExp.ToString();
				executeMemberRuleSetActionDef.FilteredBy.FormulaText = filteredByExp.ToString();
			}

			return executeMemberRuleSetActionDef;
		}

		#endregion

		#region Protected Properties
		public override TemplateType TemplateType
		{
			get { return TemplateType.ExecuteMemberRuleset; }
		}
		#endregion

		#region Private Data
		private string _targetCollectionName; 
		private string _filteredByPrototype;
		/// <summary>
		/// Paired with _filteredByPrototype and passed to the syntax-invariant helpers on every
		/// read and write.
		/// </summary>
		private bool _filteredByPrototypeError;
		#endregion
	}
}
