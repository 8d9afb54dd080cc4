/*
 * Gathers rule sets for a picker and arranges them into trees. RuleSetCollector first climbs from
 * the given context to a search context, then lets the base class walk rule sets with the chosen
 * options. Each rule set is wrapped in a RuleSetListItem and dropped if it is inactive and
 * excluded or if its fire mode is not wanted. Survivors pass through the optional predicate into a
 * sorted list or a dictionary keyed by name and path. RuleSetPickerDefHierarchy.Create turns such
 * items into one tree per context, sharing nodes by guid, and offers dotted full and relative
 * paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Utilities
{
    [Obfuscation]
    internal sealed class RuleSetCollector : RuleCollectorBase
    {
        private readonly Predicate<RuleSetListItem> _filter;

        /// <summary>Constructs the rule collector with parameters derived from a RuleSetPicker request.</summary>
        public RuleSetCollector(RuleRepositoryDefBase context,
            bool includeEntityRuleSets, bool includeFieldRuleSets, bool includeCollectionRuleSets, bool includeComplexRuleSets, bool includeIndependentRuleSets,
            bool includeExplicit, bool includeAuto, bool excludeInactive, bool excludeEntityChildFields, 
            Predicate<RuleSetListItem> includeFilter)
            : base(context, new Options(
                        GetSearchContext(context), includeEntityRuleSets, includeFieldRuleSets, includeCollectionRuleSets, includeComplexRuleSets, includeIndependentRuleSets,
                        includeExplicit, includeAuto, excludeInactive, excludeEntityChildFields))
        {
            _filter = includeFilter;
        }

        /// <summary>
        /// Climbs parents until an application, entity, decision, field or independent rule set is
        /// reached, and returns it; e.g. a non-independent rule set directly under an entity yields
        /// that entity. If no ancestor matches, the result is null.
        /// </summary>
        private static RuleRepositoryDefBase GetSearchContext(RuleRepositoryDefBase context)
        {
            var searchContext = context;
            while (searchContext != null)
            {
                if (searchContext is RuleApplicationDef || searchContext is EntityDef || searchContext is Decisions.DecisionDef || searchContext is FieldDef)
                    break;
                var ruleSetContext = searchContext as RuleSetDef;
                if (ruleSetContext != null && ruleSetContext.IsIndependent)
                    break;
                searchContext = searchContext.Parent;
            }
            return searchContext;
        }
        public void Collect(List<RuleSetListItem> ruleSetList)
        {
            // A null filter admits every item that passes the fire-mode checks.
            Action<RuleSetListItem> onCollectItem = item =>
            {
                if(_filter == null || _filter(item))
                    ruleSetList.Add(item);
            };

            CollectRuleSetHandler onCollectRuleSet = (ruleSetDef, options, pathElements, isContextRuleSet) => AddToListIfFireModeIncluded(ruleSetDef, pathElements, isContextRuleSet, options, onCollectItem);

            CollectInternal(_options, onCollectRuleSet);
            
            // Sorting happens once after the walk, using RuleSetListItem's own comparison.
            ruleSetList.Sort();
        }

        public void Collect(Dictionary<string, LinkedList<RuleSetListItem>> ruleSetHash)
        {
            // Each item is stored under its rule set name and, when the path differs, also under
            // its path, so a lookup by either key finds it; e.g. Path 'Order.Calc' files the item
            // under 'Calc' and 'Order.Calc'. Items sharing a key are appended in collection order,
            // and keys already in the dictionary are extended rather than replaced.
            Action<RuleSetListItem> onCollectItem = item =>
            {
                if (_filter != null && !_filter(item))
                    return;
                
                LinkedList<RuleSetListItem> items;
                //adding for rulesetname, for case of *.
                if (ruleSetHash.TryGetValue(item.Def.Name, out items))
                {
                    items.AddLast(new LinkedListNode<RuleSetListItem>(item));
                }
                else
                {
                    items = new LinkedList<RuleSetListItem>();
                    items.AddFirst(new LinkedListNode<RuleSetListItem>(item));
                    ruleSetHash.Add(item.Def.Name, items);
                }

                // for case of *
                if (item.Def.Name != item.Path)
                {
                    if (ruleSetHash.TryGetValue(item.Path, out items))
                    {
                        items.AddLast(new LinkedListNode<RuleSetListItem>(item));
                    }
                    else
                    {
                        items = new LinkedList<RuleSetListItem>();
                        items.AddFirst(new LinkedListNode<RuleSetListItem>(item));
                        ruleSetHash.Add(item.Path, items);
                    }
                }
            };

            CollectRuleSetHandler onCollectRuleSet = (ruleSetDef, options, pathElements, isContextRuleSet) => AddToListIfFireModeIncluded(ruleSetDef, pathElements, isContextRuleSet, options, onCollectItem);

            CollectInternal(_options, onCollectRuleSet);
        }

        /// <summary>
        /// Inactive rule sets are dropped first when ExcludeInactive is set. After that, Explicit
        /// rule sets pass only with IncludeExplicit, and any other fire mode passes only with
        /// IncludeAuto. The method returns true in every case.
        /// </summary>
        private static bool AddToListIfFireModeIncluded(RuleSetDef ruleSetDef, RuleRepositoryDefBase[] pathElements, bool isContextRuleSet, Options options, Action<RuleSetListItem> onCollectItem)
        {
            var item = new RuleSetListItem(ruleSetDef, options.Context, pathElements, isContextRuleSet);

            if (!item.Def.IsActive && options.ExcludeInactive)
                return true;

            if (item.Def.FireMode == RuleSetFireMode.Explicit)
            {
                if (options.IncludeExplicit)
                    onCollectItem(item);
            }
            else if (options.IncludeAuto)
            {
                onCollectItem(item);
            }
            return true;
        }
    }

    /// <summary>A wrapper for a RuleSetDef to ensure the fully-qualified path is present. Also used to determine if the original context is the target rule set.</summary>
    /// <remarks>Clients should not construct instances directly.</remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerDisplay("{Path}")]
    public sealed class RuleSetListItem : DefListItem<RuleSetDef, RuleSetListItem>
    {
        /// <summary>
        /// Copied from the collector's isContextRuleSet flag for the rule set being wrapped.
        /// </summary>
        public readonly bool IsContextRuleSet;

        public RuleSetListItem(RuleSetDef def, RuleRepositoryDefBase context, IEnumerable<RuleRepositoryDefBase> fullPathElements, bool isContextRuleSet)
            : base(def, context, def, fullPathElements)
        {
            IsContextRuleSet = isContextRuleSet;
        }
    }


    [DebuggerDisplay("{Path}")]
    public class RuleSetPickerDefHierarchy<T>
    {
        /// <summary>
        /// Element this node represents; Name and both paths read from it.
        /// </summary>
        public readonly RuleRepositoryDefBase Def;
        /// <summary>
        /// Root node this one was built under; a root refers to itself.
        /// </summary>
        public readonly RuleSetPickerDefHierarchy<T> Context;
        /// <summary>
        /// Child nodes, held as a List of this hierarchy type created by Create.
        /// </summary>
        public readonly IList Children;
        /// <summary>
        /// Null for a root; otherwise the node one step closer to the context.
        /// </summary>
        public readonly RuleSetPickerDefHierarchy<T> Parent;
        /// <summary>
        /// Value produced by the onCreateData callback for Def.
        /// </summary>
        public readonly T Data;

        public string Name { get { return Def.Name; } }

        private RuleSetPickerDefHierarchy(
            RuleRepositoryDefBase def, T data, RuleSetPickerDefHierarchy<T> context, RuleSetPickerDefHierarchy<T> parent, IList children)
        {
            Def = def;
            Data = data;
            // A root has no context of its own, so it becomes its own context, which makes
            // RelativePath empty for it.
            Context = context ?? this;
            Parent = parent;
            Children = children;
        }

        /// <summary>Fully qualified path from application to this hierarchy's element.</summary>
        public string Path
        {
            get
            {
                // Names are pushed from this node up to the root, so popping yields the root
                // first; e.g. App, Order, Calc gives 'App.Order.Calc'.
                var fullnames = new Stack<string>();
                var d = this;
                fullnames.Push(d.Name);
                while (d.Parent != null)
                {
                    d = d.Parent;
                    fullnames.Push(d.Name);
                }

                var sb = new StringBuilder();
                sb.Append(fullnames.Pop());

                while (fullnames.Count > 0)
                {
                    sb.Append(".");
                    sb.Append(fullnames.Pop());
                }
                return sb.ToString();
            }
        }

        /// <summary>Fully qualified path relative to this hierarchy's context</summary>
        public string RelativePath
        {
            get
            {
                var names = new List<RuleSetPickerDefHierarchy<T>>();
                var d = this;
                names.Add(d);
                while (d.Parent != null)
                {
                    d = d.Parent;
                    names.Add(d);
                }
                names.Reverse();

                var sb = new StringBuilder();
                for (var i = 0; i < names.Count; ++i)
                {
                    // Everything up to and including the context is removed; e.g. with context
                    // App, 'App.Order.Calc' becomes 'Order.Calc'. If the context is not found, the
                    // full path remains.
                    if (names[i] == Context)
                    {
                        names.RemoveRange(0, i + 1);
                        break;
                    }
                }

                for (var i = 0; i < names.Count; ++i)
                {
                    if (sb.Length > 0)
                        sb.Append(".");
                    sb.Append(names[i].Name);
                }
                return sb.ToString();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static RuleSetPickerDefHierarchy<T>[] Create(IEnumerable<RuleSetListItem> items, ElementConversion<RuleRepositoryDefBase, T> onCreateData)
        {
            // Roots are kept in the order their contexts first appear. The map is shared by roots
            // and inner nodes, so each guid gets one node and one onCreateData call.
            var contexts = new List<RuleSetPickerDefHierarchy<T>>();
            var map = new Dictionary<Guid, RuleSetPickerDefHierarchy<T>>();

            foreach (var item in items)
            {
                RuleSetPickerDefHierarchy<T> context;
                if (!map.TryGetValue(item.Context.Guid, out context))
                {
                    context = new RuleSetPickerDefHierarchy<T>(item.Context, onCreateData(item.Context), null, null, new List<RuleSetPickerDefHierarchy<T>>());
                    contexts.Add(context);
                    map.Add(item.Context.Guid, context);
                }

                var parent = context;
                for (var i = 0; i < item.PathElements.Count; ++i)
                {
                    var def = item.PathElements[i];
                    RuleSetPickerDefHierarchy<T> current;
                    // An existing node is reused and left under its first parent, so items with a
                    // common path prefix share those nodes and only new elements are attached to
                    // the current parent.
                    if (!map.TryGetValue(def.Guid, out current))
                    {
                        current = new RuleSetPickerDefHierarchy<T>(def, onCreateData(def), context, parent, new List<RuleSetPickerDefHierarchy<T>>());
                        map.Add(def.Guid, current);
                        parent.Children.Add(current);
                    }

                    parent = current;
                }
            }
            return contexts.ToArray();
        }
    }
}
