/*
 * Defines a template for an action that executes another ruleset, keeping the target ruleset name
 * and one parameter entry per argument of that ruleset. BuildActionDef fills the placeholders in
 * the target name and in each parameter prototype from a TemplateValueDef and produces an
 * ExecuteActionDef. Refactoring events keep the parameter list aligned with the target ruleset:
 * the list is rebuilt when the ruleset's parameters change, and entries or the target are renamed
 * when names change. Validation and change detection both compare the parameter list, the latter
 * as joined ToText strings, so parameter order matters.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.RuleElements;
using System.ComponentModel;
using System.Linq;

namespace IxbeLix.Repository.Vocabulary
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteRulesetTemplateDef : DefTemplateBaseDef
	{
		private string _targetRulesetName;
		/// <summary>
		/// Protected so that the static refactoring helpers can replace the whole collection
		/// through a ref argument.
		/// </summary>
		protected ExecuteRulesetParameterDefCollection _parameters;

        public ExecuteRulesetTemplateDef()
		{
			_parameters = new ExecuteRulesetParameterDefCollection(this);
		}

		public string TargetRulesetName
		{
			get { return _targetRulesetName; }
			set
			{
				if (_targetRulesetName != value)
				{
					_targetRulesetName = value;
					OnPropertyChanged("TargetRulesetName");
				}
			}
		}

		/// <summary>
		/// A non-null collection is reparented to this template before it is stored. The change
		/// notification is raised on every assignment, even of the same instance.
		/// </summary>
		public ExecuteRulesetParameterDefCollection Parameters
		{
			get { return _parameters; }
			set
			{
				if (value != null)
				{
					value._itemParent = this;
				}
				_parameters = value;
				OnPropertyChanged("Parameters");
			}
		}

        /// <summary>
        /// A RuleSetParametersChanged event returns right after the collection is rebuilt. For that
        /// event the base handler, ChangePrototypeAsNeeded on the target name and the per-parameter
        /// handlers do not run; every other event falls through to them.
        /// </summary>
        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            switch (e.RefactorType)
            {
                case RuleRefactorType.RuleSetParametersChanged:

                    var changeParameterCollectionEvent = (RuleSetParametersRefactorEventArgs)e;
                    HandleRuleSetParametersChanged(this, 
                        ref _parameters, 
                        TargetRulesetName, 
                        changeParameterCollectionEvent);
                    return;

                case RuleRefactorType.RuleSetParameterNameChanged:

                    var renameParameterEvent = (RuleSetParameterNameRefactorEventArgs)e;
                    HandleRuleSetParameterNameChanged(this, 
                        ref _parameters, 
                        TargetRulesetName, 
                        renameParameterEvent);
                    break;

                case RuleRefactorType.DefRenaming:

                    // target ruleset has been renamed
                    var renameDefEvent = (DefNameRefactorEventArgs)e;
                    if (renameDefEvent.Def is RuleSetDef && !string.IsNullOrWhiteSpace(TargetRulesetName))
                    {
                        // A rename is applied only when the current name still resolves to a
                        // ruleset whose Guid is that of the renamed definition.
                        var renamedRuleSet = ExecuteActionDef.GetRuleSet(ThisRuleApp, ThisDecision, null, ThisRuleSet, TargetRulesetName);
                        if (renamedRuleSet != null && renamedRuleSet.Guid == renameDefEvent.Def.Guid)
                        {
                            // need to unwrap possible references to refactored name
                            var indexOfOldRuleSetName = TargetRulesetName.LastIndexOf(renameDefEvent.OldName, StringComparison.Ordinal);
                            // Everything from the last occurrence of the old name onward is
                            // replaced by the new name, and any prefix is kept. For example,
                            // "Ctx.OldRs" with OldRs renamed to NewRs becomes "Ctx.NewRs".
                            if (indexOfOldRuleSetName > -1 && indexOfOldRuleSetName < TargetRulesetName.Length)
                            {
                                TargetRulesetName = TargetRulesetName.Substring(0, indexOfOldRuleSetName) + renameDefEvent.NewName;
                            }
                        }
                    }
                    break;
            }

            base.HandleRuleRefactor(e);
            ChangePrototypeAsNeeded(ref _targetRulesetName, e);
            foreach (ExecuteRulesetParameterDef param in _parameters)
            {
                param.HandleRuleRefactor(e);
            }
        }

        /// <summary>
        /// Does nothing unless e refers to the target ruleset. Otherwise it rebuilds the list in
        /// the order of the ruleset's parameters: an existing entry with the same field name is
        /// moved over with its prototype, a new name gets an empty prototype, and entries for names
        /// the ruleset no longer has are dropped. For example, old entries {a="1", b="2"} and
        /// ruleset parameters (b, c) give {b="2", c=""}.
        /// </summary>
        internal static void HandleRuleSetParametersChanged(IParent parent, ref ExecuteRulesetParameterDefCollection parameterValues, string targetRuleSetName, RuleSetParametersRefactorEventArgs e)
        {
            if (!ExecuteActionDef.IsTargetRuleSet((RuleRepositoryDefBase)parent, targetRuleSetName, e.RuleSetDef)) return;

            if (parameterValues == null)
                parameterValues = new ExecuteRulesetParameterDefCollection(parent);

            var newParameterValues = new ExecuteRulesetParameterDefCollection(parent);
            foreach (RuleSetParameterDef parameter in e.RuleSetDef.Parameters)
            {
                ExecuteRulesetParameterDef existingParameterValue;
                if (parameterValues.TryGetParameter(parameter.Name, out existingParameterValue))
                {
                    // The entry is detached first because it still belongs to the old collection
                    // when it is added to the new one.
                    existingParameterValue.SetParent(null);
                    newParameterValues.Add(existingParameterValue);
                }
                else
                {
                    newParameterValues.Add(new ExecuteRulesetParameterDef(parameter.Name, string.Empty));
                }
            }
            parameterValues = newParameterValues;
        }

        /// <summary>
        /// Only the first entry with the old name is renamed. Nothing changes when the event is for
        /// another ruleset or when no entry has that name.
        /// </summary>
        internal static void HandleRuleSetParameterNameChanged(RuleRepositoryDefBase context, ref ExecuteRulesetParameterDefCollection parameterValues, string targetRuleSetName, RuleSetParameterNameRefactorEventArgs e)
        {
            if (!ExecuteActionDef.IsTargetRuleSet(context, targetRuleSetName, e.RuleSetDef)) return;

            ExecuteRulesetParameterDef param;
            if (!parameterValues.TryGetParameter(e.OldName, out param)) return;

            param.FieldName = e.NewName;
        }

        public override RuleRepositoryDefCollection[] GetAllChildCollections()
        {
            return new RuleRepositoryDefCollection[] {Placeholders, Parameters};
        }

		/// <summary>
		/// Virtual, so a derived template can resolve its target differently. This version looks
		/// the name up through ThisRuleApp and ThisEntity.
		/// </summary>
		protected virtual RuleSetDef GetTargetRuleSet()
		{
			return ExecuteActionDef.GetRuleSet(ThisRuleApp, ThisEntity, null, null, TargetRulesetName);
		}

		/// <summary>
		/// When the target ruleset resolves, a count mismatch and each ruleset parameter without a
		/// matching entry are reported as separate errors. For example, a target with x and y and
		/// entries only for x yields the count error (1 != 2) and "Missing required parameter 'y'".
		/// An empty prototype is also an error, which includes entries just created empty by
		/// HandleRuleSetParametersChanged; any other prototype has its placeholder usages
		/// validated.
		/// </summary>
		protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
		{
			base.GetInvalidMessagesListInternal(ruleAppValidation, errors);

			if (string.IsNullOrEmpty(TargetRulesetName))
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "TargetRulesetName is required."));
			}

			var target = GetTargetRuleSet();
			if (target != null)
			{
				if (Parameters.Count != target.Parameters.Count)
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, 
                        string.Format("ExecuteRuleSetTemplateDef.Parameters.Count ({0}) != RuleSetDef.Parameters.Count ({1}).",
						Parameters.Count, target.Parameters.Count)));
				}

				foreach (RuleSetParameterDef param in target.Parameters)
				{
					if (!Parameters.ContainsFieldName(param.Name))
					{
						errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, String.Format("Missing required parameter '{0}'.", param.Name)));
					}
				}

			}

			foreach (ExecuteRulesetParameterDef parameter in Parameters)
			{
				parameter.CheckForValidationErrors(errors);

				if (String.IsNullOrEmpty(parameter.FieldValuePrototype))
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, String.Format("Missing required FieldValuePrototype for parameter '{0}'. Use null to specify a null value.", parameter.FieldName)));
				}
				else
				{
					ValidatePlaceholderUsages("Field Value", new PlaceholderExpression(parameter.FieldValuePrototype), false, errors);
				}
			}
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			var textFoundContext = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			// TargetRulesetName is lowered, but searchText is not (callers pass lower-case text);
			// an unset name never matches.
			if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name && TargetRulesetName != null && TargetRulesetName.ToLower().IndexOf(searchText) > -1)
			{
				textFoundContext |= RuleTextSearchContext.Name;
			}

			// Parameters are searched only when recurseIntoChildren is set.
			if (recurseIntoChildren)
			{
				foreach (ExecuteRulesetParameterDef aex in _parameters)
				{
					textFoundContext |= aex.ContainsText(searchMode, searchText, recurseIntoChildren);
				}
			}

			return textFoundContext;
		}

        /// <summary>
        /// The parameter lists are compared only when the base check finds no change, using the
        /// ToText strings joined with ", ". The comparison is order-sensitive, so the same entries
        /// in a different order count as modified.
        /// </summary>
        protected internal override bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
        {
            var modified = base.CheckForModified(editedDef, forSecurity);

            if (!modified)
            {
                var otherDef = (ExecuteRulesetTemplateDef)editedDef;

                var sourceList = new List<string>();
                foreach (ExecuteRulesetParameterDef rsParameter in this.Parameters)
                {
                    sourceList.Add(rsParameter.ToText());
                }

                var otherList = new List<string>();
                foreach (ExecuteRulesetParameterDef rsParameter in otherDef.Parameters)
                {
                    otherList.Add(rsParameter.ToText());
                }

                var sourceParameterText = String.Join(", ", sourceList);
                var otherParameterText = String.Join(", ", otherList);
                
                modified = sourceParameterText != otherParameterText;
            }

            return modified;
        }

        /// <summary>
        /// Parameter lists are compared as in CheckForModified. A difference is reported as one
        /// change message holding both whole joined lists, such as "Name: a, Expression: 1, Name:
        /// b, Expression: 2", rather than one message per parameter.
        /// </summary>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, Differences.RuleRepositoryDifferenceMessageCollection messages)
		{
			var modified = base.FindModifiedDifferences(editedDef, messages);
			var otherDef = (ExecuteRulesetTemplateDef) editedDef;

			if (TargetRulesetName != otherDef.TargetRulesetName)
			{
				modified = true;
				AddStandardChangeMessage(messages, "target ruleset", TargetRulesetName, otherDef.TargetRulesetName);
			}

            var sourceList = new List<string>();
            foreach (ExecuteRulesetParameterDef rsParameter in this.Parameters)
            {
                sourceList.Add(rsParameter.ToText());
            }

            var otherList = new List<string>();
            foreach (ExecuteRulesetParameterDef rsParameter in otherDef.Parameters)
            {
                otherList.Add(rsParameter.ToText());
            }

            var sourceParameterText = String.Join(", ", sourceList);
            var otherParameterText = String.Join(", ", otherList);

            if (sourceParameterText != otherParameterText)
            {
                modified = true;
                AddStandardChangeMessage(messages, "rule set parameters", sourceParameterText, otherParameterText);
            }

			return modified;
		}

        /// <summary>
        /// Both branches add one ExecuteActionParamDef per template parameter, in collection order,
        /// named by FieldName and with its prototype filled from the value's PlaceholderValues.
        /// They differ only in whether the filled expressions are unwrapped and then wrapped in the
        /// referenced context.
        /// </summary>
        protected void BuildTargetAndParameterValues(TemplateValueDef valueDef, IExecuteActionDef actionDef)
        {
            var targetName = new PlaceholderExpression(TargetRulesetName);
            targetName.FillFromArguments(valueDef.PlaceholderValues);

            // Look for a placeholder referenction indicating a referenced context and unwrap it and wrap the resulting
            // expression in the CrossContextEval function to ensure it's executed in the correct context.
            string expressionContext;
            if (valueDef.IsInReferencedContext(out expressionContext))
            {
                UnwrapPlaceholderContexts(targetName);
                actionDef.TargetName = WrapContext(expressionContext, targetName.ToString());

                foreach (ExecuteRulesetParameterDef param in _parameters)
                {
                    var paramExpr = new PlaceholderExpression(param.FieldValuePrototype);
                    paramExpr.FillFromArguments(valueDef.PlaceholderValues);
                    UnwrapPlaceholderContexts(paramExpr);
                    actionDef.ParameterValues.Add(new ExecuteActionParamDef(param.FieldName,
                        WrapContext(expressionContext, paramExpr.ToString())));
                }
            }
            else
            {
                actionDef.TargetName = targetName.ToString();

                foreach (ExecuteRulesetParameterDef param in _parameters)
                {
                    var fieldValueExpr = new PlaceholderExpression(param.FieldValuePrototype);
                    fieldValueExpr.FillFromArguments(valueDef.PlaceholderValues);
                    actionDef.ParameterValues.Add(new ExecuteActionParamDef(param.FieldName, fieldValueExpr.ToString()));
                }
            }
        }

        /// <summary>
        /// Each call creates a new ExecuteActionDef carrying the value's name and Guid, then fills
        /// in its target and parameters.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            var executeConceptActionDef = new ExecuteActionDef();
            executeConceptActionDef.Name = valueDef.Name;
            executeConceptActionDef.Guid = valueDef.Guid;
            BuildTargetAndParameterValues(valueDef, executeConceptActionDef);
            return executeConceptActionDef;
        }

		public override TemplateType TemplateType
		{
			get { return TemplateType.ExecuteRuleset; }
		}
	}
}
