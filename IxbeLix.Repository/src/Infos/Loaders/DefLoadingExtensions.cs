/*
 * Extension helpers that narrow repository defs to the ones a load should see. When the
 * InfoLoadEngine has AllowRuleInactivation set, each filter keeps only defs whose IsActive is
 * true; otherwise the defs pass through unchanged. The two folder helpers walk nested rule set
 * folders and data folders recursively, yield the leaf defs in order, and throw BuildException for
 * null or unexpected entries.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Classifications;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Infos.Loaders
{
	internal static class DefLoadingExtensions
	{
		internal static IEnumerable<RuleRepositoryDefBase> ToDefList<T>(this IEnumerable<T> defs) where T : RuleRepositoryDefBase
		{
			// Cast changes only the element type; the result stays lazy over the source.
			return defs.Cast<RuleRepositoryDefBase>();
		}

		internal static IEnumerable<RuleVersion> GetActiveVersions(this IEnumerable<RuleVersion> defs, Builders.InfoLoadEngine loadEngine)
		{
			// The Where is deferred, so IsActive is read when the result is enumerated and not
			// when this method is called.
			var defList = defs;
			if (loadEngine.AllowRuleInactivation)
				defList = defList.Where(def => def.IsActive);
			return defList;
		 }

		internal static IEnumerable<ClassificationDef> GetActiveClassifications(this IEnumerable<ClassificationDef> defs, Builders.InfoLoadEngine loadEngine)
		{
			// This filter copies the input into a list first, so later changes to the source do
			// not reach the result.
			IEnumerable<ClassificationDef> defList = defs.ToList();
			if (loadEngine.AllowRuleInactivation)
				defList = defList.Where(def => def.IsActive);
			return defList;
		}

		internal static IEnumerable<FieldDef> GetActiveFields(this FieldDefCollection defs, Builders.InfoLoadEngine loadEngine)
		{
			IEnumerable<FieldDef> defList = defs;
			if (loadEngine.AllowRuleInactivation)
				defList = defList.Where(def => def.IsActive);
			return defList;
		}

		internal static IEnumerable<T> GetActiveFields<T>(this DefCollection<T> defs, Builders.InfoLoadEngine loadEngine) where T : RuleRepositoryDefBase
		{
			IEnumerable<T> defList = defs;
			if (loadEngine.AllowRuleInactivation)
				defList = defList.Where(def => def.IsActive);
			return defList;
		}

		internal static IEnumerable<UdfDef> GetActiveUDFs(this UdfDefCollection defs, Builders.InfoLoadEngine loadEngine)
		{
			IEnumerable<UdfDef> defList = defs;
			if (loadEngine.AllowRuleInactivation)
				defList = defList.Where(def => def.IsActive);
			return defList;
		}

		internal static IEnumerable<RuleElementDef> GetActiveRuleElements(this IEnumerable<RuleElementDef> defs, Builders.InfoLoadEngine loadEngine)
		{
			var defList = defs;
			if (loadEngine.AllowRuleInactivation)
				defList = defList.Where(def => def.IsActive);
			return defList;
		}

		internal static IEnumerable<RuleSetDef> GetFolderFlattenedActiveRuleSets(this IEnumerable<RuleElementDef> defs, Builders.InfoLoadEngine loadEngine)
		{
			// With inactivation allowed, an inactive folder is dropped before recursion, so none
			// of its rule sets are returned, including active ones.
			foreach (var def in defs.GetActiveRuleElements(loadEngine))
			{
				if (def is RuleSetFolderDef)
				{
					var folder = (RuleSetFolderDef) def;
					foreach (var ruleset in folder.RuleSets.GetFolderFlattenedActiveRuleSets(loadEngine))
					{
						yield return ruleset;
					}
				}
				else if (def is RuleSetDef)
				{
					yield return (RuleSetDef) def;
				}
				else
				{
					// A null entry gets a separate message that names null instead of passing the
					// element.
					if (def == null)
						throw new BuildException(AuthoringErrorMessages.Factory.UnexpectedLogicElementType("null"));
					throw new BuildException(AuthoringErrorMessages.Factory.UnexpectedRepositoryElement(def));
				}
			}
		}

		internal static IEnumerable<DataElementDef> GetFolderFlattenedActiveDataElements(this IEnumerable<RuleRepositoryDefBase> defs, Builders.InfoLoadEngine loadEngine)
		{
			var defList = defs;
			// The active filter applies to folders and elements alike, before the type test, so an
			// inactive data folder hides everything inside it.
			if (loadEngine.AllowRuleInactivation)
				defList = defList.Where(d => d.IsActive);
			foreach (var def in defList)
			{
				if (def is DataFolderDef)
				{
					var folder = (DataFolderDef) def;
					foreach (var ruleset in folder.DataElements.GetFolderFlattenedActiveDataElements(loadEngine))
					{
						yield return ruleset;
					}
				}
				else if (def is DataElementDef)
				{
					yield return (DataElementDef) def;
				}
				else
				{
					if (def == null)
						throw new BuildException(AuthoringErrorMessages.Factory.UnexpectedDataElementType("null"));
					throw new BuildException(AuthoringErrorMessages.Factory.UnexpectedRepositoryElement(def));
				}
			}
		}
	}
}
