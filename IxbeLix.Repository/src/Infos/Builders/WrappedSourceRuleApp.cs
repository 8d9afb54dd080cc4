/*
 * Wraps a rule application definition for the info load engine and exposes its entities, rule
 * sets, end points, UDF libraries, data elements, categories and decisions as sequences computed
 * on first access and cached. When the engine's AllowRuleInactivation is set, entities, end
 * points, UDF libraries, categories and decisions are narrowed to items whose IsActive is true.
 * Rule sets and data elements go through helpers that receive the engine. The remaining members
 * pass settings and GUID lookups straight through to the wrapped definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.UDFs;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class WrappedSourceRuleApp
    {
        private readonly RuleApplicationDef _ruleAppDef;
        private readonly InfoLoadEngine _engine;
        /// <summary>
        /// Each cache below is filled the first time its property is read and is not recomputed
        /// once non-null, so the AllowRuleInactivation value seen at that moment stays in force for
        /// this wrapper.
        /// </summary>
        private IEnumerable<EntityDef> _activeEntities;
        private IEnumerable<RuleSetDef> _activeRulesets;
        private IEnumerable<EndPointDef> _activeEndPoints;
        private IEnumerable<UdfLibraryDef> _activeUdfLibraries;
        private IEnumerable<DataElementDef> _activeDataElements;
        private IEnumerable<CategoryDef> _activeCategories;
        private IEnumerable<Decisions.DecisionDef> _activeDecsions;

        public WrappedSourceRuleApp(RuleApplicationDef ruleAppDef, InfoLoadEngine engine)
        {
            _ruleAppDef = ruleAppDef;
            _engine = engine;
        }

        public RuleApplicationDef InnerRuleAppDef
        {
            get { return _ruleAppDef; }
        }

        public IEnumerable<EntityDef> ActiveEntities
        {
            get
            {
                if (_activeEntities == null)
                {
                    _activeEntities = _ruleAppDef.Entities;
                    // The Where filter is deferred, so IsActive is checked again each time the
                    // cached sequence is enumerated, not once when it is cached.
                    if (_engine.AllowRuleInactivation)
                        _activeEntities = _activeEntities.Where(e => e.IsActive);
                }
                return _activeEntities;
            }
        }

        public IEnumerable<RuleSetDef> ActiveRulesets
        {
            // The helper is given the engine; OfType then keeps only elements that are RuleSetDef,
            // dropping any other type and any null.
            get { return _activeRulesets ?? (_activeRulesets = _ruleAppDef.RuleSets.GetFolderFlattenedActiveRuleSets(_engine).OfType<RuleSetDef>()); }
        }

        public IEnumerable<EndPointDef> ActiveEndPoints
        {
            get
            {
                if (_activeEndPoints == null)
                {
                    _activeEndPoints = _ruleAppDef.EndPoints;
                    if (_engine.AllowRuleInactivation)
                        _activeEndPoints = _activeEndPoints.Where(e => e.IsActive);
                }
                return _activeEndPoints;
            }
        }
        public IEnumerable<UdfLibraryDef> ActiveUdfLibraries
        {
            get
            {
                if (_activeUdfLibraries == null)
                {
                    _activeUdfLibraries = _ruleAppDef.UdfLibraries;
                    if (_engine.AllowRuleInactivation)
                        _activeUdfLibraries = _activeUdfLibraries.Where(e => e.IsActive);
                }
                return _activeUdfLibraries;
            }
        }

        public IEnumerable<DataElementDef> ActiveDataElements
        {
            get { return _activeDataElements ?? (_activeDataElements = _ruleAppDef.DataElements.GetFolderFlattenedActiveDataElements(_engine).OfType<DataElementDef>()); }
        }

        public IEnumerable<CategoryDef> ActiveCategories
        {
            get
            {
                // A null Categories collection is replaced by an empty list, so callers can
                // enumerate without a null check and the empty result is cached like any other.
                if (_activeCategories == null)
                {
                    if (_ruleAppDef.Categories != null)
                    {
                        _activeCategories = _ruleAppDef.Categories;
                        if (_engine.AllowRuleInactivation)
                            _activeCategories = _activeCategories.Where(e => e.IsActive);
                    }
                    else
                    {
                        _activeCategories = new List<CategoryDef>();
                    }
                }
                return _activeCategories;
            }
        }

        public IEnumerable<Decisions.DecisionDef> ActiveDecisions
        {
            get
            {
                // A missing Decisions collection gets the same handling as categories and yields a
                // cached empty list.
                if (_activeDecsions == null)
                {
                    if (_ruleAppDef.Decisions != null)
                    {
                        _activeDecsions = _ruleAppDef.Decisions;
                        if (_engine.AllowRuleInactivation)
                            _activeDecsions = _activeDecsions.Where(e => e.IsActive);
                    }
                    else
                    {
                        _activeDecsions = new List<Decisions.DecisionDef>();
                    }
                }
                return _activeDecsions;
            }
        }
        
        public bool AllowGetXmlWithDupInstancesOnInternalSchema
        {
            get { return _ruleAppDef.AllowGetXmlWithDupInstancesOnInternalSchema; }
        }

        public bool EnableXsdValidationOnInternalSchema
        {
            get { return _ruleAppDef.EnableXsdValidationOnInternalSchema; }
        }

        public bool UseRuleVersions
        {
            get { return _ruleAppDef.UseRuleVersions; }
        }

        public bool UseVersionCreationDates
        {
            get { return _ruleAppDef.UseVersionCreationDates; }
        }

        public int Timeout
        {
            get { return _ruleAppDef.Timeout; }
        }

        public long RunawayCycleCount
        {
            get { return _ruleAppDef.RunawayCycleCount; }
        }
       
        public RuntimeErrorHandlingPolicy RuntimeErrorHandlingPolicy
        {
            get { return _ruleAppDef.RuntimeErrorHandlingPolicy; }
        }

        public string Name
        {
            get { return _ruleAppDef.Name; }
        }

        /// <summary>
        /// Returns the same Timeout value as the Timeout property; eTimeout below does as well.
        /// </summary>
        public int rTimeout
        {
            get { return _ruleAppDef.Timeout; }
        }

        public int eTimeout
        {
            get { return _ruleAppDef.Timeout; }
        }

        /// <summary>
        /// The as cast yields null both when no item has this GUID and when the item found is not a
        /// FieldDef.
        /// </summary>
        public FieldDef LookupFieldDefByDefGuid(Guid guid)
        {
            return _ruleAppDef.LookupItem(guid) as FieldDef;
        }

        public RuleRepositoryDefBase LookupDefByDefGuid(Guid guid)
        {
            return _ruleAppDef.LookupItem(guid);
        }

    }
}
