/*
 * Resolves numeric info ids and def Guids from a compiled rule application into the display names,
 * source def ids, context names and state identifiers that fill trace events. Def lookups go
 * through two lazily built Guid-keyed dictionaries: one holds defs reached through versions of
 * decision tables and language rules and is checked first, the other holds the defs enumerated
 * from the rule application def. Building the version dictionary also fills _languageRuleVersions.
 * CreateTraceEvent builds a TraceEvent and hands it to PopulateTraceEvent, which branches to the
 * decision-table or language-rule paths. State identifiers come from session state or, before a
 * container exists there, from instances registered through CacheStateContainerInfo.
 */
using IxbeLix.Repository;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Extensions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Runtime.Engine.Instrumentation.Tracing
{
	internal sealed partial class InMemoryInfoResolver : IInfoResolver
	{
		private readonly IRuleApplicationInfo _ruleAppInfo;
		private readonly SessionState _sessionState;
		/// <summary>
		/// Defs reached through Versions of decision tables and language rules, keyed by Guid. It
		/// is consulted before _defIdCache, so a versioned def wins when both hold the same Guid.
		/// </summary>
		private readonly Lazy<Dictionary<Guid, RuleRepositoryDefBase>> _syntheticDefs;
		/// <summary>
		/// Maps the Guid of each LanguageRuleDef found inside a language rule's versions to the
		/// top-level rule that owns those versions. It is filled only as a side effect of building
		/// _syntheticDefs.
		/// </summary>
		private readonly Dictionary<Guid, LanguageRuleDef> _languageRuleVersions;
		private readonly Lazy<RuleApplicationDef> _ruleAppDef;
		/// <summary>
		/// Containers registered through CacheStateContainerInfo, keyed by state container id; the
		/// first registration for an id is kept.
		/// </summary>
		private readonly Dictionary<Guid, ContainerInstance> _containerInstanceCache;
		/// <summary>
		/// Every def yielded by GetAllRuleAppDefs, keyed by Guid; when a Guid is yielded twice, the
		/// later def overwrites the earlier one.
		/// </summary>
		private readonly Lazy<Dictionary<Guid, RuleRepositoryDefBase>> _defIdCache;

		/// <summary>
		/// Pairs a container's info with its type load sequence so ResolveStateId can rebuild an
		/// entity id before the container is present in session state.
		/// </summary>
		private sealed class ContainerInstance
		{
			public readonly IContainerInfo ContainerInfo;
			public readonly int TypeLoadSequence;
			
			public ContainerInstance(IContainerInfo containerInfo, int typeLoadSequence)
			{
				ContainerInfo = containerInfo;
				TypeLoadSequence = typeLoadSequence;
			}
		}

		public InMemoryInfoResolver(IRuleApplicationInfo ruleAppInfo, SessionState sessionState)
		{
			_ruleAppInfo = ruleAppInfo;
			_sessionState = sessionState;
			// Deferred so the def is built only when the first lookup needs it; both caches below
			// read it through this Lazy.
			_ruleAppDef = new Lazy<RuleApplicationDef>(() => _ruleAppInfo.GetRuleApplicationDef());
			_syntheticDefs = new Lazy<Dictionary<Guid, RuleRepositoryDefBase>>(() => InitializeSyntheticDefCache(_ruleAppDef.Value));
			_containerInstanceCache = new Dictionary<Guid, ContainerInstance>();
			_languageRuleVersions = new Dictionary<Guid, LanguageRuleDef>();
			_defIdCache = new Lazy<Dictionary<Guid, RuleRepositoryDefBase>>(() =>
			{
				var result = new Dictionary<Guid, RuleRepositoryDefBase>();

				foreach (var def in GetAllRuleAppDefs(_ruleAppDef.Value))
					result[def.Guid] = def;

				return result;
			});
		}

		/// <summary>
		/// Yields each def of the rule application, preceded by the defs nested under it for the
		/// types tested: classifications of field containers, a language rule's element and its
		/// child collection members, the rule elements of language-rule action values in decision
		/// tables, a for-each action's declared iterator variable, and a decision's fields. Because
		/// nested defs come first, the parent is the later write in _defIdCache when Guids clash.
		/// </summary>
		private static IEnumerable<RuleRepositoryDefBase> GetAllRuleAppDefs(RuleApplicationDef ruleAppDef)
		{
			// Enumerate all the collections looking for defs
			foreach (var def in ruleAppDef.AsEnumerable())
			{
				// IContainsFields is tested first in the else-if chain, so a def matching it is
				// not also inspected as any of the later types.
				var containsFields = def as IContainsFields;
				if (containsFields != null)
				{
					foreach (RuleRepositoryDefBase clsification in containsFields.Classifications)
						yield return clsification;
				}
				else
				{
					var regularLanguageRule = def as LanguageRuleDef;
					if (regularLanguageRule != null)
					{
						if (regularLanguageRule.RuleElement != null)
						{
							yield return regularLanguageRule.RuleElement;

							var childCollections = regularLanguageRule.RuleElement.GetAllChildCollections();
							foreach (var childCollection in childCollections)
							{
								foreach (RuleRepositoryDefBase child in childCollection)
									yield return child;
							}
						}

					}
					else
					{
						var decisionTable = def as DecisionTableDef;
						if (decisionTable != null)
						{
							// Only action columns flagged UseLanguageRules are searched for rule
							// elements.
							foreach (var action in decisionTable.Actions.Where(column => column.UseLanguageRules))
							{
								foreach (var actionValue in action.ActionValues)
								{
									if (actionValue.RuleElement != null)
									{
										yield return actionValue.RuleElement;

										var childCollections = actionValue.RuleElement.GetAllChildCollections();
										foreach (var childCollection in childCollections)
										{
											foreach (RuleRepositoryDefBase child in childCollection)
												yield return child;
										}
									}

								}
							}
						}
						else
						{
							var forEachAction = def as ForEachActionDef;
							if (forEachAction != null)
							{
								if (forEachAction.DeclaredIteratorVariable != null)
									yield return forEachAction.DeclaredIteratorVariable;
							}
							else
							{
								var decision = def as IxbeLix.Repository.Decisions.DecisionDef;
								if (decision != null)
								{
									foreach (RuleRepositoryDefBase field in decision.Fields)
										yield return field;
								}
							}
						}
					}
				}

				// Reached for every def, whether or not any branch above matched.
				yield return def;
			}
		}

		/// <summary>
		/// Collects every decision table and language rule at any depth. Each table is cached with
		/// its action rule elements and its versions. Each language rule's version elements are
		/// cached next; rules with no versions add nothing here.
		/// </summary>
		private Dictionary<Guid, RuleRepositoryDefBase> InitializeSyntheticDefCache(RuleApplicationDef ruleAppDef)
		{
			var result = new Dictionary<Guid, RuleRepositoryDefBase>();
			var childCollections = ruleAppDef.GetAllChildCollections();
			// The HashSet stops a def reached along more than one path from being processed twice.
			var decisionTables = new HashSet<DecisionTableDef>();

			LookupItems(childCollections, decisionTables);

			foreach (var decisionTable in decisionTables)
				CacheVersionedDecisionTables(decisionTable, result);

			var languageRules = new HashSet<LanguageRuleDef>();
			LookupItems(childCollections, languageRules);

			foreach (var rule in languageRules.Where(rule => rule.Versions.Count > 0))
			{
				foreach (var elementDef in rule.Versions.Where(version => version.RuleElement != null).Select(version => version.RuleElement))
					CacheVersionedRuleElements(elementDef, result, rule);
			}

			return result;
		}

		/// <summary>
		/// Walks the collections and every child collection below them, adding each def of type T.
		/// </summary>
		private static void LookupItems<T>(IEnumerable<RuleRepositoryDefCollection> collections, HashSet<T> items) where T : RuleRepositoryDefBase
		{
			// The recursion descends into the child collections of every def, including defs of
			// other types, so items at any depth are found.
			foreach (var def in collections.SelectMany(collection => collection.Cast<RuleRepositoryDefBase>()))
			{
				var item = def as T;
				if (item != null)
					items.Add(item);

				LookupItems(def.GetAllChildCollections(), items);
			}
		}

		/// <summary>
		/// Caches rule and all its RuleElementDef descendants under their Guids. languageRuleDef
		/// stays the top-level rule through the recursion, so each nested LanguageRuleDef maps back
		/// to it. Example: rule R has a version whose element is language rule L containing element
		/// E; the cache gets L and E, and _languageRuleVersions[L.Guid] is R.
		/// </summary>
		private void CacheVersionedRuleElements(RuleElementDef rule, Dictionary<Guid, RuleRepositoryDefBase> cache, LanguageRuleDef languageRuleDef)
		{
			cache[rule.Guid] = rule;

			var pure = rule as LanguageRuleDef;
			if (pure != null)
			{
				_languageRuleVersions[rule.Guid] = languageRuleDef;
				if (pure.RuleElement != null)
					CacheVersionedRuleElements(pure.RuleElement, cache, languageRuleDef);
			}

			var childCollections = rule.GetAllChildCollections();
			foreach (var childCollection in childCollections)
			{
				foreach (var childElement in childCollection.OfType<RuleElementDef>())
					CacheVersionedRuleElements(childElement, cache, languageRuleDef);
			}
		}

		/// <summary>
		/// Recurses into versions whose RuleElement is itself a DecisionTableDef, so chains of
		/// versions are cached; version elements of other types are skipped.
		/// </summary>
		private static void CacheVersionedDecisionTables(DecisionTableDef decisionTable, Dictionary<Guid, RuleRepositoryDefBase> cache)
		{
			cache[decisionTable.Guid] = decisionTable;

			foreach (var action in decisionTable.Actions)
			{
				foreach (var value in action.ActionValues.Where(value => value.RuleElement != null))
					cache[value.RuleElement.Guid] = value.RuleElement;
			}

			if (decisionTable.Versions.Count <= 0)
				return;

			foreach (var version in decisionTable.Versions.Where(table => table.RuleElement is DecisionTableDef).Select(table => (DecisionTableDef)table.RuleElement))
				CacheVersionedDecisionTables(version, cache);
		}

		/// <summary>
		/// Rule elements use their name when flagged to, otherwise their element tree name when
		/// attached to a rule app, otherwise their context name. Other defs use the tree name, and
		/// a null def gives an empty string.
		/// </summary>
		private static string ResolveDefDisplayText(RuleRepositoryDefBase def)
		{
			var ruleElementDef = def as RuleElementDef;
			if (ruleElementDef != null)
			{
				if (ruleElementDef.AuthoringUseNameForElementTreeName)
					return ruleElementDef.Name;

				if (ruleElementDef.ThisRuleApp != null)  // If saved within a rule app then let's use the display name of that element
					return ruleElementDef.AuthoringElementTreeName;

				// As soon as one of these items gets disconnected from the tree because of
				// the way the authoring API builds up the objects, the display name resolves to "(Folder)"
				// so we need to wait to use the name until after the tree is built.
				return ruleElementDef.AuthoringContextName;
			}

			return def != null ? def.AuthoringElementTreeName : string.Empty;
		}

		/// <summary>
		/// Picks the def whose name serves as context: a rule set reports its entity, a rule
		/// element its rule set, and anything else its entity or else its decision. A null def or a
		/// missing parent gives null.
		/// </summary>
		private static string ResolveContextNameFromDef(RuleRepositoryDefBase def)
		{
			if (def == null)
				return null;

			RuleRepositoryDefBase parent;

			if (def is IRuleSetDef)
				parent = def.ThisEntity;
			else if (def is RuleElementDef)
				parent = def.ThisRuleSet;
			else
				parent = (RuleRepositoryDefBase) def.ThisEntity ?? def.ThisDecision;

			return parent == null ? null : parent.Name;
		}

		/// <summary>
		/// The second lookup runs only when the first misses; def is null when both miss.
		/// </summary>
		private bool TryLookupDef(Guid defId, out RuleRepositoryDefBase def) { return _syntheticDefs.Value.TryGetValue(defId, out def) || _defIdCache.Value.TryGetValue(defId, out def); }

		/// <summary>
		/// Fills the source id and display name for an element inside a language rule. For
		/// LanguageRule activities it targets the container, or the top-level rule when the
		/// container came from a version. For other activities it targets the element itself. An
		/// unknown container id leaves the event untouched.
		/// </summary>
		private void PopulateBlRuleTraceEvent(TraceEvent traceEvent, TraceActivityType activityType, RuleRepositoryDefBase def, Guid containerDefId, string displayNameOverride)
		{
			RuleRepositoryDefBase containerDef;
			if (!TryLookupDef(containerDefId, out containerDef))
				return;

			if (activityType == TraceActivityType.LanguageRule)
			{
				LanguageRuleDef languageRuleDef;
				// Runs after TryLookupDef has forced _syntheticDefs, so _languageRuleVersions is
				// already filled here.
				if (_languageRuleVersions.TryGetValue(containerDef.Guid, out languageRuleDef))
				{
					traceEvent.SourceDefId  = languageRuleDef.Guid;
					traceEvent.DisplayName = languageRuleDef.Name;
					return;
				}

				traceEvent.SourceDefId = containerDef.Guid;
				traceEvent.DisplayName = containerDef.Name;
				return;
			}

			// In the blade graph, this defid/displayname are used for nav. If the activity is not "evaluate expression" then
			// we need to nav to the element itself, not to the parent rule that owns the element.

			traceEvent.SourceDefId = def.Guid;
			// Example: container "Rule1" with element text "Set X" gives "Rule1 (Set X)"; the
			// override replaces only the text in parentheses.
			traceEvent.DisplayName = containerDef.Name + " (" + (displayNameOverride ?? ResolveDefDisplayText(def)) + ")";
		}

		/// <summary>
		/// Three cases: the def is the table itself, the def was not found in either cache, or the
		/// def is something else inside the table. In the last two cases the context comes from the
		/// table def looked up by decisionTableDefId.
		/// </summary>
		private void PopulateDecisionTableTraceEvent(TraceEvent traceEvent, ITraceFrame rootFrame, TraceActivityType activityType, Guid defId, Guid decisionTableDefId, RuleRepositoryDefBase def, IValueInfo valueInfo)
		{
			if (def is DecisionTableDef)
			{
				traceEvent.ActivityType = TraceActivityType.DecisionTable;
				traceEvent.SourceDefId  = def.Guid;
				traceEvent.DisplayName  = def.Name;

				// Value infos take their context from their logical parent container; other infos
				// take it from the def's owner.
				traceEvent.Context = (valueInfo == null) ? ResolveContextNameFromDef(def) : ResolveAuthoringContext(valueInfo.LogicalParentContainer);
				return;
			}

			if (def == null)
			{
				var decisionTable = (DecisionTableDef)_ruleAppDef.Value.LookupItem(decisionTableDefId);

				if (activityType == TraceActivityType.ExecuteAction)
				{
					traceEvent.ActivityType = TraceActivityType.ExecuteAction;
					traceEvent.SourceDefId  = defId;
					// Example: table "Rates" with root frame "Action 1" gives "Rates (Action 1)".
					traceEvent.DisplayName  = decisionTable.Name + " (" + rootFrame.Name + ")";
				}
				else if (activityType == TraceActivityType.SetValueAction)
				{
					// Get first child of type ValueInfo (FieldInfo not currently exposed, so we need to check the actual type)
					// This is a hack to support prior behavior when the SourceDefId was updated when the frame type was set to SetValue.
					var valueFrame = rootFrame.GetNonPassthroughChildFrames().FirstOrDefault(child => child.ActivityType == TraceActivityType.ValueSet);
					if (valueFrame != null)
					{
						var info = ((IInfoResolver)this).ResolveInfo(valueFrame.StateValueId) as IValueInfo;
						if (info != null)
							traceEvent.DisplayName = string.Format(CommonMessages.SDKLogMessageSetXToY, info.Name, valueFrame.Value);
					}
				}

				// Covers other activity types and a SetValueAction with no matching frame or value
				// info, so the event always has a name.
				if (traceEvent.DisplayName == null)
					traceEvent.DisplayName = "[Unknown]";

				traceEvent.Context = ResolveContextNameFromDef(decisionTable);
				return;
			}

			var decTablDef = (DecisionTableDef) _ruleAppDef.Value.LookupItem(decisionTableDefId);

			traceEvent.SourceDefId = defId;
			traceEvent.DisplayName = def.AuthoringContextName;
			traceEvent.Context = ResolveContextNameFromDef(decTablDef);
		}

		/// <summary>
		/// The state id is set first. An info without a source def ends with the override or
		/// "[Unknown]". A non-empty decision table id routes to the table path even when the def is
		/// missing. Otherwise a missing def ends early, and a found def gets a context, then either
		/// the language-rule path or its own id and display text.
		/// </summary>
		private TraceEvent PopulateTraceEvent(TraceEvent traceEvent, ITraceFrame rootFrame, TraceActivityType activityType, Guid languageRuleDefId, Guid decisionTableDefId, string displayNameOverride)
		{
			traceEvent.StateIdentifier = ResolveStateId(rootFrame.StateContainerId, rootFrame.StateValueId);
			var info = _ruleAppInfo.GetInfoById(rootFrame.StateValueId);

			var defId = ResolveDefId(info);
			if (defId == Guid.Empty)
			{
				traceEvent.DisplayName = displayNameOverride ?? "[Unknown]";
				return traceEvent;
			}

			RuleRepositoryDefBase def;
			// The result is ignored; on a miss def is null, which the checks below handle.
			TryLookupDef(defId, out def);

			if (decisionTableDefId != Guid.Empty)
			{
				PopulateDecisionTableTraceEvent(traceEvent, rootFrame, activityType, defId, decisionTableDefId, def, info as IValueInfo);
				return traceEvent;
			}

			if (def == null)
			{
				traceEvent.DisplayName = displayNameOverride ?? "[Unknown]";
				return traceEvent;
			}

			var valueInfoTemp = info as IValueInfo;
			traceEvent.Context = valueInfoTemp == null ? ResolveContextNameFromDef(def) : ResolveAuthoringContext(valueInfoTemp.LogicalParentContainer);

			// Both conditions are needed: the caller must name a language rule, and the def must
			// be a rule element.
			if (languageRuleDefId != Guid.Empty && def is RuleElementDef)
				PopulateBlRuleTraceEvent(traceEvent, activityType, def, languageRuleDefId, displayNameOverride);
			else
			{
				traceEvent.SourceDefId = def.Guid;
				traceEvent.DisplayName = displayNameOverride ?? ResolveDefDisplayText(def);
			}

			return traceEvent;
		}

		/// <summary>
		/// Tries collection containers, then independent rule sets, then plain def infos; the first
		/// kind that matches decides, and any other info yields Guid.Empty.
		/// </summary>
		private static Guid ResolveDefId(IInfo info)
		{
			// Resolve info to a source def and return its ID or Guid.Empty if not found/available
			ISourceDefInfo sourceDefInfo = null;

			if (info.IsCollectionContainerInfo())
				sourceDefInfo = info.GetCollectionContainerSourceDefInfo();
			else if (info.IsIndependentRuleSetInfo())
				sourceDefInfo = info.GetRuleSetContainerSourceDefInfo();
			else if (info.IsIDefInfo())
				sourceDefInfo = ((IDefInfo)info).SourceDefInfo;

			return sourceDefInfo == null ? Guid.Empty : sourceDefInfo.SourceDefGuid;
		}

		Guid IInfoResolver.ResolveSourceDefId(int infoId) { return ResolveDefId(_ruleAppInfo.GetInfoById(infoId)); }

		/// <summary>
		/// Full name for container and value infos; null for other kinds.
		/// </summary>
		string IInfoResolver.ResolveInfoName(int infoId)
		{
			var info = _ruleAppInfo.GetInfoById(infoId);
			if (info.IsContainerInfo())
				return ((ContainerInfo) info).FullName;
			
			if (info.IsValueInfo())
				return ((ValueInfo) info).FullName;
			
			return null;
		}

		string IInfoResolver.RuleApplicationName { get { return _ruleAppInfo.Name; } }
		Guid IInfoResolver.RuleApplicationDefId { get { return _ruleAppInfo.SourceDefInfo.SourceDefGuid; } }
		Guid IInfoResolver.RuleApplicationInfoId { get { return _ruleAppInfo.RuleApplicationInfoUniqueId; } }

		IInfo IInfoResolver.ResolveInfo(int infoId) { return _ruleAppInfo.GetInfoById(infoId); }
		RuleApplicationDef IInfoResolver.GetRuleApplicationDef() { return _ruleAppDef.Value; }

		/// <summary>
		/// Returns true with the owning language rule's Guid when the info's def has a
		/// LanguageRuleDef as its authoring container. isSyntheticLanguageRule is true only when
		/// the def came from the version cache and is itself a LanguageRuleDef. A def found only in
		/// the plain cache that is not a rule element returns false early.
		/// </summary>
		bool IInfoResolver.IsBLRuleElement(int infoId, out Guid containerDefId, out bool isSyntheticLanguageRule)
		{
			var defId = ((IInfoResolver)this).ResolveSourceDefId(infoId);
			RuleRepositoryDefBase ruleRepoDef;

			if (!_syntheticDefs.Value.TryGetValue(defId, out ruleRepoDef))
			{
				if (_defIdCache.Value.TryGetValue(defId, out ruleRepoDef))
				{
					if (ruleRepoDef as RuleElementDef == null)
					{
						containerDefId = Guid.Empty;
						isSyntheticLanguageRule = false;
						return false;
					}
				}

				isSyntheticLanguageRule = false;
			}
			else
				isSyntheticLanguageRule = ruleRepoDef is LanguageRuleDef;

			// A Guid found in neither cache leaves ruleRepoDef null, so elementDef is null and
			// fails the type test below.
			var elementDef = ((RuleElementDef)ruleRepoDef)?.ThisAuthoringContainer;
			if (!(elementDef is LanguageRuleDef))
			{
				containerDefId = Guid.Empty;
				isSyntheticLanguageRule = false;
				return false;
			}

			containerDefId = elementDef.Guid;
			return true;
		}

		string IInfoResolver.ResolveDefContainerName(Guid containerDefId)
		{
			RuleRepositoryDefBase containerDef;
			return TryLookupDef(containerDefId, out containerDef) ? containerDef.Name : null;
		}

		/// <summary>
		/// Succeeds only when the info's def resolves to a DecisionTableDef; the out value is then
		/// that def's own Guid.
		/// </summary>
		bool IInfoResolver.IsDecisionTableRuleElement(int infoId, out Guid decisionTableDefId)
		{
			var defId = ((IInfoResolver)this).ResolveSourceDefId(infoId);

			if (defId == Guid.Empty)
			{
				decisionTableDefId = Guid.Empty;
				return false;
			}

			RuleRepositoryDefBase def;
			if (TryLookupDef(defId, out def) && def is DecisionTableDef)
			{
				decisionTableDefId = defId;
				return true;
			}

			decisionTableDefId = Guid.Empty;
			return false;
		}

		/// <summary>
		/// Empty string when session state has no container for the id.
		/// </summary>
		public string ResolveStateContainerName(Guid containerId)
		{
			var container = _sessionState.GetContainer(containerId);
			return container != null ? container.GetElementId() : string.Empty;
		}

		TraceEvent IInfoResolver.CreateTraceEvent(int parentEventId, ITraceFrame rootFrame, TraceActivityType activityType, string displayNameOverride, string result, bool valueChanged, Guid languageRuleDefId, Guid decisionTableDefId)
		{
			var traceEvent = new TraceEvent(parentEventId, rootFrame, activityType, valueChanged, result);
			return PopulateTraceEvent(traceEvent, rootFrame, activityType, languageRuleDefId, decisionTableDefId, displayNameOverride);
		}

		string IInfoResolver.ResolveDefDisplayText(Guid defId)
		{
			RuleRepositoryDefBase def;
			if (!TryLookupDef(defId, out def))
				return null;

			return ResolveDefDisplayText(def);
		}

		/// <summary>
		/// Info id 0 gives an empty string. With the container in session state, the element for
		/// the info supplies the id. Otherwise the id is rebuilt from the cached instance: the
		/// first dotted segment of the container name plus the type load sequence form the entity
		/// id, the remaining segments joined with "/" form a path, and the value name is appended.
		/// </summary>
		public string ResolveStateId(Guid containerId, int infoId)
		{
			if (infoId == 0)
				return string.Empty;

			var container = _sessionState.GetContainer(containerId);
			var info      = _ruleAppInfo.GetInfoById(infoId);

			if (container == null)  // Will be the case for tracing actions that execute BEFORE rule engine state is initialized, e.g. Set Defaults
			{
				// If we've seen this container before, then we can determine the container's type/format from type load sequence and construct its entity id
				// e.g. Contact.2/ths, Entity.3/stuff
				ContainerInstance cachedInstance;
				if(!_containerInstanceCache.TryGetValue(containerId, out cachedInstance))
					return string.Empty; // Instance of this container not seen previously - punt and print empty string

				var valueInfo = info as IValueInfo;
				if (valueInfo == null)
					return string.Empty; // Can't do anything useful with non-value infos

				// Example: container name "Contact.carriers.reference" with sequence 2 gives an
				// entity built from "Contact" and 2, a path "carriers/reference", and then the
				// value name.
				var nameParts = cachedInstance.ContainerInfo.Name.Split('.');

				if (nameParts.Length == 0)
				{
					// Result for named entity: Contact.basicContact
					var entityId    = EntityIdentifier.FormatEntityIdString(cachedInstance.ContainerInfo.Name, cachedInstance.TypeLoadSequence);

					// Result for root element/value: Contact.2/iid
					return ElementIdentifier.FormatValuePath(entityId, valueInfo.Name);
				}
				else
				{
					// Results for sub-element/value: Contact.2/carriers.reference.iid
					var baseEntity  = ElementIdentifier.FormatEntityId(nameParts[0], cachedInstance.TypeLoadSequence);
					var dataTypePath = string.Join("/", nameParts.Skip(1));
					var stem = ElementIdentifier.FormatValuePath(baseEntity, dataTypePath);

					// Result for container/value in sub-element/value: Contact.2/carriers.reference.iid.liveBool
					return ElementIdentifier.FormatValuePath(stem, valueInfo.Name);
				}
			}

			return container.GetElementByIInfo(info).GetElementId();
		}

		/// <summary>
		/// The first registration wins; later calls for the same id are ignored, even with a
		/// different info or sequence.
		/// </summary>
		public void CacheStateContainerInfo(Guid containerId, IContainerInfo containerInfo, int typeLoadSequence)
		{
			if (_containerInstanceCache.ContainsKey(containerId))
				return;

			_containerInstanceCache[containerId] = new ContainerInstance(containerInfo, typeLoadSequence);
		}

		/// <summary>
		/// Rule sets give their own name, or their logical parent's name when independent. Value
		/// infos defer to their parent. Context containers and collection members report the data
		/// type name of the field holding them. Other containers give their own name, and anything
		/// else gives null.
		/// </summary>
		public string ResolveAuthoringContext(ILogicalContainerInfo logicalContainerInfo)
		{
			var ruleSet = logicalContainerInfo as IRuleSetInfo;
			if (ruleSet != null)
			{
				return (ruleSet.IsIndependent ? ruleSet.LogicalParentContainer.Name : ruleSet.Name);
			}

			var valueInfo = logicalContainerInfo as IValueInfo;
			if (valueInfo != null)
				return ResolveAuthoringContext(valueInfo.LogicalParentContainer);

			var containerInfo = logicalContainerInfo as IContainerInfo;
			if (containerInfo != null)
			{
				if (containerInfo.IsContextContainer)
					return ((IContextContainerInfo)containerInfo).ContextParentContainerFieldInfo.DataType.Name;

				if (containerInfo.IsCollectionMemberContainer)
					return containerInfo.ParentContainerFieldInfo.DataType.Name;
			}

			return containerInfo == null ? null : containerInfo.Name;
		}

		/// <summary>
		/// Falls back to the info's own name when it has no source def or the def is in neither
		/// cache.
		/// </summary>
		public string ResolveDefName(ILogicInfo logicInfo)
		{
			var defId = ResolveDefId(logicInfo);

			RuleRepositoryDefBase def;

			return defId != Guid.Empty && TryLookupDef(defId, out def) ? ResolveDefDisplayText(def) : logicInfo.Name;
		}
	}
}
