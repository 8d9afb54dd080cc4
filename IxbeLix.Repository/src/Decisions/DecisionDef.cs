/*
 * Models a decision, an element of the rule application's Decisions collection that owns decision
 * fields, rule sets and an optional vocabulary. Inputs and outputs are filtered from the fields by
 * flag. The DecisionStart rule set is created on demand at the front of the rule sets. Text
 * search, refactoring and name resolution all walk the child collections, and the catalog state
 * always comes from the parent.
 */
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using System.Collections.Generic;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Decisions
{
	[System.Serializable]
	[XmlType(TypeName = "Decisions_DecisionDef", Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[XmlRoot(ElementName = "Decisions_DecisionDef", Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DecisionDef : RuleRepositoryDefBase, IContainsRuleElements, IContainsVocabulary, IContainsContextVersionSettings, INameResolver
	{
		#region events

		public event RuleRepositoryDefChangeEventHandler DecisionChanged;

		/// <summary>
		/// Passes this decision as the changed def, while sender comes from the caller. With no
		/// subscribers nothing happens.
		/// </summary>
		internal void FireDecisionChanged(object sender)
		{
			if (DecisionChanged != null)
			{
				DecisionChanged(sender, new RuleRepositoryDefChangeEventArgs(this));
			}
		}

		#endregion

		#region Constructors

		public DecisionDef()
		{
		}

		public DecisionDef(string name)
		: base(name)
		{
		}

		internal DecisionDef(IParent parent)
		: base(parent)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Deferred: the filter runs over Fields each time the result is enumerated. A field
		/// carrying both the Input and Output flags appears in both Inputs and Outputs.
		/// </summary>
		internal IEnumerable<DecisionFieldDef> Inputs()
		{
			return Fields.Where(fld => fld.DecisionFieldType.HasFlag(DecisionFieldType.Input));
		}

		internal IEnumerable<DecisionFieldDef> Outputs()
		{
			return Fields.Where(fld => fld.DecisionFieldType.HasFlag(DecisionFieldType.Output));
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Requires Parent to be set; the collection itself is read from the rule application.
		/// </summary>
		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				if (Parent == null)
				{
					throw new RuleException("Parent has not been set for 'DecisionStart'");
				}
				return ThisRuleApp.Decisions;
			}
		}

		/// <summary>
		/// Only rule set types, RuleSetDefBase or its subclasses, map to a collection. Any other
		/// type throws, field types included.
		/// </summary>
		public override RuleRepositoryDefCollection GetChildCollection(System.Type collectionMemberType)
		{
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(RuleSetDefBase), collectionMemberType))
			{
				return RuleSets;
			}
			throw new System.ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		/// <summary>
		/// When a vocabulary is set, its children come before the fields and rule sets in the
		/// returned order.
		/// </summary>
		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			if (Vocabulary == null)
			{
				return new RuleRepositoryDefCollection[]
					{
						Fields,
						RuleSets
					};
			}

			return new RuleRepositoryDefCollection[]
					{
						Vocabulary.GetAllChildren(),
						Fields,
						RuleSets
					};
		}

		/// <summary>
		/// Merges this def's own match with every descendant's match using |, so with recursion on
		/// the result covers the whole subtree.
		/// </summary>
		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			if (recurseIntoChildren)
			{
				foreach (RuleRepositoryDefCollection coll in GetAllChildCollections())
					foreach (RuleRepositoryDefBase child in coll)
						result |= child.ContainsText(searchMode, searchText, true);
			}
			return result;
		}

		/// <summary>
		/// Children are refactored first, and they are skipped for a read-only catalog. This
		/// decision's own step runs in either case.
		/// </summary>
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// Process children first
			if (!CatalogState.IsReadOnly())
			{
				foreach (var field in Fields)
					field.HandleRuleRefactor(e);
				if (Vocabulary != null)
					Vocabulary.HandleRuleRefactor(e);
				for (var r = 0; r < RuleSets.Count; r++)
					RuleSets[r].HandleRuleRefactor(e);
			}

			// Handle this Def type
			if (e.RefactorType == RuleRefactorType.CollectInvalidFunctionNames)
			{
				// Adds this decision's name unless it is itself the def being checked.
				var args = (CollectInvalidFunctionNamesEventArgs)e;
				if (args.Def.Guid != Guid)
					args.Add(Name, Guid);
			}
		}


		#endregion
				
		#region Additional child collections

		DefCollection<DecisionFieldDef> _fields;
		/// <summary>
		/// Created on first read, so it is never null. An assigned collection has its item parent
		/// set to this decision.
		/// </summary>
		public DefCollection<DecisionFieldDef> Fields { get { return _fields ?? (_fields = new DefCollection<DecisionFieldDef>(this)); } set { _fields = value;if (_fields != null) _fields._itemParent = this; } }

		RuleElementDefCollection _ruleSets;
		public RuleElementDefCollection RuleSets { get { return _ruleSets ?? (_ruleSets = new RuleElementDefCollection(this)); } set { _ruleSets = value; if (_ruleSets != null) _ruleSets._itemParent = this; } }

		VocabularyDef _vocabulary;

		public VocabularyDef Vocabulary
		{
			get { return _vocabulary; }
			// A non-null vocabulary is detached and then attached to this decision.
			set
			{
				_vocabulary = value;
				if (_vocabulary != null)
				{
					_vocabulary.SetParent(null);
					_vocabulary.SetParent(this);
				}
			}
		}

		#endregion

		#region Context Version Settings

		public bool HasContextVersionSettings { get; set; }

		string _versionEffectiveDateFieldName;
		/// <summary>
		/// An unset or empty value reads as "Today()", and the Specified flag below is then false,
		/// so XmlSerializer omits the value. An explicit "Today()" is left out the same way.
		/// </summary>
		public string VersionEffectiveDateFieldName { get { return !string.IsNullOrEmpty(_versionEffectiveDateFieldName) ? GetStringFromInvariantCulture(_versionEffectiveDateFieldName) : "Today()"; } set { _versionEffectiveDateFieldName = SetStringToInvariantCulture(value); } }
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionEffectiveDateFieldNameSpecified { get { return this.VersionEffectiveDateFieldName != "Today()"; } }

		string _versionCreatedDateFieldName;
		public string VersionCreatedDateFieldName { get { return !string.IsNullOrEmpty(_versionCreatedDateFieldName) ? GetStringFromInvariantCulture(_versionCreatedDateFieldName) : "Today()"; } set { _versionCreatedDateFieldName = SetStringToInvariantCulture(value); } }
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionCreatedDateFieldNameSpecified { get { return this.VersionCreatedDateFieldName != "Today()"; } }

		#endregion

		#region Special RuleSet Properties

		/// <summary>
		/// Reading this can change RuleSets. When no rule set named DecisionStart exists, one with
		/// explicit fire mode and sequential run-once is created and inserted at index 0.
		/// </summary>
		[XmlIgnore]
		public RuleSetDef DecisionStart
		{
			get
			{
				RuleSetDef oRS = (RuleSetDef)RuleSets["DecisionStart"];
				if (oRS == null)
				{
					oRS = new RuleSetDef("DecisionStart")
					{
						FireMode = RuleSetFireMode.Explicit,
						RunMode = RuleSetRunMode.SequentialRunOnce
					};
					RuleSets.Insert(0, oRS);
				}
				return oRS;
			}
		}

		#endregion

		#region IContainsRuleElements Members

		RuleElementDefCollection IContainsRuleElements.RuleElements { get { return RuleSets; } set { RuleSets = value; } }

		#endregion

		#region INameResolver Members

		/// <summary>
		/// Resolves names starting at startIndex. Only at index 0 may the first name be this
		/// decision or the rule application. At any index, the name with indexers stripped is tried
		/// as a field and then as a rule element in RuleSets. For example, ["Total", "Amount"] at
		/// index 0 finds field Total and lets it resolve the rest.
		/// </summary>
		RuleRepositoryDefBase INameResolver.FindDef(string[] names, int startIndex)
		{
			if (null == names || 0 == names.Length || startIndex >= names.Length)
				return null;

			if (0 == startIndex)
			{
				// If this decision's name matches, return this
				if (names[0].Equals(Name, System.StringComparison.Ordinal))
					return this;

				// If the rule application's name matches, search its top-level elements
				var oRuleApp = GetRuleApp();
				if (oRuleApp != null && string.Equals(names[0], oRuleApp.Name, System.StringComparison.Ordinal))
				{
					var oDef = ((INameResolver)oRuleApp).FindDef(names, 0);
					if (oDef != null)
						return oDef;
				}
			}

			// That completes the considerations specific to index 0.  After index 0, we 
			// take into account global names, then calculate all of the other names that
			// are within scope at the requested index which is greater than 0.  IOW,
			// there is more searching to be done that is identical to any index.

			var sTargetName = EntityDef.RemoveIndexersRegex.Replace(names[startIndex], string.Empty);

			INameResolver oPotentialFieldMatch = Fields[sTargetName];
			if (oPotentialFieldMatch != null)
			{
				var oDef = oPotentialFieldMatch.FindDef(names, startIndex);
				if (oDef != null)
					return oDef;
			}

			var oPotentialMacroMatch = EntityDef.SearchRuleElements(RuleSets, sTargetName);
			if (oPotentialMacroMatch != null)
			{
				// A rule element that matches the last name is the result. Otherwise the next name
				// is resolved inside that element when it can resolve names.
				if (startIndex == names.Length - 1)
				{
					return oPotentialMacroMatch;
				}

				INameResolver iniRuleElement = oPotentialMacroMatch as INameResolver;
				if (iniRuleElement != null)
				{
					var oDef = iniRuleElement.FindDef(names, startIndex + 1);
					if (oDef != null)
						return oDef;
				}
			}

			return null;
		}

		#endregion

		#region IMapsToXmlElement Members

		/// <summary>
		/// Taken from the parent, so Parent must be set; assignments are ignored.
		/// </summary>
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
        public override CatalogState CatalogState { get { return Parent.CatalogState; } set {  } }

		#endregion
	}
}
