/*
 * Collects the rule sets reachable from a rule element's context and hands each to a callback with
 * the chain of defs leading to it. CollectInternal first visits rule-app-level rule sets when
 * asked. It then visits entity rule sets reached through the element's entity-typed rule set
 * parameters and declared variables. Finally it walks the context def through entities, decisions,
 * fields and decision fields, following non-collection fields into their linked entities. Options
 * flags decide what is visited, a stack of defs on the current branch stops cycles, and a false
 * return from the callback aborts the whole walk.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Utilities
{
	internal abstract class RuleCollectorBase
	{
		/// <summary>
		/// CollectInternal reads only the options passed to it, not this field.
		/// </summary>
		protected readonly Options _options;
		/// <summary>
		/// The def whose rule set parameters and enclosing declarations supply entity types; only a
		/// RuleElementDef contributes them.
		/// </summary>
		private readonly RuleRepositoryDefBase _def;

		protected RuleCollectorBase(RuleRepositoryDefBase def, Options options)
		{
			_def = def;
			_options = options;
		}

		protected bool CollectInternal(Options options, CollectRuleSetHandler onVisitRuleSet)
		{
			if (options == null) return false;

			if (options.IncludeIndependentRuleSets)
			{
				var ruleApp = options.Context?.ThisRuleApp;
				if (ruleApp != null)
				{
					// The two-slot path is reused with slot 1 overwritten for each rule set, so a
					// handler keeping pathElements must copy it; these are the only visits made
					// with isContextRuleSet false.
					var pathElements = new RuleRepositoryDefBase[2];
					pathElements[0] = ruleApp;
					var pathShortcutOptions = new Options(ruleApp, options);

					foreach (RuleSetDef ruleSet in ruleApp.GetAllRuleSets())
					{
						// NOTE: These are just RuleSets that aren't on any specific def - so, we're not going to traverse down to them later.
						pathElements[1] = ruleSet;
						if (!onVisitRuleSet(ruleSet, pathShortcutOptions, pathElements, false))
							return false;
					}
				}
			}

			if (options.IncludeEntityRuleSets || options.IncludeFieldRuleSets || options.IncludeCollectionRuleSets)
			{
				// Entity rule sets found through a parameter or variable get that parameter or
				// variable def as their sole ancestor, followed by the rule set.
				var ruleElement = _def as RuleElementDef;
				if (ruleElement != null)
				{
					// Resolve Entity Type from RuleSetParameter

					foreach (RuleSetParameterDef parameter in ruleElement.ThisRuleSet.Parameters.Cast<RuleSetParameterDef>().Where(parameter => parameter.DataType == DataType.Entity))
					{
						// An entity name with no matching entity gives null and is skipped.
						var entityDef = parameter.ThisRuleApp.Entities[parameter.DataTypeEntityName];
						if (entityDef == null)
							continue;

						if (options.IncludeEntityRuleSets && !GetDelimitedPathsFromRuleSets(entityDef.GetAllRuleSets(false), options, onVisitRuleSet, new RuleRepositoryDefBase[] { parameter }))
							return false;
					}

					// RESOLVE ENTITY TYPE FROM DECLARE VARIABLE ACTION

					foreach (DeclareVariableActionDef variable in GetAllDeclaredVariablesInScopeRecurse(ruleElement.ParentCollection as RuleElementDefCollection).Where(variable => variable.DataType == DataType.Entity))
					{
						var entityDef = variable.ThisRuleApp.Entities[variable.DataTypeEntityName];
						if (entityDef == null)
							continue;

						if (options.IncludeEntityRuleSets && !GetDelimitedPathsFromRuleSets(entityDef.GetAllRuleSets(false), options, onVisitRuleSet, new RuleRepositoryDefBase[] { variable }))
							return false;
					}
				}

				// The stack holds the defs on the branch being walked; a def already on it counts
				// as visited, which stops cycles such as an entity whose field links back to it.
				Stack<RuleRepositoryDefBase> checkedStack = new Stack<RuleRepositoryDefBase>();

				// The result is true only when the context walk finishes; with no Context, or none
				// of the entity, field or collection flags, CollectInternal returns false even
				// after every independent rule set was visited.
				if (options.Context != null)
					return GetDelimitedPathsFromDefsRecurse(options.Context, options, onVisitRuleSet, new RuleRepositoryDefBase[0], checkedStack);
			}

			return false;
		}

		/// <summary>
		/// Yields the variables declared in the element's collection, then in the collection two
		/// parents up, and so on until a rule set's own collection is reached, so nearer scopes
		/// come first; an exclusive rule is passed over to its own parent.
		/// </summary>
		private static IEnumerable<DeclareVariableActionDef> GetAllDeclaredVariablesInScopeRecurse(RuleElementDefCollection ruleElements)
		{
			if (ruleElements == null)
				yield break;

			foreach (DeclareVariableActionDef variableDef in ruleElements.OfType<DeclareVariableActionDef>())
				yield return variableDef;

			if (ruleElements.Parent is RuleSetDef)
				yield break;

			var parent = ruleElements.Parent?.Parent as IContainsRuleElements;

			if (parent != null)
			{
				if (parent is ExclusiveRuleDef)
				{
					var vParent = (parent as ExclusiveRuleDef).Parent as IContainsRuleElements;
					if (vParent == null)
						yield break;
					parent = vParent;
				}

				foreach (var variableDef in GetAllDeclaredVariablesInScopeRecurse(parent.RuleElements))
					yield return variableDef;
			}
		}

		private static bool GetDelimitedPathsFromDefsRecurseChildFields(RuleRepositoryDefBase def, IEnumerable<RuleRepositoryDefBase> childDefs, Options options, CollectRuleSetHandler onVisitRuleSet, RuleRepositoryDefBase[] ancestorPathElements, Stack<RuleRepositoryDefBase> checkedStack)
		{
			// def is pushed so a child leading back to it stops at the Contains check, and popped
			// afterwards so other branches may visit it.
			checkedStack.Push(def);

			foreach (RuleRepositoryDefBase childDef in childDefs)
				if (!GetDelimitedPathsFromDefsRecurse(childDef, options, onVisitRuleSet, ancestorPathElements, checkedStack))
					return false;

			checkedStack.Pop();

			return true;
		}

		private static bool GetDelimitedPathsFromRuleSets(IEnumerable<RuleSetDef> ruleSets, Options options, CollectRuleSetHandler onVisitRuleSet, RuleRepositoryDefBase[] ancestorPathElements)
		{
			// One slot longer than the ancestors, with the last slot overwritten for each rule
			// set, so every call gets the same array.
			var pathElements = new RuleRepositoryDefBase[ancestorPathElements.Length + 1];
			ancestorPathElements.CopyTo(pathElements, 0);

			foreach (RuleSetDef ruleSet in ruleSets)
			{
				if (ruleSet.IsDecisionStartRuleSet) continue;
				
				pathElements[pathElements.Length - 1] = ruleSet;
				if (onVisitRuleSet != null && !onVisitRuleSet(ruleSet, options, pathElements, true))
					return false;
			}

			return true;
		}

		private static bool GetDelimitedPathsFromDefsRecurse(RuleRepositoryDefBase def, Options options, CollectRuleSetHandler onVisitRuleSet, RuleRepositoryDefBase[] ancestorPathElements, Stack<RuleRepositoryDefBase> checkedStack)
		{
			// A def already on the current branch returns true so the walk goes on without
			// revisiting it.
			if (checkedStack.Contains(def))
				return true;

			{
				// Each level copies the ancestors into a new array before appending def, so
				// sibling calls never overwrite each other's paths: from context entity E, field F
				// is visited with [E, F] and its rule sets with [E, F, ruleSet].
				var pathElements = new RuleRepositoryDefBase[ancestorPathElements.Length + 1];
				ancestorPathElements.CopyTo(pathElements, 0);
				ancestorPathElements = pathElements;
			}
			ancestorPathElements[ancestorPathElements.Length - 1] = def;

			var defEntityDef = def as EntityDef;
			if (defEntityDef != null)
			{
				// An entity's own rule sets are visited whatever the flags, but its fields are
				// walked only with IncludeEntityRuleSets.
				if (!GetDelimitedPathsFromRuleSets(defEntityDef.GetAllRuleSets(false), options, onVisitRuleSet, ancestorPathElements))
					return false;

				if (options.IncludeEntityRuleSets)
					if (!GetDelimitedPathsFromDefsRecurseChildFields(def, defEntityDef.Fields, options, onVisitRuleSet, ancestorPathElements, checkedStack))
						return false;
			}
			else
			{
				var defDecisionDef = def as DecisionDef;
				if (defDecisionDef != null)
				{
					if (!GetDelimitedPathsFromRuleSets(defDecisionDef.RuleSets.Cast<RuleSetDef>(), options, onVisitRuleSet, ancestorPathElements))
						return false;
					if (options.IncludeEntityRuleSets)
						if (!GetDelimitedPathsFromDefsRecurseChildFields(def, defDecisionDef.Fields, options, onVisitRuleSet, ancestorPathElements, checkedStack))
							return false;
				}
				else
				{
					var defFieldDef = def as FieldDef;
					if (defFieldDef != null)
					{
						// A field's own rule sets need the flag for its kind, collection or
						// single, and Complex fields also need IncludeComplexRuleSets.
						if ((!defFieldDef.IsCollection && options.IncludeFieldRuleSets) || (defFieldDef.IsCollection && options.IncludeCollectionRuleSets))
						{
							if (defFieldDef.DataType != DataType.Complex || (defFieldDef.DataType == DataType.Complex && options.IncludeComplexRuleSets))
							{
								if (!GetDelimitedPathsFromRuleSets(defFieldDef.GetAllRuleSets(), options, onVisitRuleSet, ancestorPathElements))
									return false;
							}
						}
						// Linked entity rule sets and fields are placed under the field's path,
						// without the entity itself as a path element.
						if (!defFieldDef.IsCollection && !options.ExcludeEntityChildFields)
						{
							var checkEntityDef = defFieldDef.GetLinkedEntityDef();
							if (checkEntityDef != null && !checkedStack.Contains(checkEntityDef))
							{
								if (options.IncludeEntityRuleSets)
								{
									if (!GetDelimitedPathsFromRuleSets(checkEntityDef.GetAllRuleSets(false), options, onVisitRuleSet, ancestorPathElements))
										return false;
								}
								checkedStack.Push(checkEntityDef);
								foreach (RuleRepositoryDefBase childEntityDef in checkEntityDef.GetChildCollection(typeof(FieldDef)))
								{
									// The linked entity is on the stack, so a child field leading
									// back to it is not walked again.
									if (!GetDelimitedPathsFromDefsRecurse(childEntityDef, options, onVisitRuleSet, ancestorPathElements, checkedStack))
										return false;
								}
								// Popping lets the same entity be expanded again through another
								// field elsewhere.
								checkedStack.Pop();
							}
						}
						// Nested fields are walked after the linked entity, with this field pushed
						// on the stack.
						if (defFieldDef.Fields.Any())
							if (!GetDelimitedPathsFromDefsRecurseChildFields(def, defFieldDef.Fields, options, onVisitRuleSet, ancestorPathElements, checkedStack))
								return false;
					}
					else
					{
						var defDecisionFieldDef = def as DecisionFieldDef;
						if (defDecisionFieldDef != null)
						{
							// Decision fields follow the same linked-entity walk as fields,
							// resolving the entity by DataTypeEntityName; no rule sets or nested
							// fields of the decision field itself are visited here.
							if (!defDecisionFieldDef.IsCollection && defDecisionFieldDef.DataType == DataType.Entity && !options.ExcludeEntityChildFields)
							{
								var checkEntityDef = defDecisionFieldDef.ThisRuleApp.Entities[defDecisionFieldDef.DataTypeEntityName];
								if (checkEntityDef != null && !checkedStack.Contains(checkEntityDef))
								{
									if (options.IncludeEntityRuleSets)
									{
										if (!GetDelimitedPathsFromRuleSets(checkEntityDef.GetAllRuleSets(false), options, onVisitRuleSet, ancestorPathElements))
											return false;
									}
									checkedStack.Push(checkEntityDef);
									foreach (RuleRepositoryDefBase childEntityDef in checkEntityDef.GetChildCollection(typeof(FieldDef)))
									{
										if (!GetDelimitedPathsFromDefsRecurse(childEntityDef, options, onVisitRuleSet, ancestorPathElements, checkedStack))
											return false;
									}
									checkedStack.Pop();
								}
							}
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returning false stops the walk; pathElements ends with the rule set and may be the same
		/// array on the next call.
		/// </summary>
		protected delegate bool CollectRuleSetHandler(RuleSetDef ruleSetDef, Options options, RuleRepositoryDefBase[] pathElements, bool isContextRuleSet);

		public class Options
		{
			public readonly bool IncludeEntityRuleSets;
			public readonly bool IncludeFieldRuleSets;
			public readonly bool IncludeCollectionRuleSets;
			public readonly bool IncludeComplexRuleSets;
			public readonly bool IncludeIndependentRuleSets;
			public readonly bool IncludeExplicit;
			public readonly bool IncludeAuto;
			public readonly bool ExcludeInactive;
			public readonly bool ExcludeEntityChildFields;
			public readonly RuleRepositoryDefBase Context;

			public Options(
				RuleRepositoryDefBase context,
				bool includeEntityRuleSets,
				bool includeFieldRuleSets,
				bool includeCollectionRuleSets,
				bool includeComplexRuleSets,
				bool includeIndependentRuleSets,
				bool includeExplicit,
				bool includeAuto,
				bool excludeInactive,
				bool excludeEntityChildFields
			)
			{
				this.IncludeEntityRuleSets = includeEntityRuleSets;
				this.IncludeFieldRuleSets = includeFieldRuleSets;
				this.IncludeCollectionRuleSets = includeCollectionRuleSets;
				this.IncludeComplexRuleSets = includeComplexRuleSets;
				this.IncludeIndependentRuleSets = includeIndependentRuleSets;
				this.IncludeAuto = includeAuto;
				this.IncludeExplicit = includeExplicit;
				this.ExcludeInactive = excludeInactive;
				this.ExcludeEntityChildFields = excludeEntityChildFields;
				this.Context = context;
			}

			/// <summary>
			/// Copies every flag onto a new context, as CollectInternal does to rebase independent
			/// rule sets onto the rule app.
			/// </summary>
			public Options(
				RuleRepositoryDefBase context,
				Options options
			) :
				this
				(
					context,
					options.IncludeEntityRuleSets,
					options.IncludeFieldRuleSets,
					options.IncludeCollectionRuleSets,
					options.IncludeComplexRuleSets,
					options.IncludeIndependentRuleSets,
					options.IncludeExplicit,
					options.IncludeAuto,
					options.ExcludeInactive,
					options.ExcludeEntityChildFields
				)
			{}
		}
	}
}
