/*
 * Defines a rule action that runs a target rule set for the members of a collection. Three
 * expressions drive it: the collection path, the rule set path and an optional filter. Argument
 * values for the target rule set's parameters sit in a lazily created collection. The target rule
 * set is resolved from the collection path either relative to a given entity context or from this
 * action's own rule set. That resolution feeds refactoring of parameter changes, parameter syncing
 * and validation. Refactoring also updates all three expressions, every argument and every version
 * of the action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleFlow;
using IxbeLix.Repository.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A rule which executes all rules in an <see cref="RuleSetDef"/>.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteMemberRuleSetActionDef : RuleActionDef, IRuleFlowAction, IExecuteActionDef
	{
		private CalcDef _ruleSet;
		private CalcDef _collection;
		private CalcDef _filteredBy;
		private ExecuteActionParamDefCollection _parameterValues;

		/// <summary>
		/// The default constructor gives null names, so the RuleSet and Collection expressions
		/// start with null formula text.
		/// </summary>
		public ExecuteMemberRuleSetActionDef() : this(null, null, null) { }
		public ExecuteMemberRuleSetActionDef(string name) : this(name, null, null) { }
		public ExecuteMemberRuleSetActionDef(string name, string targetName, string collectionName)
			: base(name)
		{
			// RuleSet and Collection are built with this action as parent. FilteredBy and
			// ParameterValues wait until first read.
			_ruleSet = new CalcDef(this);
			_ruleSet.FormulaText = targetName;

			_collection = new CalcDef(this);
			_collection.FormulaText = collectionName;
		}

		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.ExecuteMemberRuleSet; }
		}

		[EditorBrowsable(EditorBrowsableState.Never), XmlIgnore]
		public override bool IsAllowedInParentContext
		{
			// Allowed when the action has no containing rule set, or when that rule set is neither
			// optimized nor equivalence-restricted.
			get { return ThisRuleSet == null || !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet; }
		}		

		[ModelProperty]
		public CalcDef Collection
		{
			get
			{
				// Recreated on read if null, so Collection.FormulaText can be used without a null
				// check.
				if (_collection == null) _collection = new CalcDef(this);
				return _collection;
			}
			set
			{
				_collection = value;
                if (_collection != null)
                    _collection.SetParent(this);
            }
		}

		/// <summary>
		/// Fluff property to avoid having to mask Collection.FormulaText all over.
		/// </summary>
		[XmlIgnore]
		public string CollectionName
		{
			get { return Collection.FormulaText; }
			// Raises PropertyChanged under the name CollectionName, not Collection.
			set { Collection.FormulaText = value; OnPropertyChanged("CollectionName"); }
		}

		[ModelProperty]
		public CalcDef RuleSet
		{
			get
			{
				if (_ruleSet == null) _ruleSet = new CalcDef(this);
				return _ruleSet;
			}
			set
			{
				_ruleSet = value;
				if (_ruleSet != null)
					_ruleSet.SetParent(this);
			}
		}

		/// <summary>
		/// Fluff property to avoid having to mask Rulset.FormulaText all over.
		/// </summary>
		[XmlIgnore]
		public string RuleSetName
		{
			get { return RuleSet.FormulaText; }
			set { RuleSet.FormulaText = value; OnPropertyChanged("RuleSetName"); }
		}

		[ModelProperty]
		public CalcDef FilteredBy
		{
			get
			{
				if (_filteredBy == null)
					_filteredBy = new CalcDef(this);

				return _filteredBy;
			}
			set
			{
				_filteredBy = value;
				if (_filteredBy != null)
					_filteredBy.SetParent(this);
			}
		}

		/// <summary>
		/// Fluff property to avoid having to mask FilteredBy.FormulaText all over.
		/// </summary>
		[XmlIgnore]
		public string FilteredByExpression
		{
			get { return FilteredBy.FormulaText; }
			// Unlike CollectionName and RuleSetName, this setter raises no PropertyChanged.
			set { FilteredBy.FormulaText = value; }
		}
		
		#region GetPossibleTargetCollections()

		/// <summary>
		/// This method returns a list of possible targets available for Collection. Possible
		/// values include Collections and ComplexFields.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public static List<FieldListItem> GetPossibleTargetCollections(RuleRepositoryDefBase context, Predicate<RuleRepositoryDefBase> includeFilter)
		{
			// Lists both collection fields and complex fields reachable from context that pass
			// includeFilter.
			return FieldCollector.Collect(context, FieldCollectorTargets.Collections | FieldCollectorTargets.ComplexFields, includeFilter);
		}

		#endregion

		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return "Execute Member Rule Set"; }
		}

		[XmlIgnore]
		public override string AuthoringContextName
		{
			get {
				// A blank or whitespace-only rule set expression shows a placeholder. Otherwise
				// the untrimmed expression text is appended.
				return RuleSet.FormulaText.Trim() == String.Empty ?
					"<Execute Member Rule Set>" :
					"Execute Member Rule Set " +RuleSet.FormulaText;
			}
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef,  Differences.RuleRepositoryDifferenceMessageCollection messages)
		{
			bool isModified = false;
			
			ExecuteMemberRuleSetActionDef otherDef = (ExecuteMemberRuleSetActionDef)editedDef;

			// Assumes editedDef is the same type. Collection, RuleSet and FilteredBy text are
			// compared, each difference adds a message, and the method returns true if any
			// differed.
			if (Collection.FormulaText != otherDef.Collection.FormulaText)
			{
				isModified = true;
				AddStandardChangeMessage(messages, "target collection", Collection.FormulaText,
								 otherDef.Collection.FormulaText);
			}
			if (RuleSet.FormulaText != otherDef.RuleSet.FormulaText)
			{
				isModified = true;
				AddStandardChangeMessage(messages, "target rule set", RuleSet.FormulaText,
								 otherDef.RuleSet.FormulaText);
			}
			if (FilteredBy.FormulaText != otherDef.FilteredBy.FormulaText)
			{
				isModified = true;
				AddStandardChangeMessage(messages, "filtered by", FilteredBy.FormulaText,
								 otherDef.FilteredBy.FormulaText);
			}
			return isModified;
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			switch (e.RefactorType)
			{
				case RuleRefactorType.RuleSetParametersChanged:
					RuleSetParametersRefactorEventArgs parameterArgsChanged = (RuleSetParametersRefactorEventArgs) e;
					// Reacts only when the changed rule set is the one this action currently
					// resolves to. The shared helper may replace _parameterValues, which is why it
					// is passed by ref.
					if (GetRuleSet() == parameterArgsChanged.RuleSetDef)
					{
						ExecuteActionDef.HandleRuleSetParametersChanged(this, ref _parameterValues, RuleSet.FormulaText, parameterArgsChanged);
					}
					// Returns before the expression, argument and version updates below, so none
					// of them run for this refactor type.
					return;
				case RuleRefactorType.RuleSetParameterNameChanged:
					RuleSetParameterNameRefactorEventArgs parameterNameChanged = (RuleSetParameterNameRefactorEventArgs) e;
					if (GetRuleSet() == parameterNameChanged.RuleSetDef)
					{
						ExecuteActionDef.HandleRuleSetParameterNameChanged(this, ref _parameterValues, RuleSet.FormulaText, parameterNameChanged);
					}
					// A parameter rename falls through to the general updates below after the
					// arguments are adjusted.
					break;
			}

			// Each of the three expressions gets a chance to rewrite references affected by the
			// refactor.
			ChangeCalcExpressionAsNeeded(Collection, e);
			ChangeCalcExpressionAsNeeded(RuleSet, e);
			ChangeCalcExpressionAsNeeded(FilteredBy, e);

			// Check for any changes to IParameterAssignments (args),
			// which all ExecuteActions currently support
			for (int c = 0; c < ParameterValues.Count; c++)
			{
				ExecuteActionParamDef argDef = ParameterValues[c];

				// PruneSyntax empties every argument expression. Other refactor types rewrite each
				// one through the helper.
				if (e.RefactorType == RuleRefactorType.PruneSyntax)
					argDef.ArgValue.FormulaText = string.Empty;	// Kill Expression
				else
				{
					ChangeCalcExpressionAsNeeded(argDef.ArgValue, e);
				}
			}

			// Loop through versions and call their refactor
			foreach (RuleElementVersion version in Versions)
			{
				// Each stored version of this element receives the same refactor.
				version.HandleRuleRefactor(e);
			}
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext methodResult = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
			{
				// Each formula is lowercased and searched for searchText as passed in. A hit in
				// any of the three sets the Expressions flag.
				if (Collection.FormulaText.ToLower().IndexOf(searchText) > -1 ||
					RuleSet.FormulaText.ToLower().IndexOf(searchText) > -1 ||
					FilteredBy.FormulaText.ToLower().IndexOf(searchText) > -1)
				{
					methodResult |= RuleTextSearchContext.Expressions;
				}
			}

			return methodResult;
		}

        #region IExecuteActionDef Members
		
		[Obfuscation(Exclude = true)]
		internal RuleSetDef GetRuleSet()
		{
			// Resolves the target against the current context found by the shared helper.
			RuleRepositoryDefBase currentContext = ExecuteActionDef.GetCurrentContext(this);
			return GetRuleSet(currentContext);
		}
		
		[Obfuscation(Exclude = true)]
		internal RuleSetDef GetRuleSet(RuleRepositoryDefBase currentContext)
		{
			// Avoiding TestManager issues
			if (currentContext != null)
			{
				// With a context, the rule set is found only if Collection resolves, relative to
				// that entity, to a field def. Any other outcome returns null.
				if (Collection != null && Collection.FormulaText.Length > 0)
				{
					IContainsFields parentContext = EntityDef.GetRelativeContext(Collection.FormulaText, currentContext as EntityDef, ThisRuleApp);
					if (parentContext != null)
					{
						FieldDef fieldDef = parentContext as FieldDef;
						if (fieldDef != null)
						{
							return ExecuteActionDef.GetRuleSet(ThisRuleApp, null, fieldDef, null, RuleSet.FormulaText);
						}
					}
				}
				return null;
			}
			else
			{
				// This scenario occurs when RuleScripts resolve the action in Design - we pass null for currentContext,
				// and intentionally use ThisRuleSet so the scenario that begins here and from FindReferencesGetExpressionMatches
				// are identical execution
				return GetRuleSet(ThisRuleApp, ThisRuleSet, null, Collection.FormulaText, RuleSet.FormulaText);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static RuleSetDef GetRuleSet(RuleApplicationDef thisRuleApp, RuleSetDef thisRuleSet, IContainsFields currentContext, string collectionPath, string ruleSetPath)
		{
			// Both paths are required. An empty or null collection or rule set path gives null.
			if (string.IsNullOrEmpty(collectionPath) || string.IsNullOrEmpty(ruleSetPath)) return null;

			// A rule set path that already starts with the collection path is kept as it is.
			// Otherwise the two are joined, so collection Orders and rule set Validate give
			// Orders.Validate.
			string targetRuleSetPath = ruleSetPath.StartsWith(collectionPath) ? ruleSetPath : collectionPath + "." + ruleSetPath;

			// Without a context, the combined path is resolved from thisRuleSet.
			if (currentContext == null)
				return ExecuteActionDef.GetRuleSet(thisRuleApp, null, null, thisRuleSet, targetRuleSetPath);

			// With a context, the collection path is resolved relative to it. The uncombined rule
			// set path is then looked up on the resulting field def.
			IContainsFields parentContext = EntityDef.GetRelativeContext(collectionPath, currentContext, thisRuleApp);
			if (parentContext != null)
			{
				return ExecuteActionDef.GetRuleSet(thisRuleApp, null, parentContext as FieldDef, null, ruleSetPath);
			}

			return null;
		}

		#endregion

		#region IExecuteActionDef Members

		/// <summary>
		/// The generic execute-action contract treats the RuleSet expression as the action's
		/// target.
		/// </summary>
		CalcDef IExecuteActionDef.Target
		{
			get { return this.RuleSet; }
			set { this.RuleSet = value; }
		}

		string IExecuteActionDef.TargetName
		{
			get { return this.RuleSet.FormulaText; }
			set { this.RuleSet.FormulaText = value; }
		}
		
		public ExecuteActionParamDefCollection ParameterValues
		{
			get
			{
				if (_parameterValues == null)
					_parameterValues = new ExecuteActionParamDefCollection(this);
				return _parameterValues;
			}
			set
			{
				_parameterValues = value;
				if (_parameterValues != null)
					_parameterValues._itemParent = this;
			}
		}

		/// <summary>
		/// Lets XmlSerializer skip ParameterValues when it is empty, following the
		/// Specified-property pattern. Assignments to it are ignored.
		/// </summary>
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool ParameterValuesSpecified
		{
			get { return ParameterValues.Count != 0; }
			set { }
		}

		public ExecuteActionParamDefCollection GetSyncedParameterValuesList()
		{
			// Reconciles the stored arguments with the parameters of the currently resolved rule
			// set.
			RuleSetDef ruleSetDef = GetRuleSet();
			return ExecuteActionDef.Internal_GetSyncedParameterValuesList(ruleSetDef, this.ParameterValues);
		}

		#endregion
		
		internal override void CheckForValidationErrors(System.Collections.Generic.List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);

			// Whitespace-only collection or rule set text counts as missing and adds a
			// required-field error.
			if (String.IsNullOrWhiteSpace(this.Collection.FormulaText) == true)
			{
				errors.Add(RepositoryValidationErrors.TargetCollectionIsRequired(this));
			}

			if (String.IsNullOrWhiteSpace(this.RuleSet.FormulaText) == true)
			{
				errors.Add(RepositoryValidationErrors.TargetRulesetIsRequired(this));
			}

			// Argument validation runs against the resolved rule set, which may be null when the
			// paths cannot be resolved.
			ExecuteActionDef.Validate_Execute_Ruleset_Parameters(this, errors, GetRuleSet(), ParameterValues);
		}
	}
}
