/*
 * Flattens a rule repository def and everything it contains into one list, depth-first, with each
 * parent before its children. AsEnumerable creates the list, and CollectDefs dispatches on the
 * def's type to the Collect helpers. Those helpers loop over a child collection and call
 * CollectDefs again for each child. The list is filled eagerly and returned whole. Rule bodies
 * behind a LanguageRuleDef are walked only when includeLanguageRuleBodies is true, and that flag
 * is handed down through the recursion.
 */
using System;
using System.Collections.Generic;

using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Extensions
{
	public static class RuleRepositoryDefBaseExtensions
	{
		/// <summary>
		/// Equivalent to passing false, so the bodies of language rules are left out.
		/// </summary>
		public static IEnumerable<RuleRepositoryDefBase> AsEnumerable(this RuleRepositoryDefBase def)
		{
			return AsEnumerable(def, false);
		}

		public static IEnumerable<RuleRepositoryDefBase> AsEnumerable(this RuleRepositoryDefBase def, bool includeLanguageRuleBodies)
		{
			// A null root throws here, while null children met during the walk are simply skipped
			// by CollectDefs.
			if (def == null)
				throw new ArgumentNullException("def");

			var defs = new List<RuleRepositoryDefBase>();
			CollectDefs(def, defs, includeLanguageRuleBodies);

			return defs;
		}

		/// <summary>
		/// Adds def before anything below it. No visited set is kept, so a def reachable through
		/// two owners is added twice.
		/// </summary>
		private static void CollectDefs(this RuleRepositoryDefBase def, List<RuleRepositoryDefBase> defs, bool includeLanguageRuleBodies)
		{
			if (def == null)
				return;

			defs.Add(def);

			// An ExclusiveRuleDef takes only this branch, so the interface checks in the final
			// else are never applied to it.
			if (def is ExclusiveRuleDef)
			{
				ExclusiveRuleDef exclusiveRuleDef = (ExclusiveRuleDef)def;
				for (int i = 0; i < exclusiveRuleDef.Conditions.Count; i++)
					CollectDefs(exclusiveRuleDef.Conditions[i], defs, includeLanguageRuleBodies);
				// The root is added as it is, without recursion; its sub-rules come in through
				// DefaultSubRules.
				if (exclusiveRuleDef.DefaultSubRulesRoot != null)
					defs.Add(exclusiveRuleDef.DefaultSubRulesRoot);
				for (int i = 0; i < exclusiveRuleDef.DefaultSubRules.Count; i++)
					CollectDefs(exclusiveRuleDef.DefaultSubRules[i], defs, includeLanguageRuleBodies);
			}
			else if (def is LanguageRuleDef)
			{
				// The flag is read only here. When it is false, the language rule itself is listed
				// but nothing inside it.
				if (includeLanguageRuleBodies)
					CollectDefs(((LanguageRuleDef)def).RuleElement, defs, true);
			}
			else
			{
				// These checks are independent, so a def implementing several interfaces gets each
				// group in this order: entities, data elements, inline value list items, fields,
				// end points, rule elements, vocabulary, then rule application extras.
				if (def is IContainsEntities)
					((IContainsEntities)def).CollectEntities(defs, includeLanguageRuleBodies);
				if (def is IContainsDataElements)
					((IContainsDataElements)def).CollectDataElements(defs, includeLanguageRuleBodies);
				// Value list items are added flat, without descending into them.
				if (def is InlineValueListDef)
					defs.AddRange(((InlineValueListDef)def).Items);
				if (def is IContainsFields)
					((IContainsFields)def).CollectFields(defs, includeLanguageRuleBodies);
				if (def is IContainsEndPoints)
					((IContainsEndPoints)def).CollectEndPoints(defs, includeLanguageRuleBodies);
				if (def is IContainsRuleElements)
					((IContainsRuleElements)def).CollectRuleElements(defs, includeLanguageRuleBodies);
				if (def is IContainsVocabulary)
					((IContainsVocabulary)def).CollectVocabulary(defs);
				if (def is RuleApplicationDef)
				{
					var ruleApp = def as RuleApplicationDef;

					if (ruleApp != null)
					{
						// Libraries, their functions and categories are added flat; only the
						// decisions below are walked recursively.
						for (int i = 0; i < ruleApp.UdfLibraries.Count; i++)
						{
							var udfLibDef = ruleApp.UdfLibraries[i];
							defs.Add(udfLibDef);
							defs.AddRange(udfLibDef.UserDefinedFunctions);
						}

						defs.AddRange(ruleApp.Categories);
					}

					ruleApp.CollectDecisions(defs, includeLanguageRuleBodies);
				}
			}
		}

		public static void CollectDecisions(this RuleApplicationDef def, List<RuleRepositoryDefBase> defs,
			bool includeLanguageRuleBodies)
		{
			var ruleApp = def;
			if (ruleApp == null)
				return;

			for (int i = 0; i < ruleApp.Decisions.Count; i++)
				CollectDefs(ruleApp.Decisions[i], defs, includeLanguageRuleBodies);
		}

		public static void CollectEndPoints(this IContainsEndPoints def, List<RuleRepositoryDefBase> defs,
			bool includeLanguageRuleBodies)
		{
			var endPointsOwner = def;
			if (endPointsOwner == null)
				return;

			for (int i = 0; i < endPointsOwner.EndPoints.Count; i++)
				CollectDefs(endPointsOwner.EndPoints[i], defs, includeLanguageRuleBodies);
		}

		/// <summary>
		/// This helper takes no flag: the vocabulary and its templates are added without recursion,
		/// with the vocabulary first.
		/// </summary>
		public static void CollectVocabulary(this Vocabulary.IContainsVocabulary def, List<RuleRepositoryDefBase> defs)
		{
			var vocabulary = def != null ? def.Vocabulary : null;
			if (vocabulary == null)
				return;

			defs.Add(vocabulary);

			for (int i = 0; i < vocabulary.Templates.Count; i++)
			{
				var templateDef = vocabulary.Templates[i];
				defs.Add(templateDef);
			}
		}

		public static void CollectRuleElements(this IContainsRuleElements def, List<RuleRepositoryDefBase> defs,
												bool includeLanguageRuleBodies)
		{
			var containsRuleElements = def;
			if (containsRuleElements == null)
				return;

			for (var i = 0; i < containsRuleElements.RuleElements.Count; i++)
			{
				var ruleElement = containsRuleElements.RuleElements[i];
				// Rule set parameters are added before the element itself. So an element with
				// parameters P1 and P2 yields P1, P2, the element, then the element's own
				// children.
				var containsParameters = ruleElement as IContainsRuleSetParameters;
				if (containsParameters != null)
				{
					defs.AddRange(containsParameters.Parameters);
				}
				CollectDefs(ruleElement, defs, includeLanguageRuleBodies);
			}
		}

		public static void CollectFields(this IContainsFields def, List<RuleRepositoryDefBase> defs,
											bool includeLanguageRuleBodies)
		{
			var fieldsOwner = def;
			if (fieldsOwner == null)
				return;

			for (int i = 0; i < fieldsOwner.Fields.Count; i++)
				CollectDefs(fieldsOwner.Fields[i], defs, includeLanguageRuleBodies);
		}

		public static void CollectEntities(this IContainsEntities def, List<RuleRepositoryDefBase> defs,
											bool includeLanguageRuleBodies)
		{
			var entitiesOwner = def;
			if (entitiesOwner == null)
				return;

			for (int i = 0; i < entitiesOwner.Entities.Count; i++)
				CollectDefs(entitiesOwner.Entities[i], defs, includeLanguageRuleBodies);
		}

		public static void CollectDataElements(this IContainsDataElements def, List<RuleRepositoryDefBase> defs,
												bool includeLanguageRuleBodies)
		{
			var dataElementsOwner = def;
			if (dataElementsOwner == null)
				return;

			for (int i = 0; i < dataElementsOwner.DataElements.Count; i++)
				CollectDefs(dataElementsOwner.DataElements[i], defs, includeLanguageRuleBodies);
		}
	}
}
