/*
 * Describes a rule action that calls a REST operation by name, passes a collection of input values
 * and holds an expression for where the return value goes. Refactor events flow from the action
 * into its return-value expression, its operation name and then each input value. Difference
 * checking compares the action with an edited copy by operation, return target and input values
 * matched by name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.RuleElements
{
	[Serializable]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ExecuteRestServiceActionDef : RuleActionDef, IExecuteRestServiceActionDef
	{
		[XmlAttribute]
		public string Operation { get; set; }
		
		public CalcDef AssignReturnValueToField { get; set; }
		
		public ExecuteRestServiceActionParameterValueDefCollection InputValues { get; set; }

		public ExecuteRestServiceActionDef() : this(null)
		{

		}

		public ExecuteRestServiceActionDef(string name) : base(name)
		{
			// The collection is created here with its _itemParent set to this action, so every
			// instance, including one built by the parameterless constructor, starts with an empty
			// input list tied to it.
			InputValues = new ExecuteRestServiceActionParameterValueDefCollection();
			InputValues._itemParent = this;
			AssignReturnValueToField = new CalcDef(this);
		}

		[XmlIgnore]
		public string AssignReturnValueToName
		{
			// Text view over AssignReturnValueToField; it is ignored by XML serialization, so the
			// CalcDef property carries the value.
			get { return AssignReturnValueToField.FormulaText; }
			set { AssignReturnValueToField.FormulaText = value; }
		}

		[XmlIgnore]
		public override bool IsAllowedInParentContext => ThisRuleSet == null || !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet;

	    public override RuleActionType RuleActionType => RuleActionType.ExecuteRestService;

	    internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
  			ChangeCalcExpressionAsNeeded(AssignReturnValueToField, e);
	     
			if (e.RefactorType == RuleRefactorType.DefRenaming)
			{
				var nameRefactorEdits = (DefNameRefactorEventArgs)e;
				// The operation name follows a rename only when the renamed def is a
				// RestOperationDef whose old name equals Operation; any other def with that name
				// leaves it alone.
				if (Operation == nameRefactorEdits.OldName &&
					nameRefactorEdits.Def is RestOperationDef)
				{
					Operation = nameRefactorEdits.NewName;
				}
			}
			foreach (ExecuteRestServiceActionParameterValueDef def in InputValues)
			{
				def.HandleRuleRefactor(e);
			}
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			var otherDef = (ExecuteRestServiceActionDef)editedDef;
			bool foundDifference = false;

			if (otherDef.Operation != Operation)
			{
				AddStandardChangeMessage(messages, "resource template", Operation, otherDef.Operation);
				foundDifference = true;
			}

			if (otherDef.AssignReturnValueToName != AssignReturnValueToName)
			{
				AddStandardChangeMessage(messages, "assign return value to field", AssignReturnValueToName, otherDef.AssignReturnValueToName);
				foundDifference = true;
			}



			// Inputs are matched by Name: with this side {a, b} and the edited side {b, c}, c is
			// reported as inserted, a as deleted, and b forms the one pair compared below.
			var newInputParameters = otherDef.InputValues.Where(otherInput => !InputValues.Select(thisInput => thisInput.Name).Contains(otherInput.Name)).ToList();
			var deletedInputParameters = InputValues.Where(thisInput => !otherDef.InputValues.Select(otherInput => otherInput.Name).Contains(thisInput.Name)).ToList();
			var inputParameterChanges = otherDef.InputValues.SelectMany(
				otherInput => InputValues,
				(otherInput, thisInput) => new { otherInput, thisInput })
				.Where(a => a.otherInput.Name == a.thisInput.Name)
				.Select(a => new { a.otherInput, a.thisInput }).ToList(); ;

			if (newInputParameters.Any())
			{
				foreach(var newInparameter in newInputParameters)
				{
					AddStandardInsertMessage(messages, newInparameter, this);
				}
				foundDifference = true;
			}

			if (deletedInputParameters.Any())
			{
				foreach (var deletedInParameter in deletedInputParameters)
				{
					AddStandardDeleteMessage(messages, deletedInParameter);
				}
				foundDifference = true;
			}

			// Each matched pair writes its messages into the same collection, while
			// foundDifference is set only by the checks above.
			foreach (var change in inputParameterChanges)
			{
				change.thisInput.FindDifferences(change.otherInput, messages);
			}

			return foundDifference;
		}

		internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
		{
			if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None)
			{
				error = null;
				return true;
			}
			// Every platform but IxbeLix and None is refused, and the message always names
			// JavaScript as the platform.
			error = AuthoringErrorMessages.Factory.PlatformNotSupportedRuleElement(Name, PlatformValidation.JavaScript.ToString());
			return false;
		}
	}
}
