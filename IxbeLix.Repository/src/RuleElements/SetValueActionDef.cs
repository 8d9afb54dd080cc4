using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that sets a field (the element) to the value of an expression.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SetValueActionDef : RuleActionDef
	{
		private CalcDef _element;
		private CalcDef _value;

		/// <summary>
		/// Chains with nulls, so Element and Value exist right after construction even in a
		/// default-constructed action.
		/// </summary>
		public SetValueActionDef() : this(null, null) { }

		public SetValueActionDef(string elementName, string valueExpression)
		{
			Element.FormulaText = elementName;
			Value.FormulaText = valueExpression;
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.SetValue; }
		}

		[ModelProperty]
		public CalcDef Element
		{
			get { return _element ?? (_element = new CalcDef(this)); }
			set
			{
				if (ReferenceEquals(_element, value))
					return;
				_element?.SetParent(null);
				_element = value;
				_element?.SetParent(this);
				OnPropertyChanged("Element");
			}
		}
		[ModelProperty]
		public CalcDef Value
		{
			get { return _value ?? (_value = new CalcDef(this)); }
			set
			{
				if (ReferenceEquals(_value, value))
					return;
				_value?.SetParent(null);
				_value = value;
				_value?.SetParent(this);
				OnPropertyChanged("Value");
			}
		}
		/// <summary>
		/// The name of the field to set.
		/// </summary>
		[XmlIgnore]
		public string ElementName
		{
			// ElementName and ValueExpression are views over the CalcDef text and are not
			// serialized themselves. The XML carries Element and Value.
			get { return Element.FormulaText; }
			// Raises the ElementName change on every set, even when the text is unchanged.
			set { Element.FormulaText = value; OnPropertyChanged("ElementName"); }
		}

		/// <summary>
		/// The expression of the value to set.
		/// </summary>
		[XmlIgnore]
		public string ValueExpression
		{
			get { return Value.FormulaText; }
			set { Value.FormulaText = value; OnPropertyChanged("ValueExpression"); }
		}

		[XmlIgnore]
		public override string AuthoringContextName
		{
			get { return GetAuthoringContextName(ElementName, ValueExpression); }
		}

		/// <summary>
		/// Returns the context name of a set value action for the given field and value, e.g.
		/// "Set Total to Price * Quantity".
		/// </summary>
		public static string GetAuthoringContextName(string elementName, string valueExpression)
		{
			// Null, empty or whitespace names give the placeholder. A null value expression still
			// yields text, e.g. "Total" and null give "Set Total to ".
			if (string.IsNullOrWhiteSpace(elementName))
				return "<Set Value>";
			return "Set " + elementName + " to " + valueExpression;
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] { Element, Value };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			ChangeCalcExpressionAsNeeded(Element, e);
			ChangeCalcExpressionAsNeeded(Value, e);
			foreach (RuleElementVersion version in Versions)
				version.HandleRuleRefactor(e);
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			// The target text is lower-cased but searchText is not, so callers must pass it in
			// lower case for uppercase text to match.
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions
				&& (ElementName.ToLower().IndexOf(searchText) > -1 || ValueExpression.ToLower().IndexOf(searchText) > -1))
			{
				// ORed into the base result so flags the base already found are kept.
				result |= RuleTextSearchContext.Expressions;
			}
			return result;
		}
	}
}
