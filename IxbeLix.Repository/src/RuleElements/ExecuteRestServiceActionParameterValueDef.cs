/*
 * Holds one named input for a REST service action: the parameter name, its value expression in a
 * CalcDef and a data type. ArgName also sets the base Name, and ArgValue is created on demand so
 * it is never null when read. Renames follow refactors of the matching operation input parameter,
 * and difference checking and text search look only at the expression.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleElements
{
	[Serializable]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	public class ExecuteRestServiceActionParameterValueDef : RuleRepositoryDefBase
	{
		
		private string _argName = string.Empty;
		private CalcDef _argValue;
		private DataType _inputType;

		[EditorBrowsable(EditorBrowsableState.Never)] // Needed for serializer
		public ExecuteRestServiceActionParameterValueDef()
			: base() { }

		public ExecuteRestServiceActionParameterValueDef(string argName, string argExpression, DataType inputType)
		{
			ArgName = argName;
			ArgValue.FormulaText = argExpression;
			InputType = inputType;
		}  
		
		/// <summary>
		/// Inputs made without a type default to DataType.String.
		/// </summary>
		public ExecuteRestServiceActionParameterValueDef(string argName, string argExpression)
			: this(argName, argExpression, DataType.String)
		{
			
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override RevisionsAndGuidOmission RevisionsAndGuidOmissionOmitted
		{ get { return RevisionsAndGuidOmission.RevisionAndPublicRevision | RevisionsAndGuidOmission.Guid; } }

		[XmlIgnore]
		public override bool IsTestableNode { get { return true; } }

		// Passed to Rest service to fill in the corresponding input parameter

		public string ArgName
		{
			get { return _argName; }
			set
			{
				_argName = value;
				// Name mirrors ArgName, so renaming the argument also renames the def as the base
				// class sees it.
				Name = ArgName;
			}
		}

		public DataType InputType
		{
			get { return _inputType; }
			set { _inputType = value; }
		}

		public CalcDef ArgValue
		{
			get
			{
				if (_argValue == null)
				{
					_argValue = new CalcDef(this);
				}
				return _argValue;
			}
			set
			{
				_argValue = value;
				// Assigning null is allowed; the next read then creates a fresh empty CalcDef.
				if (_argValue != null)
				{
					_argValue.SetParent(this);
				}
			}
		}

		[XmlIgnore]
		public string ArgExpression
		{
			get { return ArgValue.FormulaText; }
			set
			{
				// PropertyChanged is raised only when the text actually changes.
				if (value != ArgValue.FormulaText)
				{
					ArgValue.FormulaText = value;
					OnPropertyChanged("ArgExpression");
				}
			}
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			if (e.RefactorType == RuleRefactorType.DefRenaming)
			{
				var nameRefactorEdits = (DefNameRefactorEventArgs)e;
				if (nameRefactorEdits.Def is RestOperationInputParameterDef)
				{
					// The rename applies only when the old name matches and the renamed parameter
					// belongs to the operation the parent action calls; the cast requires Parent
					// to be an IExecuteRestServiceActionDef once ArgName matches.
					if (ArgName == nameRefactorEdits.OldName &&
						((RestOperationInputParameterDef)nameRefactorEdits.Def).Parent.Name == ((IExecuteRestServiceActionDef)Parent).Operation)
					{
						ArgName = nameRefactorEdits.NewName;
					}
				}
			}

			ChangeCalcExpressionAsNeeded(ArgValue, e);
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, IxbeLix.Repository.Differences.RuleRepositoryDifferenceMessageCollection messages)
		{
			var otherDef = (ExecuteRestServiceActionParameterValueDef)editedDef;

			bool foundDifference = false;

			// Only the expression is compared, so a different ArgName or InputType adds no message
			// here.
			if (otherDef.ArgExpression != ArgExpression)
			{
				AddStandardChangeMessage(messages, "expression", ArgExpression, otherDef.ArgExpression);
				foundDifference = true;
			}

			return foundDifference;
		}
		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			var foundContext = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			// The formula text is lowercased but searchText is used as given, so searching "Total"
			// never matches here while "total" does.
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions && ArgValue.FormulaText.ToLower().IndexOf(searchText) > -1)
			{
				foundContext |= RuleTextSearchContext.Expressions;
			}
			return foundContext;
		}
	}
}
