using System;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Serialization;
using System.Xml.Serialization;
using IxbeLix.Repository.RuleFlow;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A rule element that can be used to halt the execution of the rule session.
	/// </summary>
	[Serializable, XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class HaltRuleSetActionDef : RuleActionDef, IRuleFlowTerminal
	{
		/// <summary>
		/// Defaults to halting only the current rule set.
		/// </summary>
		private bool _haltAllRuleExecution = false;
		private CalcDef _messageText;

		public HaltRuleSetActionDef() { }
		public HaltRuleSetActionDef(string name) : base (name) { }

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			// Also written as an XML attribute so the serialized element records its action type.
			get { return RuleActionType.HaltRuleSet; }
		}

		[XmlIgnore]
		public override bool IsAllowedInParentContext
		{
			get
			{
				// With no enclosing rule set the action is allowed, for example while detached in
				// the authoring tree.
				if (ThisRuleSet == null)
					return true;
				return (ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet == false);
			}
		}

		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return "Halt Rule Set"; }
		}

		/// <summary>
		/// Decides whether to halt the current rule set or all rule execution from this rule set, through all nesting.
		/// </summary>
		[ModelProperty]
		public bool HaltAllRuleExecution
		{
			get { return _haltAllRuleExecution; }
			set { _haltAllRuleExecution = value; }
		}

		/// <summary>
		/// The calculation that evaluates to a message which will be passed out via the RuleHaltInfo if rule execution is halted.
		/// </summary>
		[ModelProperty]
		public CalcDef MessageText
		{
			get
			{
				// Created lazily so MessageText is never null for comparisons and searches; this
				// instance is not parented until a value is assigned through the setter.
				if (_messageText == null)
					_messageText = new CalcDef(FormulaParseFormat.Token);
				return _messageText;
			}
			set
			{
				_messageText = value;
				if (_messageText != null)
					_messageText.SetParent(this);
			}
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			var modified = false;
			var edited = (HaltRuleSetActionDef)editedDef;
			if (HaltAllRuleExecution != edited.HaltAllRuleExecution)
			{
				modified = true;
				AddStandardChangeMessage(messages, "halt all rule execution", HaltAllRuleExecution.ToString(), edited.HaltAllRuleExecution.ToString());
			}
			// Compared by formula text only, so two messages that evaluate the same but are
			// written differently still count as a change.
			if (MessageText.FormulaText != edited.MessageText.FormulaText)
			{
				modified = true;
				AddStandardChangeMessage(messages, "message text", MessageText.FormulaText, edited.MessageText.FormulaText);
			}
			return modified;
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			var foundOn = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			// The message is the only expression searched here; a case-insensitive match sets the
			// Expressions flag.
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions && MessageText.FormulaText.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) > -1)
				foundOn |= RuleTextSearchContext.Expressions;
			return foundOn;
		}
	}
}
