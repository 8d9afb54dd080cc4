/*
 * Builds a sorted list of the fields, calculations, collections, complex fields, rule set
 * parameters and declared variables that can be reached from a repository definition, filtered by
 * target flags and an optional predicate. Collect turns the context into an Options object. It
 * then seeds a root path with the in-scope rule set parameters and variables, plus the fields of
 * the context entity or decision, and walks outward with an explicit stack of paths. Each popped
 * path turns its included children into FieldListItems that carry the full chain of ancestor
 * definitions. A child whose container has fields of its own gets a new path pushed for it. Child
 * lists are cached per container for the run, expansion stops one level after a container type
 * repeats along a path, and the walk stops once the result passes a size cap.
 */
using IxbeLix.Annotations;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Utilities
{
    public sealed class FieldCollector
    {
        /// <summary>
        /// Cap checked after each added item, so the returned list can hold at most one item more
        /// than this value.
        /// </summary>
        internal const Int32 MaxFieldCollectorResultCount = 100000;

        private readonly Options _options;

        /// <summary>
        /// Optional predicate applied per definition in CollectDef; when null, every element marked
        /// for inclusion is added.
        /// </summary>
        private readonly Predicate<RuleRepositoryDefBase> _filter;
        /// <summary>
        /// Entity lookup by name, used to resolve the entity type of entity-typed fields,
        /// parameters and variables so their fields can be traversed; names missing from it are
        /// simply not traversed.
        /// </summary>
        private readonly Dictionary<String, EntityDef> _entityNames;
        /// <summary>
        /// Cache of child elements per container, so an entity reached along several paths has its
        /// fields enumerated only once per Collect call.
        /// </summary>
        private readonly Dictionary<IContainsFields, List<CollectableElement>> _elementContainerCollectableElements;
        private readonly List<FieldListItem> _fieldList;

        /// <summary>
        /// Returns an empty list when the context has no rule application; otherwise the list is
        /// sorted by FieldListItem's own ordering before it is returned.
        /// </summary>
        public static List<FieldListItem> Collect([NotNull] RuleRepositoryDefBase context, FieldCollectorTargets targets, Predicate<RuleRepositoryDefBase> includeFilter = null)
        {
            RuleApplicationDef appDef = context.ThisRuleApp;
            if (appDef == null) { return new List<FieldListItem>(); }

            Options options = new Options(context, targets);

            FieldCollector collector = new FieldCollector(appDef, options, includeFilter);
            // Evaluated lazily; it yields nothing unless the context is a rule element and a rule
            // set encloses it.
            IEnumerable<CollectableElement> collectableElements = collector.GetRuleSetStateElements(context as RuleElementDef, options.RuleSetContext);

            CollectableElement rootElement;
            IEnumerable<CollectableElement> rootElementFieldContainerChildElements;

            // The context resolved by Options decides the root: an entity roots at itself with its
            // own fields, a decision roots at itself with its decision fields, and anything else
            // roots at the enclosing rule set with only parameters and variables.
            if (options.Context is EntityDef entityDef)
            {
                rootElement = new CollectableElement(entityDef, entityDef, false);
                rootElementFieldContainerChildElements = collector.GetFieldContainerChildElements(entityDef);
            }
            else if (options.Context is DecisionDef decisionDef)
            {
                rootElement = new CollectableElement(decisionDef, null, false);
                rootElementFieldContainerChildElements = collector.GetDecisionChildElements(decisionDef);
            }
            else
            {
                rootElement = new CollectableElement(options.RuleSetContext, null, false);
                rootElementFieldContainerChildElements = Enumerable.Empty<CollectableElement>();
            }

            Stack<CollectableElementPath> collectableElementPathStack = new Stack<CollectableElementPath>();
            // Union merges the scope elements and the root container's children, dropping
            // duplicates, into one list; the root path has no parent path.
            collectableElementPathStack.Push(new CollectableElementPath(rootElement, null, new List<CollectableElement>(collectableElements.Union(rootElementFieldContainerChildElements))));

            while (collectableElementPathStack.Count > 0)
            {
                CollectableElementPath path = collectableElementPathStack.Pop();

                for (Int32 i = 0; i < path.ChildElements.Count; i++)
                {
                    CollectableElement element = path.ChildElements[i];
                    // Elements with IncludeElement false are not output themselves but are still
                    // expanded below, so their child fields can appear.
                    if (element.IncludeElement)
                    {
                        if (!collector.CollectDef(element, path))
                        {
                            // Clearing the stack and breaking out of the loop ends the whole walk,
                            // and the current list is returned as it stands.
                            collectableElementPathStack.Clear();
                            break;
                        }
                    }
                    
                    // The circular check is made on the current path, not on the child. With
                    // entity A holding field b of entity B, and B holding field a of type A, the
                    // path under a still lists A's fields, but none of those fields is expanded
                    // again.
                    if (element.HasChildElements && !path.ParentIsCircularRelationship)
                    {
                        collectableElementPathStack.Push(new CollectableElementPath(element, path, collector.GetFieldContainerChildElements(element.Type)));
                    }
                }
            }

            collector._fieldList.Sort();

            return collector._fieldList;
        }

        private FieldCollector([NotNull] RuleApplicationDef ruleAppDef, Options options, Predicate<RuleRepositoryDefBase> includeFilter)
        {
            _options = options;
            _filter = includeFilter;
            _fieldList = new List<FieldListItem>();
            _elementContainerCollectableElements = new Dictionary<IContainsFields, List<CollectableElement>>();
            // ToDictionary throws if two entities share a name, because the names are used as
            // keys.
            _entityNames = ruleAppDef.Entities.Cast<EntityDef>().ToDictionary(entity => entity.Name);
        }

        private Boolean CollectDef(CollectableElement element, CollectableElementPath path) {
            // Items rejected by the filter do not add to the count, so only accepted items count
            // toward the cap.
            if (_filter == null || _filter(element.Def))
            {
                FieldListItem item = new FieldListItem(element.Def, _options.Context, _options.RuleSetContext, path.GetElementAndAncestors(element));
                _fieldList.Add(item);
            }

            // With the cap at 100000, the call that brings the count to 100000 returns true and
            // the next accepted item makes it return false.
            return _fieldList.Count <= MaxFieldCollectorResultCount;
        }

        [NotNull]
        private List<CollectableElement> GetFieldContainerChildElements(IContainsFields container)
        {
            // A null container maps to a shared empty list, which callers must not modify.
            if (container == null) { return EmptyElementList; }

            if (!_elementContainerCollectableElements.TryGetValue(container, out var elements))
            {
                elements = new List<CollectableElement>(GetFields(container));
                _elementContainerCollectableElements[container] = elements;
            }

            return elements;
        }

        /// <summary>
        /// Yields lazily; a field is yielded when it is either included or traversable, and in the
        /// second case it may carry IncludeElement false.
        /// </summary>
        private IEnumerable<CollectableElement> GetDecisionChildElements(DecisionDef decision)
        {
            foreach (DecisionFieldDef decisionField in decision.Fields)
            {
                Boolean include;
                IContainsFields containsFields;

                // Decision collections are never traversed. Entity collections need the
                // Collections flag, complex collections need both Complex and Collections, and
                // collections of other types are skipped.
                if (decisionField.IsCollection)
                {
                    include = (decisionField.DataType == DataType.Entity && _options.IncludeCollections
                        || decisionField.DataType == DataType.Complex && _options.IncludeComplex && _options.IncludeCollections);
                    containsFields = null;
                }
                else if (decisionField.DataType == DataType.Entity)
                {
                    include = _options.IncludeFields;
                    // Traversal needs TraverseEntityFields and an entity with the field's type
                    // name; otherwise the field has no container and is a leaf.
                    containsFields = _options.TraverseEntityFields && _entityNames.TryGetValue(decisionField.DataTypeEntityName, out var entityDef) ? entityDef : null;
                }
                else
                {
                    include = _options.IncludeFields;
                    containsFields = null;
                }

                if (include || containsFields != null)
                {
                    yield return new CollectableElement(decisionField, containsFields, include);
                }
            }
        }

        private IEnumerable<CollectableElement> GetFields([CanBeNull] IContainsFields fieldContainer)
        {
            if (fieldContainer == null)
            {
                yield break;
            }

            for (Int32 i = 0; i < fieldContainer.Fields.Count; i++)
            {
                FieldDef fieldDef = fieldContainer.Fields[i];

                bool include;
                IContainsFields containsFields;

                // The order of the checks matters: collection comes first, so a complex or
                // calculated collection follows only the collection rule, and calculated comes
                // next, so a calculated complex field is never traversed.
                if (fieldDef.IsCollection)
                {
                    include = (fieldDef.DataType == DataType.Entity && _options.IncludeCollections
                          || fieldDef.DataType == DataType.Complex && _options.IncludeComplex && _options.IncludeCollections);
                    containsFields = null;
                }
                else if (fieldDef.IsCalculated)
                {
                    include = _options.IncludeCalculations;
                    containsFields = null;
                }
                else if (fieldDef.DataType == DataType.Complex)
                {
                    include = _options.IncludeComplex;
                    // A non-collection complex field is its own container, so its subfields become
                    // its children.
                    containsFields = fieldDef;
                }
                else
                {
                    include = _options.IncludeFields;
                    containsFields = (fieldDef.DataType == DataType.Entity && _options.TraverseEntityFields && _entityNames.TryGetValue(fieldDef.DataTypeEntityName, out var entityDef)) ? entityDef : null;
                }

                if (include || containsFields != null)
                {
                    yield return new CollectableElement(fieldDef, containsFields, include);
                }
            }
        }

        private IEnumerable<CollectableElement> GetRuleSetStateElements(RuleElementDef ruleElementDef, RuleSetDef ruleSetDef)
        {
            // Parameters and declared variables only exist inside a rule set, so there is nothing
            // to yield without both a rule element and its rule set.
            if (ruleElementDef == null || ruleSetDef == null)
            {
                yield break;
            }

            foreach (RuleSetParameterDef ruleSetParameterDef in ruleSetDef.Parameters)
            {
                Boolean include = _options.IncludeRuleSetParameters;
                IContainsFields containsFields = (ruleSetParameterDef.DataType == DataType.Entity && _options.TraverseEntityFields && _entityNames.TryGetValue(ruleSetParameterDef.DataTypeEntityName, out var entityDef)) ? entityDef : null;
                if (include || containsFields != null) { yield return new CollectableElement(ruleSetParameterDef, containsFields, include); }
            }

            // A rule set starts the scan at itself. Any other element starts at its enclosing
            // scope, so only variables declared in containers that enclose it are offered, not
            // those among its own children.
            RuleElementDef parentDef = ruleElementDef is RuleSetDef ? ruleElementDef : GetParentRuleElementVariableScope(ruleElementDef);
            // The walk climbs through the scopes up to and including the rule set itself, and
            // stops at the rule set's parent.
            while (parentDef != null && parentDef != ruleSetDef.Parent)
            {
                if (parentDef is IContainsRuleElements containsRuleElements)
                {
                    ForEachActionDef forEachActionDef = containsRuleElements as ForEachActionDef;
                    // A ForEach action's iterator variable is added to the variables declared
                    // directly in it; Union also drops a variable that appears in both.
                    IEnumerable<DeclareVariableActionDef> declareVariableActionDefs = forEachActionDef?.DeclaredIteratorVariable == null 
                        ? containsRuleElements.RuleElements.OfType<DeclareVariableActionDef>() 
                        : containsRuleElements.RuleElements.OfType<DeclareVariableActionDef>().Union(new []{ forEachActionDef.DeclaredIteratorVariable });

                    foreach (DeclareVariableActionDef declareVariableActionDef in declareVariableActionDefs)
                    {
                        Boolean include = _options.IncludeDeclaredVariables;
                        IContainsFields containsFields =  (declareVariableActionDef.DataType == DataType.Entity && _options.TraverseEntityFields && _entityNames.TryGetValue(declareVariableActionDef.DataTypeEntityName, out var entity)) ? entity : null;
                        if (include || containsFields != null) { yield return new CollectableElement(declareVariableActionDef, containsFields, include); }
                    }
                }

                parentDef = GetParentRuleElementVariableScope(parentDef);
            }
        }

        private static RuleElementDef GetParentRuleElementVariableScope(RuleElementDef ruleElementDef)
        {
            // A rule element that is one of an exclusive rule's conditions skips that exclusive
            // rule and takes the exclusive rule's parent as its variable scope.
            if (ruleElementDef.Parent is ExclusiveRuleDef exclusiveRule && exclusiveRule.Conditions.Contains(ruleElementDef.Guid))
            {
                return ruleElementDef.Parent.Parent as RuleElementDef;
            }
            return ruleElementDef.Parent as RuleElementDef;
        }

        /// <summary>
        /// A definition paired with the container whose fields are its children (Type), and a flag
        /// saying whether the definition itself goes into the result.
        /// </summary>
        private sealed class CollectableElement
        {
            public readonly RuleRepositoryDefBase Def;
            public readonly IContainsFields Type;
            public readonly Boolean IncludeElement;

            public CollectableElement(RuleRepositoryDefBase def, IContainsFields elementContainerType, Boolean includeElement)
            {
                Def = def;
                IncludeElement = includeElement;
                Type = elementContainerType;
            }

            /// <summary>
            /// Only elements that have a container get a path pushed for them in Collect.
            /// </summary>
            public Boolean HasChildElements => Type != null;

            public override String ToString()
            {
                return $"{Def.GetType().Name}: {Def.Name}";
            }
        }

        /// <summary>
        /// A node in a linked chain of paths, from the root element outward; it holds the element
        /// being expanded, its parent path and the children to visit.
        /// </summary>
        private sealed class CollectableElementPath
        {
            private readonly CollectableElement _parentElement;
            private readonly CollectableElementPath _parentElementPath;

            public readonly List<CollectableElement> ChildElements;

            public CollectableElementPath(CollectableElement parentElement, CollectableElementPath parentElementPath, List<CollectableElement> childElements)
            {
                _parentElement = parentElement;
                ChildElements = childElements;
                _parentElementPath = parentElementPath;
            }

            private void CollectAncestors(List<RuleRepositoryDefBase> ancestors)
            {
                // Recursing before the Add orders the ancestors from the root down, ending with
                // this path's own element.
                _parentElementPath?.CollectAncestors(ancestors);

                ancestors.Add(_parentElement.Def);
            }

            /// <summary>
            /// True when the given element's container matches the container of this path's element
            /// or of any ancestor path.
            /// </summary>
            private Boolean IsCircularRelationship(CollectableElement element)
            {
                if (_parentElement.Type == element.Type)
                {
                    return true;
                }

                return _parentElementPath != null && _parentElementPath.IsCircularRelationship(element);
            }

            /// <summary>
            /// Compares this path's own element against the elements of the paths above it; the
            /// root path never counts as circular.
            /// </summary>
            public Boolean ParentIsCircularRelationship => _parentElementPath != null && _parentElementPath.IsCircularRelationship(_parentElement);

            /// <summary>
            /// Builds a fresh list for each item: the root definition first, then each expanded
            /// ancestor, then the element itself.
            /// </summary>
            public IEnumerable<RuleRepositoryDefBase> GetElementAndAncestors(CollectableElement element)
            {
                List<RuleRepositoryDefBase> ancestors = new List<RuleRepositoryDefBase>();
                CollectAncestors(ancestors);
                ancestors.Add(element.Def);
                return ancestors;
            }

            public override String ToString()
            {
                return _parentElement.ToString();
            }
        }

        private static readonly List<CollectableElement> EmptyElementList = new List<CollectableElement>(0);

        private class Options
        {
            public readonly Boolean IncludeFields;
            public readonly Boolean IncludeCalculations;
            public readonly Boolean IncludeCollections;
            public readonly Boolean IncludeComplex;
            public readonly Boolean IncludeRuleSetParameters;
            public readonly Boolean IncludeDeclaredVariables;
            public readonly Boolean TraverseEntityFields;

            [NotNull]  public readonly RuleRepositoryDefBase Context;
            public readonly RuleSetDef RuleSetContext;

            /// <summary>
            /// Each Include flag maps to one FieldCollectorTargets flag; traversal is on by default
            /// and is turned off only by ExcludeEntityChildFields.
            /// </summary>
            public Options(RuleRepositoryDefBase sourceDef, FieldCollectorTargets targets)
            {
                IncludeFields = targets.HasFlag(FieldCollectorTargets.Fields);
                IncludeCalculations = targets.HasFlag(FieldCollectorTargets.Calculations);
                IncludeCollections = targets.HasFlag(FieldCollectorTargets.Collections);
                IncludeComplex = targets.HasFlag(FieldCollectorTargets.ComplexFields);
                IncludeRuleSetParameters = targets.HasFlag(FieldCollectorTargets.RuleSetParameters);
                IncludeDeclaredVariables = targets.HasFlag(FieldCollectorTargets.DeclaredVariables);
                TraverseEntityFields = !targets.HasFlag(FieldCollectorTargets.ExcludeEntityChildFields);

                Context = GetContext(sourceDef);
                RuleSetContext = GetRuleSetContext(sourceDef);
            }

            [NotNull]
            private static RuleRepositoryDefBase GetContext(RuleRepositoryDefBase context)
            {
                // Climbs from the given definition, itself included, to the first rule
                // application, entity, decision or independent rule set; if none is found, the
                // result is null.
                var current = context;
                while (current != null)
                {
                    if (current is RuleApplicationDef || current is EntityDef || current is DecisionDef)
                    {
                        break;
                    }

                    if (current is RuleSetDef ruleSet && ruleSet.IsIndependent)
                    {
                        break;
                    }

                    current = current.Parent;
                }

                return current;
            }

            /// <summary>
            /// Returns the nearest rule set at or above the definition, or null when there is none,
            /// such as for an entity context.
            /// </summary>
            private static RuleSetDef GetRuleSetContext(RuleRepositoryDefBase context)
            {
                var current = context;
                while (current != null)
                {
                    if (current is RuleSetDef)
                    {
                        break;
                    }

                    current = current.Parent;
                }

                return (RuleSetDef)current;
            }
        }
    }
}
