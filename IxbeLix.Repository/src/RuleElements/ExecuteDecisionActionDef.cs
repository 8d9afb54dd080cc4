using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that executes a decision, passing values to its input fields and
	/// assigning its output fields.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteDecisionActionDef : RuleActionDef
	{
		private CalcDef _decision;
		private DefCollection<ExecuteDecisionFieldValueDef> _inputs;
		private DefCollection<ExecuteDecisionFieldValueDef> _outputs;

		public ExecuteDecisionActionDef()
		{
		}

		public ExecuteDecisionActionDef(string name)
			: base(name)
		{
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.ExecuteDecision; }
		}

		/// <summary>
		/// The name of the decision to execute.
		/// </summary>
		[ModelProperty]
		public CalcDef Decision
		{
			// Created on first read with this action as parent, so readers never get null, even
			// after null was assigned.
			get { return _decision ?? (_decision = new CalcDef(this)); }
			set
			{
				// Assigning the same instance does nothing: no parent change and no change
				// notification.
				if (ReferenceEquals(_decision, value))
					return;
				// The old decision is detached before the new one is attached, so a replaced def
				// no longer points to this action.
				_decision?.SetParent(null);
				_decision = value;
				_decision?.SetParent(this);
				OnPropertyChanged("Decision");
			}
		}		public DefCollection<ExecuteDecisionFieldValueDef> Inputs
		{
			// A null assignment is allowed; the next read then creates an empty collection owned
			// by this action.
			get { return _inputs ?? (_inputs = new DefCollection<ExecuteDecisionFieldValueDef>(this)); }
			set
			{
				_inputs = value;
				if (_inputs != null)
					_inputs._itemParent = this;
			}
		}		public DefCollection<ExecuteDecisionFieldValueDef> Outputs
		{
			get { return _outputs ?? (_outputs = new DefCollection<ExecuteDecisionFieldValueDef>(this)); }
			set
			{
				_outputs = value;
				if (_outputs != null)
					_outputs._itemParent = this;
			}
		}		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			// Reading Decision creates it when absent, so the array never holds null.
			return new RuleRepositoryDefBase[] { Decision };
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Inputs, Outputs };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// The decision expression is updated first, then inputs, outputs and each version.
			ChangeCalcExpressionAsNeeded(Decision, e);
			foreach (ExecuteDecisionFieldValueDef input in Inputs)
				input.HandleRuleRefactor(e);
			foreach (ExecuteDecisionFieldValueDef output in Outputs)
				output.HandleRuleRefactor(e);
			foreach (RuleElementVersion version in Versions)
				version.HandleRuleRefactor(e);
		}
	}
}
