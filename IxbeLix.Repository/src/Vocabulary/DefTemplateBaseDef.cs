/*
 * Abstract base for templates that become rule actions, with each subclass building a
 * RuleActionDef from a TemplateValueDef. Two static helpers wrap placeholder values and whole
 * expressions in the outward and inward context functions for values in a referenced context.
 * Modification checks extend the base comparison with the template's scope and placeholders. Each
 * placeholder is reduced to its ToText form and the list joined into one string.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public abstract class DefTemplateBaseDef : TemplateDef, IDynamicActionDef
    {
        public abstract RuleActionDef BuildActionDef(TemplateValueDef valueDef);
        
        /// <summary>
        /// Rewrites each placeholder value v in place to the outward-context function applied to v,
        /// so v becomes the function name followed by (v).
        /// </summary>
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        internal static void UnwrapPlaceholderContexts(PlaceholderExpression expression)
        {
            expression.UpdatePlaceholderValues(
                delegate(ref string placeholderValue)
                {
                    placeholderValue = MasterFunctionList.SpecialFunctions._outwardContextFunction + "(" + placeholderValue + ")"; 
                });
        }

        /// <summary>
        /// Builds the inward-context call from the context and the expression, separated by the
        /// parser's function delimiter.
        /// </summary>
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        internal static string WrapContext(string context, string expression)
        {
            string delim = ExpressionParser.GetFunctionDelimiter();
            return MasterFunctionList.SpecialFunctions._inwardContextFunction + "(" + context + delim + expression + ")";
        }

        /// <summary>
        /// Placeholders are compared only when the base finds no change, using their ToText forms
        /// joined with semicolons. The comparison follows list order, so the same placeholders
        /// reordered count as modified.
        /// </summary>
        protected internal override bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
        {
            bool modified = base.CheckForModified(editedDef, forSecurity);
            if (!modified)
            {
                DefTemplateBaseDef actual = (DefTemplateBaseDef)editedDef;
                List<string> plcs = new List<string>();
                foreach (TemplatePlaceholderDef def in Placeholders)
                    plcs.Add(def.ToText());
                List<string> plcsEdited = new List<string>();
                foreach (TemplatePlaceholderDef def in actual.Placeholders)
                    plcsEdited.Add(def.ToText());
                string s1 = String.Join("; ", plcs.ToArray());
                string s2 = String.Join("; ", plcsEdited.ToArray());
                modified = (s1 != s2);
            }
            return modified;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool modified = base.FindModifiedDifferences(editedDef, messages);
            DefTemplateBaseDef actual = (DefTemplateBaseDef) editedDef;

            // Scope and placeholders are always compared here. All placeholder differences go into
            // a single message carrying both joined lists, for example a; b against a; c.
            if (TemplateScope != actual.TemplateScope)
            {
                modified = true;
                AddStandardChangeMessage(messages, "scope", TemplateScope.ToString(), actual.TemplateScope.ToString());
            }
            List<string> plcs = new List<string>();
            foreach (TemplatePlaceholderDef def in Placeholders)
                plcs.Add(def.ToText());
            List<string> plcsEdited = new List<string>();
            foreach (TemplatePlaceholderDef def in actual.Placeholders)
                plcsEdited.Add(def.ToText());
            string s1 = String.Join("; ", plcs.ToArray());
            string s2 = String.Join("; ", plcsEdited.ToArray());
            if (s1 != s2)
            {
                modified = true;
                AddStandardChangeMessage(messages, "placeholders", s1, s2);
            }
            return modified;
        }
    }
}
