/*
 * Holds a single value expression for a return value, stored in an owned CalcDef and edited
 * through ArgExpression. The node is testable and leaves out revisions and its Guid. The
 * difference check and text search both work on the formula text.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.RuleElements
{
	[Serializable()]
	[XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
	public class ReturnValueDef : RuleRepositoryDefBase
	{

		private CalcDef _argValue;

		/// <summary>
		/// Starts with an empty formula text; the other constructor stores whatever expression text
		/// it is given.
		/// </summary>
		public ReturnValueDef()
		{
			ArgValue.FormulaText = "";
		}

		public ReturnValueDef(string argExpression)
		{
			ArgValue.FormulaText = argExpression;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override RuleRepositoryDefBase.RevisionsAndGuidOmission RevisionsAndGuidOmissionOmitted
		{
			get
			{
				// Both flags are combined, so the revision numbers and the Guid are all omitted
				// for this node.
				return RuleRepositoryDefBase.RevisionsAndGuidOmission.RevisionAndPublicRevision | RuleRepositoryDefBase.RevisionsAndGuidOmission.Guid;
			}
		}

		[XmlIgnore]
		public override bool IsTestableNode
		{
			get
			{
				return true;
			}
		}

		public CalcDef ArgValue
		{
			get
			{
				if (this._argValue == null)
				{
					this._argValue = new CalcDef(this);
				}
				return this._argValue;
			}
			// Assigning a CalcDef binds it to this node but raises no change notification; only
			// ArgExpression notifies.
			set
			{
				this._argValue = value;
				if (this._argValue != null)
				{
					this._argValue.SetParent(this);
				}
			}
		}

		[XmlIgnore]
		public string ArgExpression
		{
			get { return ArgValue.FormulaText; }
			set
			{
				// Notifies only when the text actually differs, so writing the same text again
				// raises no event.
				if (value != ArgValue.FormulaText)
				{
					ArgValue.FormulaText = value;
					OnPropertyChanged("ArgExpression");
				}
			}
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			var changesFound = false;
			var editedValueDef = (ReturnValueDef) editedDef;
			if (ArgValue.FormulaText != editedValueDef.ArgValue.FormulaText)
			{
				changesFound = true;
				AddStandardChangeMessage(messages, "value", ArgValue.FormulaText, editedValueDef.ArgValue.FormulaText);
			}
			return changesFound;
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			var retVal = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			// The search text must already be in lower case to match, because only the formula
			// side is lowercased.
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions &&
			    ArgValue.FormulaText.ToLower().IndexOf(searchText) > -1)
			{
				retVal |= RuleTextSearchContext.Expressions;
			}
			return retVal;
		}

	}
}
