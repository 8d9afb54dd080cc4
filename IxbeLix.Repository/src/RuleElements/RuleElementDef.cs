using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Base class for the elements a rule set is made of: rules, actions, decision tables and
	/// language rules. An element can have versions that replace it by date.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[XmlInclude(typeof(RuleSetDefBase))]
	[XmlInclude(typeof(Vocabulary.TemplateValueDef))]
	[XmlInclude(typeof(LanguageRuleDef))]
	[XmlInclude(typeof(DecisionTables.DecisionTableDef))]
	[XmlInclude(typeof(SimpleRuleDef))]
	[XmlInclude(typeof(WhileRuleDef))]
	[XmlInclude(typeof(ExclusiveRuleDefaultRootDef))]
	[XmlInclude(typeof(ExclusiveRuleDef))]
	[XmlInclude(typeof(RuleActionDef))]
	[XmlInclude(typeof(RuleSetParameterDef))]
	[XmlInclude(typeof(ForEachActionDef))]
	[XmlInclude(typeof(MapDataActionDef))]
	[XmlInclude(typeof(ExecuteMemberRuleSetActionDef))]
	[XmlInclude(typeof(DeactivateCategoryActionDef))]
	[XmlInclude(typeof(ActivateCategoryActionDef))]
	[XmlInclude(typeof(DeactivateRuleSetActionDef))]
	[XmlInclude(typeof(ActivateRuleSetActionDef))]
	[XmlInclude(typeof(HaltRuleSetActionDef))]
	[XmlInclude(typeof(CopyCollectionActionDef))]
	[XmlInclude(typeof(SortCollectionActionDef))]
	[XmlInclude(typeof(SetValueActionDef))]
	[XmlInclude(typeof(SetFieldInvalidActionDef))]
	[XmlInclude(typeof(SendMailActionDef))]
	[XmlInclude(typeof(RemoveCollectionMemberActionDef))]
	[XmlInclude(typeof(FireNotificationActionDef))]
	[XmlInclude(typeof(ExecuteJavaScriptFunctionActionDef))]
	[XmlInclude(typeof(ExecuteMethodActionDef))]
	[XmlInclude(typeof(RefreshFieldsActionDef))]
	[XmlInclude(typeof(FireEventActionDef))]
	[XmlInclude(typeof(ExecuteWorkflowActionDef))]
	[XmlInclude(typeof(ExecuteRestServiceActionDef))]
	[XmlInclude(typeof(ExecuteWebServiceOperationActionDef))]
	[XmlInclude(typeof(ExecuteXPathQueryActionDef))]
	[XmlInclude(typeof(ExecuteSqlQueryActionDef))]
	[XmlInclude(typeof(ExecuteActionDef))]
	[XmlInclude(typeof(DeclareVariableActionDef))]
	[XmlInclude(typeof(CopyEntityActionDef))]
	[XmlInclude(typeof(ClearCollectionActionDef))]
	[XmlInclude(typeof(AddCollectionMemberActionDef))]
	[XmlInclude(typeof(ExecuteDecisionActionDef))]
	public abstract class RuleElementDef : RuleRepositoryDefBase, IRuleElementDef, IHaveHintTable, IPlatformSupport
	{
		private RuleElementVersionCollection _versions;

		#region Constructors

		protected RuleElementDef()
		{
		}

		protected RuleElementDef(string name)
			: base(name)
		{
		}

		internal RuleElementDef(IParent parent)
			: base(parent)
		{
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets the kind of the rule element.
		/// </summary>
		[XmlAttribute]
		public abstract RuleElementType RuleElementType { get; }

		/// <summary>
		/// Gets whether the element may stand in its current parent (for drag and drop, cut and
		/// paste).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public virtual bool IsAllowedInParentContext
		{
			get { return true; }
		}

		/// <summary>
		/// Gets whether the element is authored as one unit whose child rule elements belong to
		/// it (a language rule); plain elements are not.
		/// </summary>
		[XmlIgnore]
		public virtual bool IsAuthoringContainer
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the nearest element, this one or one of its ancestors, that is an authoring
		/// container (see <see cref="IsAuthoringContainer"/>); null when there is none.
		/// </summary>
		[XmlIgnore]
		public RuleElementDef ThisAuthoringContainer
		{
			get
			{
				for (RuleRepositoryDefBase def = this; def != null; def = def.Parent)
				{
					RuleElementDef element = def as RuleElementDef;
					if (element != null && element.IsAuthoringContainer)
						return element;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets or sets the versions of this element.
		/// </summary>
		public RuleElementVersionCollection Versions
		{
			get { return _versions ?? (_versions = new RuleElementVersionCollection(this)); }
			set
			{
				_versions = value;
				if (_versions != null)
					_versions._itemParent = this;
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionsSpecified
		{
			get { return _versions != null && _versions.Count > 0; }
			set { }
		}

		/// <summary>
		/// Gets whether the element belongs to a decision.
		/// </summary>
		[XmlIgnore]
		public bool IsDecisionRule
		{
			get { return ThisDecision != null; }
		}

		#endregion Properties

		/// <summary>
		/// Returns a copy of this element with the same reference GUIDs.
		/// </summary>
		public new RuleElementDef CopyWithSameGuids()
		{
			return (RuleElementDef)base.CopyWithSameGuids();
		}

		/// <summary>
		/// Clears all the entries in the Default Language Hint attribute table.
		/// </summary>
		public void ClearLanguageHintTable()
		{
			((IHaveHintTable)this).HintTable.Clear();
		}

		XmlSerializableStringDictionary IHaveHintTable.HintTable
		{
			// The hint table lives in the Attributes entry under the reserved key.
			get { return Attributes[ReservedIxbeLixTokenKey]; }
		}

		bool IPlatformSupport.SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error) => SupportsPlatform(platform, out error);

		/// <summary>
		/// By default every platform is supported; subclasses override this to refuse some.
		/// </summary>
		internal virtual bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error) { error = null; return true; }
	}
}
