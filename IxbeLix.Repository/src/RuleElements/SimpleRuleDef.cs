using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an "if" rule: the sub rules run when the condition evaluates to <b>true</b>.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SimpleRuleDef : RuleElementDef, IContainsRuleElements, IContainsContextVersionSettings
	{
		private CalcDef _condition;
		private RuleElementDefCollection _subRules;
		private bool _hasContextVersionSettings;
		private string _versionEffectiveDateFieldName;
		private string _versionCreatedDateFieldName;

		#region Constructors

		public SimpleRuleDef()
		{
		}

		public SimpleRuleDef(string conditionExpression)
		{
			// Goes through ConditionExpression, which creates the Condition CalcDef with this rule
			// as parent.
			ConditionExpression = conditionExpression;
		}

		public SimpleRuleDef(string name, string conditionExpression)
			: base(name)
		{
			ConditionExpression = conditionExpression;
		}

		#endregion Constructors

		#region Properties

		[XmlAttribute]
		public override RuleElementType RuleElementType
		{
			get { return RuleElementType.SimpleRule; }
		}

		/// <summary>
		/// Gets or sets the condition of the rule.
		/// </summary>
		public CalcDef Condition
		{
			get { return _condition ?? (_condition = new CalcDef(this)); }
			set
			{
				// Assigning the current condition again does nothing, so its parent is not
				// cleared.
				if (_condition == value)
					return;
				_condition?.SetParent(null);
				_condition = value;
				_condition?.SetParent(this);
				OnPropertyChanged("Condition");
			}
		}

		/// <summary>
		/// Gets or sets the text of the condition.
		/// </summary>
		[XmlIgnore]
		public string ConditionExpression
		{
			get { return Condition.FormulaText; }
			// No change event is raised here. Only replacing the Condition object itself notifies.
			set { Condition.FormulaText = value; }
		}

		/// <summary>
		/// Gets or sets the rules that run when the condition is true.
		/// </summary>
		public RuleElementDefCollection SubRules
		{
			get { return _subRules ?? (_subRules = new RuleElementDefCollection(this)); }
			set
			{
				_subRules = value;
				if (_subRules != null)
					_subRules._itemParent = this;
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool SubRulesSpecified
		{
			// XmlSerializer consults this to decide whether to write SubRules, so an unset or
			// empty collection is omitted. The setter ignores whatever the deserializer passes.
			get { return _subRules != null && _subRules.Count > 0; }
			set { }
		}

		[XmlIgnore]
		RuleElementDefCollection IContainsRuleElements.RuleElements
		{
			get { return SubRules; }
			set { SubRules = value; }
		}

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				// A rule with no parent has no collection to belong to. The name goes into the
				// message to identify which rule.
				if (Parent == null)
					throw new RuleException("Parent has not been set for '" + Name + "'");
				return Parent.GetChildCollection(typeof(RuleElementDef));
			}
		}

		#endregion Properties

		#region IContainsContextVersionSettings

		public bool HasContextVersionSettings
		{
			get { return _hasContextVersionSettings; }
			// Unlike the model properties, this flag raises no change notification.
			set { _hasContextVersionSettings = value; }
		}

		public string VersionEffectiveDateFieldName
		{
			get
			{
				// Stored in invariant-culture form and converted back on read. Null or empty
				// storage reads as the default "Today()".
				if (!string.IsNullOrEmpty(_versionEffectiveDateFieldName))
					return GetStringFromInvariantCulture(_versionEffectiveDateFieldName);

				return "Today()";
			}
			set { _versionEffectiveDateFieldName = SetStringToInvariantCulture(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool VersionEffectiveDateFieldNameSpecified
		{
			// Omits the value from the XML when it equals the default. This includes an explicitly
			// set "Today()", which reads back the same.
			get { return VersionEffectiveDateFieldName != "Today()"; }
		}

		public string VersionCreatedDateFieldName
		{
			get
			{
				if (!string.IsNullOrEmpty(_versionCreatedDateFieldName))
					return GetStringFromInvariantCulture(_versionCreatedDateFieldName);

				return "Today()";
			}
			set { _versionCreatedDateFieldName = SetStringToInvariantCulture(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool VersionCreatedDateFieldNameSpecified
		{
			get { return VersionCreatedDateFieldName != "Today()"; }
		}

		#endregion IContainsContextVersionSettings

		#region Methods

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] { Condition };
		}

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			// RuleElementDef and any subclass of it map to SubRules. Any other member type is
			// unsupported and throws.
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef), collectionMemberType))
				return SubRules;
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { SubRules };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			ChangeCalcExpressionAsNeeded(Condition, e);

			// Each sub rule refactors itself, so nested rules are reached through recursion.
			for (int index = 0; index < SubRules.Count; index++)
				SubRules[index].HandleRuleRefactor(e);

			foreach (RuleElementVersion version in Versions)
				version.HandleRuleRefactor(e);
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);

			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			var otherDef = (SimpleRuleDef)editedDef;

			// Only the condition text is compared. Changes inside SubRules are not reported by
			// this method.
			if (ConditionExpression != otherDef.ConditionExpression)
			{
				AddStandardChangeMessage(messages, "rule expression", ConditionExpression, otherDef.ConditionExpression);
				return true;
			}

			return false;
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext retVal = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions
				&& Condition.FormulaText.ToLower().IndexOf(searchText) > -1)
			{
				retVal |= RuleTextSearchContext.Expressions;
			}

			// Sub rules are searched only when asked, and their flags are merged into this rule's
			// result.
			if (recurseIntoChildren)
			{
				foreach (RuleElementDef child in SubRules)
					retVal |= child.ContainsText(searchMode, searchText, recurseIntoChildren);
			}

			return retVal;
		}

		#endregion Methods
	}
}
