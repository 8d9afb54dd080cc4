/*
 * Turns a language rule definition into a LanguageRuleInfo and loads its inner logic beneath it.
 * When the definition has no rule element, the loader records an authoring warning and creates
 * nothing. Otherwise it registers the info and attaches any context version date overrides. It
 * then derives a child context that carries the rule's name once and hides the loaded elements
 * from authors. Versioned rules go through the versioned container loader, which calls
 * LoadTransformedDefaultLogic back for the default body; unversioned rules load their single rule
 * element directly with name auto-repair on.
 */
using System.Linq;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Infos
{
    internal class LanguageRuleInfo : TransformedSourceDefInfo, ILanguageRuleInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        protected override string GetVisualIconName()
        {
            return "LanguageRule";
        }

        public static class LanguageRuleDefLoader
        {
            public static void LoadLanguageRuleDef(BuildTaskFrame currentTaskFrame, LogicDefLoadContext parentLoadContext, LanguageRuleDef languageRuleDef)
            {
                var infoLoadEngine = parentLoadContext.InfoLoadEngine;
                var ruleElement = languageRuleDef.RuleElement;
                if (ruleElement == null)
                {
                    // Returning here means no info is created for this rule, so nothing is
                    // registered for it.
                    infoLoadEngine.RecordAuthoringWarning(languageRuleDef, "Inner Logic", AuthoringErrorMessages.Factory.LanguageRuleInnerContentIsNull(languageRuleDef.Name));
                    return;
                }
                
                var info = infoLoadEngine.NewInfo<LanguageRuleInfo>();
                info.FullName = languageRuleDef.GetFullName();

                infoLoadEngine.CreateSourceDefInfo(languageRuleDef, info);

                info.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, infoLoadEngine, languageRuleDef);

                // Each setter hands back its context through out, and childContext is reassigned
                // every time so the settings accumulate in one chain.
                parentLoadContext.SetAssociatedSourceRuleInfo(info, out var childContext);

                // The rule's own name is applied only when no one-time override came down from the
                // parent, so an inherited override takes precedence.
                if (childContext.OneTimeNameOverride == null)
                    childContext.SetOneTimeNameOverride(languageRuleDef.Name, out childContext);

                childContext.Set_IsVisibleToAuthor(false, out childContext);

                // A non-null but empty Versions collection counts as unversioned and takes the
                // direct path below.
                if (languageRuleDef.Versions != null && languageRuleDef.Versions.Any())
                {
                    LogicVersionSetInfo.VersionedLogicContainerDefLoader.LoadVersionedLogicContainerDef(currentTaskFrame, childContext, languageRuleDef, LoadTransformedDefaultLogic);
                }
                else
                {
                    childContext.SetAutoRepairElementNameProblems(true, out childContext);

                    LogicDefLoader.LoadLogicElement(currentTaskFrame, childContext, ruleElement);
                }
            }

            /// <summary>
            /// Callback for the default version: the context it receives already carries the
            /// default version's name override, so only the null check and auto-repair are added
            /// here.
            /// </summary>
            private static void LoadTransformedDefaultLogic(BuildTaskFrame currentTaskFrame, LogicDefLoadContext overrideNameLoadContext, LanguageRuleDef versionedSourceRuleDef)
            {
                var ruleDef = versionedSourceRuleDef.RuleElement;
                if (ruleDef == null)
                {
                    overrideNameLoadContext.InfoLoadEngine.RecordAuthoringWarning(versionedSourceRuleDef, "Inner Logic", AuthoringErrorMessages.Factory.LanguageRuleInnerContentIsNull(versionedSourceRuleDef.Name));
                    return;
                }

                overrideNameLoadContext.SetAutoRepairElementNameProblems(true, out var childContext);

                LogicDefLoader.LoadLogicElement(currentTaskFrame, childContext, ruleDef);
            }
        }
    }
}
