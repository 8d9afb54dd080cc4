using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.RuleFlow;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that executes a rule set, passing values for the rule set's parameters.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteActionDef : RuleActionDef, IRuleFlowAction, IExecuteActionDef
	{
		private CalcDef _target;
		private ExecuteActionParamDefCollection _parameterValues;

		#region Constructors

		public ExecuteActionDef() : this(null, null) { }

		public ExecuteActionDef(string name) : this(name, null) { }

		public ExecuteActionDef(string name, string targetName)
			: base(name)
		{
			Target.FormulaText = targetName;
		}

		#endregion Constructors

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.ExecuteAction; }
		}

		/// <summary>
		/// The name (path) of the rule set to execute.
		/// </summary>
		[ModelProperty]
		public CalcDef Target
		{
			get { return _target ?? (_target = new CalcDef(this)); }
			set
			{
				_target = value;
				if (_target != null)
					_target.SetParent(this);
			}
		}

		[XmlIgnore]
		public string TargetName
		{
			get { return Target.FormulaText; }
			set { Target.FormulaText = value; OnPropertyChanged("TargetName"); }
		}

		public ExecuteActionParamDefCollection ParameterValues
		{
			get { return _parameterValues ?? (_parameterValues = new ExecuteActionParamDefCollection(this)); }
			set
			{
				_parameterValues = value;
				if (_parameterValues != null)
					_parameterValues._itemParent = this;
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool ParameterValuesSpecified
		{
			get { return _parameterValues != null && _parameterValues.Count != 0; }
			set { }
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] { Target };
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { ParameterValues };
		}

		/// <summary>
		/// Returns the rule set this action executes, or null when it cannot be resolved.
		/// </summary>
		public RuleSetDef GetRuleSet()
		{
			return GetRuleSet(ThisRuleApp, ThisDecision, null, ThisRuleSet, TargetName);
		}

		public ExecuteActionParamDefCollection GetSyncedParameterValuesList()
		{
			return Internal_GetSyncedParameterValuesList(GetRuleSet(), ParameterValues);
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			switch (e.RefactorType)
			{
				case RuleRefactorType.RuleSetParametersChanged:
					HandleRuleSetParametersChanged(this, ref _parameterValues, TargetName, (RuleSetParametersRefactorEventArgs)e);
					return;
				case RuleRefactorType.RuleSetParameterNameChanged:
					HandleRuleSetParameterNameChanged(this, ref _parameterValues, TargetName, (RuleSetParameterNameRefactorEventArgs)e);
					break;
			}

			ChangeCalcExpressionAsNeeded(Target, e);

			for (int c = 0; c < ParameterValues.Count; c++)
			{
				ExecuteActionParamDef argDef = ParameterValues[c];
				if (e.RefactorType == RuleRefactorType.PruneSyntax)
					argDef.ArgValue.FormulaText = string.Empty;
				else
					ChangeCalcExpressionAsNeeded(argDef.ArgValue, e);
			}

			foreach (RuleElementVersion version in Versions)
				version.HandleRuleRefactor(e);
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);

			if (string.IsNullOrWhiteSpace(TargetName))
				errors.Add(RepositoryValidationErrors.TargetRulesetIsRequired(this));

			Validate_Execute_Ruleset_Parameters(this, errors, GetRuleSet(), ParameterValues);
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions
				&& Target.FormulaText.ToLower().IndexOf(searchText) > -1)
			{
				result |= RuleTextSearchContext.Expressions;
			}

			return result;
		}

		#region Rule set resolution and parameter helpers

		/// <summary>
		/// Resolves a rule set by name: on the field when one is given, else relative to the current
		/// rule set, else on the container (entity or decision), else on the rule application.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static RuleSetDef GetRuleSet(RuleApplicationDef ruleApp, IContainsRuleElements container, FieldDef field, RuleSetDef currentRuleSet, string ruleSetName)
		{
			if (string.IsNullOrWhiteSpace(ruleSetName))
				return null;

			if (field != null)
				return field.GetRuleSet(ruleSetName);

			if (currentRuleSet != null)
				return currentRuleSet.GetRuleSet(ruleSetName);

			var entity = container as EntityDef;
			if (entity != null)
				return entity.GetRuleSet(ruleSetName);

			if (container != null)
			{
				foreach (RuleElementDef element in container.RuleElements)
				{
					var ruleSet = element as RuleSetDef;
					if (ruleSet != null && ruleSet.Name == ruleSetName)
						return ruleSet;
				}
			}

			return ruleApp?.GetRuleSet(ruleSetName);
		}

		/// <summary>
		/// Tells whether <paramref name="targetRuleSetName"/>, resolved from <paramref name="context"/>,
		/// is <paramref name="ruleSetDef"/>.
		/// </summary>
		internal static bool IsTargetRuleSet(RuleRepositoryDefBase context, string targetRuleSetName, RuleSetDef ruleSetDef)
		{
			if (context == null || ruleSetDef == null)
				return false;

			RuleSetDef target = GetRuleSet(context.ThisRuleApp, (IContainsRuleElements)context.ThisDecision ?? context.ThisEntity, null, context.ThisRuleSet, targetRuleSetName);
			return ReferenceEquals(target, ruleSetDef);
		}

		/// <summary>
		/// Returns the entity that an action runs in, or null when it runs outside of one.
		/// </summary>
		internal static RuleRepositoryDefBase GetCurrentContext(RuleRepositoryDefBase def)
		{
			return def.ThisEntity;
		}

		/// <summary>
		/// Returns the values in the order of the rule set's parameters: existing values are kept by
		/// name and parameters without a value get an empty one. Without a rule set the values are
		/// returned as they are.
		/// </summary>
		internal static ExecuteActionParamDefCollection Internal_GetSyncedParameterValuesList(RuleSetDef ruleSetDef, ExecuteActionParamDefCollection parameterValues)
		{
			if (ruleSetDef == null)
				return parameterValues;

			var synced = new ExecuteActionParamDefCollection();
			foreach (RuleSetParameterDef parameter in ruleSetDef.Parameters)
			{
				ExecuteActionParamDef existing;
				if (parameterValues != null && parameterValues.TryGetParameter(parameter.Name, out existing))
					synced.Add((ExecuteActionParamDef)existing.CopyWithSameGuids());
				else
					synced.Add(new ExecuteActionParamDef(parameter.Name, string.Empty));
			}
			return synced;
		}

		/// <summary>
		/// Rebuilds the values to follow the target rule set's parameter list and order. Existing
		/// values are kept by name, new parameters get an empty value, and values for removed
		/// parameters are discarded.
		/// </summary>
		internal static void HandleRuleSetParametersChanged(RuleRepositoryDefBase owner, ref ExecuteActionParamDefCollection parameterValues, string targetRuleSetName, RuleSetParametersRefactorEventArgs e)
		{
			if (!IsTargetRuleSet(owner, targetRuleSetName, e.RuleSetDef)) return;

			if (parameterValues == null)
				parameterValues = new ExecuteActionParamDefCollection(owner);

			var newParameterValues = new ExecuteActionParamDefCollection(owner);
			foreach (RuleSetParameterDef parameter in e.RuleSetDef.Parameters)
			{
				ExecuteActionParamDef existingParameterValue;
				if (parameterValues.TryGetParameter(parameter.Name, out existingParameterValue))
				{
					existingParameterValue.SetParent(null);
					newParameterValues.Add(existingParameterValue);
				}
				else
				{
					newParameterValues.Add(new ExecuteActionParamDef(parameter.Name, string.Empty));
				}
			}
			parameterValues = newParameterValues;
		}

		internal static void HandleRuleSetParameterNameChanged(RuleRepositoryDefBase owner, ref ExecuteActionParamDefCollection parameterValues, string targetRuleSetName, RuleSetParameterNameRefactorEventArgs e)
		{
			if (parameterValues == null || !IsTargetRuleSet(owner, targetRuleSetName, e.RuleSetDef)) return;

			ExecuteActionParamDef param;
			if (!parameterValues.TryGetParameter(e.OldName, out param)) return;

			param.Name = e.NewName;
		}

		/// <summary>
		/// Checks the values against the parameters of the target rule set.
		/// </summary>
		internal static void Validate_Execute_Ruleset_Parameters(RuleRepositoryDefBase def, List<CompileError> errors, RuleSetDef ruleSetDef, ExecuteActionParamDefCollection parameterValues)
		{
			if (ruleSetDef == null)
				return;

			if (parameterValues.Count != ruleSetDef.Parameters.Count)
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(def,
					string.Format("ParameterValues.Count ({0}) != RuleSetDef.Parameters.Count ({1}).", parameterValues.Count, ruleSetDef.Parameters.Count)));
			}

			foreach (RuleSetParameterDef parameter in ruleSetDef.Parameters)
			{
				ExecuteActionParamDef value;
				if (!parameterValues.TryGetParameter(parameter.Name, out value))
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(def, string.Format("Missing required parameter '{0}'.", parameter.Name)));
			}
		}

		#endregion
	}
}
