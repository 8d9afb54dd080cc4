/*
 * Models a rule set: an ordered collection of rule elements plus parameters, an optional
 * vocabulary and run and fire settings, placed either under an entity, field or decision or
 * independently at application level. Independence is found by walking the parent chain. It can be
 * pinned by a non-serialized override that reparenting clears, and it forces Explicit firing and
 * SequentialRunOnce running through the property getters. Names resolve through GetRuleSet and
 * INameResolver.FindDef, searching parameters, declared variables, decisions and the execution
 * context in turn. Refactoring events pass to parameters, vocabulary, rules and versions.
 * Validation, change detection and platform checks all read these derived settings.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Vocabulary;
using System.ComponentModel;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Decisions;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.RuleElements
{
	[Serializable]
    [XmlInclude(typeof(RuleFlowDef))]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    /// <summary>
    /// RuleSets are homogenous groups of executable criteria that live as procedural units under entities.
    /// </summary>
	public class RuleSetDef : RuleSetDefBase, IRuleSetDef, INameResolver, IContainsContextVersionSettings, IContainsVocabulary, IContainsIHaveHintTables
	{
		#region Serialized Fields

		/// <summary>
		/// Event handler fields are excluded from serialization, so subscribers are not carried
		/// along with a serialized rule set.
		/// </summary>
		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _fireModeChanged;
		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _parametersChanged;
		private RuleElementDefCollection _rules;
		private RuleSetFireMode _fireMode;
		/// <summary>
		/// The stored default is Sequential, but the RunMode getter hides it for independent sets
		/// and reports SequentialRunOnce instead.
		/// </summary>
		private RuleSetRunMode _runMode = RuleSetRunMode.Sequential;
        private string _versionEffectiveDateFieldName;
        private string _versionCreatedDateFieldName;
        private bool _hasContextVersionSettings;
        private const bool DefaultActivationDefault = true;
        private VocabularyDef _vocabulary;
        private RuleSetParameterDefCollection _parameters;
        /// <summary>
        /// Defaults to true; DefaultActivationSpecified relies on this default to decide whether
        /// the value is written.
        /// </summary>
        private bool _defaultActivation = DefaultActivationDefault;

        /// <summary>
        /// When set, this overrides the parent-chain walk in IsIndependent. OnSetParent resets it
        /// to null, so it lasts only until the next reparenting.
        /// </summary>
        [NonSerialized] 
        private bool? _isIndependentOverride;
				
		#endregion

		public RuleSetDef()
		{
		}

		/// <summary>
		/// Constructor populates the Name property.
		/// </summary>
		/// <param name="name"></param>
		public RuleSetDef(string name)
			: base(name)
		{
		}

        #region Public Properties

        [EditorBrowsable(EditorBrowsableState.Never), XmlIgnore]
        public override bool IsAllowedInParentContext => true;

        [XmlAttribute]
        public override RuleElementType RuleElementType => RuleElementType.RuleSet;

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the specified ruleset given a relative RuleSet path.
        /// Not valid for ruleset parameters.
        /// </summary>
        public RuleSetDef GetRuleSet(string relativeRuleSetPath)
        {
            // A null, empty or whitespace path gives null without any lookup.
            if (string.IsNullOrWhiteSpace(relativeRuleSetPath))
                return null;
            var match = EntityDef.RuleSetPathParse.Match(relativeRuleSetPath);
            if (!match.Success)
            {
                // A path that does not match RuleSetPathParse is treated as a bare name and
                // searched in order: the owning entity (skipped for independent sets), then the
                // decision's rule sets for decision rules, then the rule application. The first
                // non-null hit wins.
                string ruleSetName = relativeRuleSetPath;
                RuleSetDef ruleSetDef = null;
                var entityDef = ThisEntity;
                if (entityDef != null && !IsIndependent)
                    ruleSetDef = entityDef.RuleElements[ruleSetName] as RuleSetDef;
                if (ruleSetDef != null)
                    return ruleSetDef;
                if (IsDecisionRule)
                    ruleSetDef = ThisDecision.RuleSets[ruleSetName] as RuleSetDef;
                if (ruleSetDef != null)
                    return ruleSetDef;
                var ruleAppDef = ThisRuleApp;
                if (ruleAppDef != null)
                    ruleSetDef = ruleAppDef.GetRuleSet(ruleSetName);
                return ruleSetDef;
            }
            else
            {
                // Group 1 is the containing path and group 2 the rule set name within it.
                string ruleSetName = match.Groups[2].Value;
                IContainsFields containsFields = null;
                if (IsDecisionRule)
                {
                    // For decision rules, the container resolves through FindDef. An entity-typed
                    // decision field is replaced by its entity definition; a decision field of any
                    // other type leaves the container null, so the method returns null.
                    var containingDef = FindDef(match.Groups[1].Value);
                    if (containingDef is DecisionFieldDef decisionDef)
                    {
                        if (decisionDef.DataType == DataType.Entity)
                            containsFields = ThisRuleApp.Entities[decisionDef.DataTypeEntityName];
                    }
                    else
                        containsFields = containingDef as IContainsFields;

                }
                else
                    containsFields = GetFieldOrEntity(match.Groups[1].Value);
                // When no container is found, the result is null rather than a search of the
                // application.
                return containsFields != null ? EntityDef.GetRuleSet(containsFields, ruleSetName, ThisRuleApp) : null;
            }
        }

        public RuleElementDef[] GetAllRuleElements()
        {
            List<RuleElementDef> allRules = new List<RuleElementDef>();
            // Flattens the rule tree recursively into a new list, so the returned array is a
            // snapshot that later edits to Rules do not change.
            EntityDef.GetAllRuleElementsRecurse(Rules, allRules);
            return allRules.ToArray();
        }

        [TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
        public void ClearAllLanguageRuleHintTables()
        {
            ((IContainsIHaveHintTables) this).VisitIHaveHintTables(hintTableOwner => hintTableOwner.ClearLanguageHintTable());
        }

        void IContainsIHaveHintTables.VisitIHaveHintTables(Action<IHaveHintTable> action)
        {
            // Acts on every rule element in the flattened tree, not only the top-level Rules.
            foreach (RuleElementDef rule in GetAllRuleElements())
            {
                action(rule);
            }
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // Read-only catalog states make the whole refactor a no-op, including the vocabulary,
            // rules and versions.
            if (CatalogState.IsReadOnly())
                return;

            switch (e.RefactorType)
            {
                case RuleRefactorType.DefRenaming:
                    var nameChange = (DefNameRefactorEventArgs)e;
                    // Only independent sets hold entity-typed parameters to update. The new name
                    // is applied through AfterRenamedCallbacks, so it happens after the rename
                    // rather than during the event.
                    if (IsIndependent && nameChange.Def is EntityDef)
                    {
                        for (var i = 0; i < Parameters.Count; ++i)
                        {
                            // paramDef is declared inside the loop body, so each callback captures
                            // its own parameter, not the last one seen.
                            var paramDef = Parameters[i];
                            if (paramDef.DataTypeEntityName == nameChange.OldName)
                            {
                                nameChange.AfterRenamedCallbacks.Add(() => paramDef.DataTypeEntityName = nameChange.NewName);
                            }
                        }
                    }

                    break;
            }

            Vocabulary?.HandleRuleRefactor(e);

            // The two name-collecting refactor types stop after the vocabulary, so rules and
            // versions are not visited for them.
            switch(e.RefactorType)
            {
                case RuleRefactorType.CollectInvalidFunctionNames:
                case RuleRefactorType.CollectInvalidTemplateNames:
                    return;
            }

            for (int i = 0; i < Rules.Count; ++i)
            {
                Rules[i].HandleRuleRefactor(e);
            }

            foreach (RuleElementVersion ruleElementVersion in Versions)
            {
                ruleElementVersion.HandleRuleRefactor(e);
            }
        }

        public IContainsFields GetFieldOrEntity(string relName)
        {
            // Rule sets that are not independent delegate the whole path to their owning entity.
            if (!IsIndependent)
                return ThisEntity.GetFieldOrEntity(relName);

            var match = EntityDef.RelPathParse.Match(relName);
            if (!match.Success)
                return null;
            // For independent sets, the first path segment must name a parameter of Entity data
            // type. Any other parameter type, or a missing parameter, gives null.
            var param = Parameters[match.Groups[1].Value];
            if (param == null || param.DataType != DataType.Entity)
                return null;
            var nextEntity = ThisRuleApp.Entities[param.DataTypeEntityName];
            match = match.NextMatch();
            // A single-segment path resolves to the parameter's entity itself; longer paths
            // continue from that entity's field named by the next segment.
            if (!match.Success)
                return nextEntity;
            FieldDef nextField = nextEntity == null ? null : nextEntity.Fields[match.Groups[1].Value];
            return nextField == null ? null : EntityDef.GetFieldOrEntityRecurse(match, nextField, true);
        }

        #endregion Public Methods

        #region Protected and Internal Methods

        /// <summary>
        /// Is the RuleSetDef defined at the root level of an application?
        /// </summary>
        [XmlIgnore]
        public bool IsIndependent
        {
            get
            {
                // An override set through SetIndependentOverride takes precedence over the
                // ancestor walk.
                if (_isIndependentOverride.HasValue)
                    return _isIndependentOverride.Value;

                var p = Parent;
                while (p != null)
                {
                    // For example, RuleSetDef under a rule set root under the application reaches
                    // a null parent without meeting a field, entity or decision, so the set is
                    // independent.
                    if (p is FieldDef || p is EntityDef || p is DecisionDef)
                        break;

                    p = p.Parent;
                }
                return p == null;
            }
            // The empty setter discards any assigned value; independence is always derived.
            set { }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetIndependentOverride(bool isOverride)
        {
            _isIndependentOverride = isOverride;
        }

        protected override void OnSetParent(IParent oldParent)
        {
            // Moving the rule set invalidates any pinned independence, so the next read walks the
            // new parent chain.
            _isIndependentOverride = null;
        }

        /// <summary>
        /// Is the Ruleset defined solely within complex fields?
        /// </summary>
        [XmlIgnore]
        public bool IsContextRuleSet
        {
            get
            {
                var p = Parent;
                while (p != null)
                {
                    // True when any ancestor, not only the direct parent, is a FieldDef; such a
                    // set is never independent.
                    if (p is FieldDef)
                        break;

                    p = p.Parent;
                }
                return p != null;
            }
        }

        /// <summary>
        /// Get context rule set parent
        /// </summary>
        public RuleRepositoryDefBase GetExecutionContext()
        {
            var p = Parent;
            while (p != null)
            {
                // Returns the nearest enclosing field, entity, decision or application, or null
                // for a detached rule set.
                if (p is FieldDef
                    || p is EntityDef
                    || p is DecisionDef
                    || p is RuleApplicationDef)
                    return p;
                p = p.Parent;
            }
            return null;
        }

        /// <summary>
        /// Indexed collection of RuleSetParameterDef elements.
        /// </summary>
		public RuleSetParameterDefCollection Parameters
        {
			[IxbeLix.Annotations.InstantHandle]
            get { return _parameters ?? (_parameters = new RuleSetParameterDefCollection(this)); }
            set
            {
				// The body runs only when UpdateReferenceReturnChangeFlag reports a change. The
				// new collection is then re-owned, the application is told through a
				// RuleSetParametersRefactorEventArgs so references can follow, and
				// ParametersChanged is raised.
				if (RuleRepositoryDefCollection.UpdateReferenceReturnChangeFlag<RuleSetParameterDefCollection, RuleSetParameterDef>(ref _parameters, value, this, true, AreRuleSetParameterDefPropertiesEqual))
                {
                    if (_parameters != null)
                        _parameters._itemParent = this;
	                var ruleApp = GetRuleApp();
					if (ruleApp != null)
						ruleApp.HandleRuleRefactor(new RuleSetParametersRefactorEventArgs(this));
					RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
					OnParametersChanged(e);
				}
            }
        }

        private static int AreRuleSetParameterDefPropertiesEqual(RuleSetParameterDef oldValue, RuleSetParameterDef newValue)
		{
			// Compares parameters by DataType alone: -1 when the types differ, 0 otherwise.
			// Changes to other properties count as equal here.
			if (oldValue.DataType != newValue.DataType)
				return -1;
			return 0;
		}

        /// <summary>
        /// Checks to see if any parameters exist.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ParametersSpecified
        {
	        // Reading Parameters here creates the empty collection as a side effect; parameters
	        // are written only when there is at least one.
	        get { return Parameters.Count != 0; }
            set { }
        }

        /// <summary>
        /// Are rules active by default?
        /// </summary>
        [ModelProperty]
        public bool DefaultActivation
        {
            get { return _defaultActivation; }
            set { _defaultActivation = value; }
        }

        /// <summary>
        /// Boolean to check if the default activation is in its default state.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool DefaultActivationSpecified
        {
            // Because the default is true, DefaultActivation is written only when it is false.
            get { return !_defaultActivation; }
            set { }
        }

        protected virtual void OnParametersChanged(RuleRepositoryDefChangeEventArgs e)
		{
			if (_parametersChanged != null)
				_parametersChanged(this, e);
		}
		public event RuleRepositoryDefChangeEventHandler ParametersChanged
		{
			add { _parametersChanged += value; }
			remove { _parametersChanged -= value; }
		}
        /// <summary>
        /// Determines how rules are fired when an explicit fire is requested: (1) sequentially, (2) fire ruleset if and only if field state has been modified, or (3) use optimized ruleset execution.
        /// </summary>
        [ModelProperty]
        public virtual RuleSetFireMode FireMode
        {
            // Independent sets always report Explicit, whatever is stored. The setter compares
            // against the stored field, so an assignment on an independent set can raise the
            // events while the getter still returns Explicit.
            get { return IsIndependent ? RuleSetFireMode.Explicit : _fireMode; }
            set
            {
                if (_fireMode != value)
                {
                    _fireMode = value;
					RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
					// FireModeChanged fires before the PropertyChanged notification for
					// "FireMode".
					OnFireModeChanged(e);
                    OnPropertyChanged(@"FireMode");
                }
            }
        }

        public event RuleRepositoryDefChangeEventHandler FireModeChanged
        {
            add { _fireModeChanged += value; }
            remove { _fireModeChanged -= value; }
        }

        /// <summary>
        /// OnFireModeChanged 
        /// </summary>
        /// <param name="e">e</param>
        protected virtual void OnFireModeChanged(RuleRepositoryDefChangeEventArgs e)
        {
            if (_fireModeChanged != null)
                _fireModeChanged(this, e);
        }

        /// <summary>
        /// Does the ruleset mode equal the Optimized option?
        /// </summary>
        internal bool IsOptimizedOrEquivRestrictedRuleSet
        {
            // Reads through RunMode, so an independent set, which reports SequentialRunOnce, is
            // never treated as Optimized or Sequential.
            get { return RunMode == RuleSetRunMode.Optimized; }
        }

        /// <summary>
        /// Does the ruleset mode equal the Sequential option?
        /// </summary>
        internal bool IsSequentialOrEquivRestrictedRuleSet
        {
            get { return RunMode == RuleSetRunMode.Sequential; }
        }

	    /// <summary>
        /// Rule execution behavior such as (1) seqeuntial, (2) sequential run once, and (3) optimized.
        /// </summary>
        [ModelProperty]
        public virtual RuleSetRunMode RunMode
        {
            // Independent sets always report SequentialRunOnce. The setter stores the value
            // without raising any event.
            get { return IsIndependent ? RuleSetRunMode.SequentialRunOnce : _runMode; }
            set { _runMode = value; }
        }

		RuleElementDefCollection IContainsRuleElements.RuleElements
	    {
			get { return Rules; }
			set { Rules = value; }
		}

        /// <summary>
        /// Indexed collection of RuleElementDef elements.
        /// </summary>
        public RuleElementDefCollection Rules
        {
			[IxbeLix.Annotations.InstantHandle]
			get { return _rules ?? (_rules = new RuleElementDefCollection(this)); }
            set
            {
                // A replacement collection is re-owned by this rule set; no change event is
                // raised.
                _rules = value;
                if (_rules != null)
                    _rules._itemParent = this;
            }
        }

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			// Rule element types map to Rules and parameter or field-or-parameter types map to
			// Parameters. Any other requested type throws ApplicationException.
			if (typeof(RuleElementDef).IsOrIsSubclassOf(collectionMemberType) || typeof(IRuleElementDef).IsOrIsSubclassOf(collectionMemberType))
				return Rules;
			if (typeof(RuleSetParameterDef).IsOrIsSubclassOf(collectionMemberType) || typeof(IFieldOrParameterDef).IsOrIsSubclassOf(collectionMemberType))
				return Parameters;
			throw new ApplicationException(@"Unsupported type: " + collectionMemberType.Name);
		}

	    public override RuleRepositoryDefCollection[] GetAllChildCollections()
	    {
		    // When a vocabulary is present, its children come first, ahead of Rules and
		    // Parameters.
		    return Vocabulary == null
			    ? new RuleRepositoryDefCollection[] { Rules, Parameters }
			    : new RuleRepositoryDefCollection[] { Vocabulary.GetAllChildren(), Rules, Parameters };
	    }

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			// The result is the base match OR-combined with every child's match across all child
			// collections, searched recursively when requested.
			RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			if (recurseIntoChildren)
			{
				foreach (RuleRepositoryDefCollection coll in GetAllChildCollections())
					foreach (RuleRepositoryDefBase child in coll)
						result |= child.ContainsText(searchMode, searchText, true);
			}
			return result;
		}

	    [XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				// Throws RuleException for a detached rule set instead of returning null.
				if (Parent == null)
					throw new RuleException(@"Parent has not been set for '" + Name + "'");
				return Parent.GetChildCollection(typeof(RuleSetDefBase));
			}
		}

		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return @"Rule Set"; }
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_BlankOrInvalidName(this, Name, false, errors);

            // An independent set must not end up under an entity; a set that is not independent
            // and not inside a field must have an owning entity.
            if (IsIndependent)
            {
                if (ThisEntity != null)
                    errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, @"Independent Ruleset may not be used within Entity"));
            }
            else if (IsContextRuleSet)
            {
                // Only a direct FieldDef parent is checked for name clashes; a context set deeper
                // below a field skips this check.
                FieldDef complexFieldDef = Parent as FieldDef;
	                if (complexFieldDef != null)
	                {
		                switch (complexFieldDef.DataType)
		                {
			                case DataType.Entity:
			                {
				                EntityDef entityDef = ThisRuleApp?.Entities[complexFieldDef.DataTypeEntityName];
				                // The name-clash check for entity-typed fields is skipped when the
				                // entity cannot be found.
				                if (entityDef == null) return;
				                // Names are compared ordinally, so "Total" and "total" do not
				                // clash.
				                if (entityDef.Fields.Any(field => string.Equals(field.Name, Name, StringComparison.Ordinal)))
				                {
					                errors.Add(RepositoryValidationErrors.DuplicateNameInSameContext(this, @"Complex ruleset having same name as peer field", Name));
				                }
				                break;
			                }
			                case DataType.Complex:
			                {
				                foreach (FieldDef nestedField in complexFieldDef.Fields)
				                {
					                if (string.Equals(nestedField.Name, Name, StringComparison.Ordinal))
					                {
						                errors.Add(RepositoryValidationErrors.DuplicateNameInSameContext(this, @"Complex ruleset having same name as peer field", Name));
						                // Only the first clashing nested field is reported.
						                return;
					                }
				                }
				                break;
			                }
		                }
	                }
            }
            else
            {
                if (ThisEntity == null)
                    errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, @"Entity Ruleset may not be used within Independent Rulesets folder"));
            }
		}

	    RuleRepositoryDefBase INameResolver.FindDef(string[] names, int startIndex)
	    {
		    // Null, empty or exhausted name arrays resolve to nothing.
		    if (names == null || names.Length == 0 || startIndex >= names.Length)
			    return null;

		    string name = names[startIndex];

		    RuleRepositoryDefBase result;
		    // Resolution order is parameters, then variables declared directly in Rules, then
		    // application decisions, then the execution context. A step that yields null falls
		    // through to the next.
		    RuleSetParameterDef parameter = Parameters.Cast<RuleSetParameterDef>().FirstOrDefault(p => string.Equals(p.Name, name));
		    if (parameter != null)
		    {
			    // A parameter consumes its own name; the rest of the path resolves in its entity.
			    result = startIndex == names.Length - 1 ? parameter : ((INameResolver)ThisRuleApp?.Entities[parameter.DataTypeEntityName])?.FindDef(names, startIndex + 1);
			    if (result != null)
				    return result;
		    }

		    // Only top-level rules are searched, so variables declared inside nested rule elements
		    // are not found here.
		    DeclareVariableActionDef variable = Rules.OfType<DeclareVariableActionDef>().FirstOrDefault(v => string.Equals(v.Name, name));
		    if (variable != null)
		    {
			    result = ((INameResolver) variable).FindDef(names, startIndex);
			    if (result != null)
				    return result;
		    }

		    DecisionDef d = ThisRuleApp?.Decisions.FirstOrDefault(d1 => d1.Name.Equals(name, StringComparison.Ordinal));
		    if (d != null)
		    {
			    result = ((INameResolver) d).FindDef(names, startIndex);
			    if (result != null)
				    return result;
		    }

		    // Independent sets have no enclosing field, entity or decision, so this step applies
		    // only to sets that are not independent. An application context is not searched.
		    if (!IsIndependent)
		    {
			    RuleRepositoryDefBase ctx = GetExecutionContext();

			    if (ctx is FieldDef || ctx is EntityDef || ctx is DecisionDef)
			    {
				    result = ((INameResolver) ctx).FindDef(names, startIndex);
				    if (result != null)
					    return result;
			    }
		    }

		    return null;
	    }

        protected internal override bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
		{
			// The comparison runs on shallow clones with the parent, permissions and rules
			// removed, so that only the rule set's own settings are compared and the originals
			// stay untouched; each clone keeps the independence of its original, so the fire and
			// run modes of an entity's rule set are compared as stored.
			RuleSetDef baseCopy = (RuleSetDef)MemberwiseClone();
			RuleSetDef editDefCopy = (RuleSetDef)((RuleSetDef)editedDef).MemberwiseClone();
			// SetParent runs OnSetParent, which clears the override, so the override must be set
			// after detaching; otherwise the detached clones would always read as independent.
			baseCopy.SetParent(null);
			editDefCopy.SetParent(null);
			baseCopy.SetIndependentOverride(IsIndependent);
			editDefCopy.SetIndependentOverride(((RuleSetDef)editedDef).IsIndependent);
            baseCopy.SecurityPermissions = EmptySecurityPermissionCollection;
            editDefCopy.SecurityPermissions = EmptySecurityPermissionCollection;
            baseCopy._rules = EmptyRuleElementDefCollection;
			editDefCopy._rules = EmptyRuleElementDefCollection;
			// Reports a change when the content string codes of the stripped clones differ.
			return !(baseCopy.GetContentStringCode(forSecurity) == editDefCopy.GetContentStringCode(forSecurity));
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool isModified = false;
			RuleSetDef def = (RuleSetDef) editedDef;
			// Each differing setting is marked and adds a message with old and new values. Fire
			// and run modes use the getters, so independent sets compare their forced values.
			if (IsIndependent != def.IsIndependent)
			{
				isModified = true;
				AddStandardChangeMessage(messages, @"is independent", IsIndependent.ToString(), def.IsIndependent.ToString());
			}
			if (FireMode != def.FireMode)
			{
				isModified = true;
				AddStandardChangeMessage(messages, @"fire mode", FireMode.ToString(), def.FireMode.ToString());
			}
			if (RunMode != def.RunMode)
			{
				isModified = true;
				AddStandardChangeMessage(messages, @"run mode", RunMode.ToString(), def.RunMode.ToString());
			}
			if (DefaultActivation != def.DefaultActivation)
			{
				isModified = true;
				AddStandardChangeMessage(messages, @"default activation", DefaultActivation.ToString(), def.DefaultActivation.ToString());
			}
			return isModified;
		}						
		#endregion

        #region IContainsContextVersionSettings Implementation
        public bool HasContextVersionSettings
        {
            get { return _hasContextVersionSettings; }
            set { _hasContextVersionSettings = value; }
        }

        public string VersionEffectiveDateFieldName
        { 
            // A null or empty stored value reads as "Today()". Stored values are kept in
            // invariant-culture form and converted back on read.
            get { return !string.IsNullOrEmpty(_versionEffectiveDateFieldName) ? GetStringFromInvariantCulture(_versionEffectiveDateFieldName) : "Today()"; }
            set { _versionEffectiveDateFieldName = SetStringToInvariantCulture(value); }
        }
        
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool VersionEffectiveDateFieldNameSpecified
        {
            // Writes the field name only when it differs from "Today()", so an explicit "Today()"
            // is not serialized.
            get { return VersionEffectiveDateFieldName != @"Today()"; }
        }

        public string VersionCreatedDateFieldName
        {
            get { return !string.IsNullOrEmpty(_versionCreatedDateFieldName) ? GetStringFromInvariantCulture(_versionCreatedDateFieldName) : @"Today()"; }
            set { _versionCreatedDateFieldName = SetStringToInvariantCulture(value); }
        }

        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool VersionCreatedDateFieldNameSpecified
        {
            get { return VersionCreatedDateFieldName != @"Today()"; }
        }
        #endregion

		#region IContainsVocabulary Implementation
		
		public VocabularyDef Vocabulary
		{
			get { return _vocabulary; }
			set 
			{ 
				_vocabulary = value;
				if (_vocabulary != null)
				{
					// Detaches the vocabulary from any previous parent before attaching it to this
					// rule set.
					_vocabulary.SetParent(null);
					_vocabulary.SetParent(this);
				}
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool VocabularySpecified
		{
			// The vocabulary is written only when it exists and is not empty.
			get { return _vocabulary != null && !_vocabulary.IsEmpty; } 
			set { }
		}

		#endregion

	    internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
	    {
		    // The two platform values checked first accept any run or fire mode.
		    if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None)
		    {
			    error = null;
			    return true;
		    }
		  
		    // Other platforms need Explicit firing or SequentialRunOnce running. Even then, a set
		    // directly under a complex or entity-typed field is rejected; the error names the
		    // JavaScript platform.
		    if (FireMode == RuleSetFireMode.Explicit
		        || RunMode == RuleSetRunMode.SequentialRunOnce)
		    {
				if (Parent is FieldDef complexFieldDef)
				{
					switch (complexFieldDef.DataType)
					{
						case DataType.Complex:
						case DataType.Entity:
						{
							error = AuthoringErrorMessages.Factory.PlatformNotSupportedRuleSetContext(Name, nameof(PlatformValidation.JavaScript));
							return false;
						}
					}
				}

				error = null;
			    return true;

		    }

		    error = AuthoringErrorMessages.Factory.PlatformNotSupportedRuleSetMode(Name, nameof(PlatformValidation.JavaScript));
		    return false;
	    }

		#region Copy/Paste

	    internal override void InitAfterPaste(bool isCopy)
	    {
		    if (isCopy)
		    {
			    // A copied rule set drops its vocabulary; a moved one keeps it.
			    Vocabulary = null;
		    }
	    }

		#endregion

		#region Decisions

	    internal bool IsDecisionStartRuleSet
	    {
		    // Only a decision rule named exactly "DecisionStart" counts, compared ordinally.
		    get { return IsDecisionRule && Name.Equals(@"DecisionStart", StringComparison.Ordinal); }
	    }

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public override CatalogState CatalogState
		{
			// Decision rules follow their parent's catalog state and ignore assignments.
			// HandleRuleRefactor's read-only check therefore uses the parent's state for them.
			get { return IsDecisionRule ? Parent.CatalogState : base.CatalogState; }
			set
			{
				if (!IsDecisionRule)
					base.CatalogState = value;
			}
		}

	    #endregion
	}
}
