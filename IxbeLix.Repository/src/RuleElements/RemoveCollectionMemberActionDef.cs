/*
 * Defines a rule action that removes one member from a collection, with both the collection and
 * the member index held as owned CalcDef expressions. The text properties read and write those
 * expressions' FormulaText. When a CalcDef's formula changes, it calls back through
 * IHandleCalcDefFormulaTextChanged so that editors see both text properties change. The class also
 * provides per-property editor validation, build-time validation, difference messages, a display
 * name, expression text search and rename refactoring of the collection expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.RuleElements
{

	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RemoveCollectionMemberActionDef : RuleActionDef, IHandleCalcDefFormulaTextChanged
	{

		private CalcDef _collection;
		private CalcDef _memberIndex;

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsAllowedInParentContext
		{
			get
			{
				if (ThisRuleSet == null)
					return true;
				if (ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet)
					return false;
				// Inside a sequential or equivalent restricted rule set, the action may not sit
				// directly under the rule set itself, but it may sit inside a nested element.
				return (!ThisRuleSet.IsSequentialOrEquivRestrictedRuleSet || Parent != ThisRuleSet);
			}
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.RemoveCollectionMember; }
		}

		public RemoveCollectionMemberActionDef() : this(null, null)
		{
		}

		/// <summary>
		/// Going through the lazy getters creates both CalcDefs, owned by this action, before their
		/// texts are set.
		/// </summary>
		public RemoveCollectionMemberActionDef(string collectionName, string memberIndexExpression)
		{
			Collection.FormulaText = collectionName;
			MemberIndex.FormulaText = memberIndexExpression;
		}

		/// <summary>
		/// Keys are the text property names used in change notifications; any other name falls
		/// through to the base rules.
		/// </summary>
		protected override string ValidateProperty(string name)
		{
			string errorMessage = null;
			if (name == "CollectionName")
			{
				if (string.IsNullOrEmpty(CollectionName))
					errorMessage = "Collection name is required.";
			}
			else if (name == "MemberIndexExpression")
			{
				if (string.IsNullOrEmpty(MemberIndexExpression))
					errorMessage = "Member index is required.";
			}
			else
			{
				errorMessage = base.ValidateProperty(name);
			}
			return errorMessage;
		}

		[ModelProperty]
		public CalcDef Collection
		{
			get
			{
				if (this._collection == null)
				{
					this._collection = new CalcDef(this);
				}
				return this._collection;
			}
			set
			{
				// Change notification fires only for a different instance. The reparenting runs
				// for any non-null value, so assigning the same CalcDef again still binds it to
				// this action.
				if (!ReferenceEquals(this._collection, value))
				{
					this._collection = value;
					OnPropertyChanged("Collection");
				}
				if (this._collection != null)
				{
					this._collection.SetParent(this);
				}
			}
		}

		[ModelProperty]
		public CalcDef MemberIndex
		{
			get
			{
				if (this._memberIndex == null)
				{
					this._memberIndex = new CalcDef(this);
				}
				return this._memberIndex;
			}
			set
			{
				if (!ReferenceEquals(this._memberIndex, value))
				{
					this._memberIndex = value;
					OnPropertyChanged("MemberIndex");
				}
				if (this._memberIndex != null)
				{
					this._memberIndex.SetParent(this);
				}
			}
		}

		/// <summary>
		/// XmlIgnore keeps the collection text out of the XML, where it is carried by Collection
		/// instead.
		/// </summary>
		[XmlIgnore]
		public string CollectionName
		{
			get { return Collection.FormulaText; }
			set { Collection.FormulaText = value; }
		}

		public string MemberIndexExpression
		{
			get { return MemberIndex.FormulaText; }
			set { MemberIndex.FormulaText = value; }
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			var changesFound = false;
			var edited = (RemoveCollectionMemberActionDef) editedDef;
			if (this.CollectionName != edited.CollectionName)
			{
				changesFound = true;
				AddStandardChangeMessage(messages, "collection name", this.CollectionName, edited.CollectionName);
			}
			if (this.MemberIndexExpression != edited.MemberIndexExpression)
			{
				changesFound = true;
				AddStandardChangeMessage(messages, "member index", this.MemberIndexExpression, edited.MemberIndexExpression);
			}
			return changesFound;
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// The collection expression is rewritten here; each stored version then applies the
			// same rename to itself.
			ChangeCalcExpressionAsNeeded(Collection, e);
			foreach (RuleElementVersion rev in Versions)
			{
				rev.HandleRuleRefactor(e);
			}
		}

		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return "Remove Collection Member"; }
		}

		[XmlIgnore]
		public override string AuthoringContextName
		{
			get
			{
				// A blank or whitespace collection name gives "<Remove Collection Member>".
				// Otherwise, collection "Orders" with index "2" gives "Remove Orders(2)".
				if (this.CollectionName.Trim() == string.Empty)
					return "<" + this.AuthoringElementTypeName + ">";
				return "Remove " + this.CollectionName + "(" + this.MemberIndexExpression + ")";
			}
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_InvalidName(this, false, this.Name, false, errors);
			// A whitespace-only formula counts as missing, the same as an empty one.
			if (Collection == null || string.IsNullOrWhiteSpace(Collection.FormulaText))
			{
				errors.Add(RepositoryValidationErrors.TargetCollectionIsRequired(this));
			}
			if (MemberIndex == null || MemberIndex.FormulaText.Trim() == string.Empty)
			{
				errors.Add(RepositoryValidationErrors.MemberIndexIsRequired(this));
			}
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			var retVal = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			// The formula texts are lowercased but searchText is not, so a match needs lowercase
			// search text: "orders" finds "Orders", while "Orders" does not.
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions &&
				(Collection.FormulaText.ToLower().IndexOf(searchText) > -1 ||
					MemberIndex.FormulaText.ToLower().IndexOf(searchText) > -1))
			{
				retVal |= RuleTextSearchContext.Expressions;
			}
			return retVal;
		}

		/// <summary>
		/// The callback does not say which CalcDef changed, so both text properties are announced.
		/// </summary>
		void IHandleCalcDefFormulaTextChanged.OnCalcDefFormulaTextChanged()
		{
			OnPropertyChanged("CollectionName");
			OnPropertyChanged("MemberIndexExpression");
		}
	}
}
