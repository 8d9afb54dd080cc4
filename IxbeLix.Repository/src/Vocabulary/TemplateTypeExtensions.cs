/*
 * Resolves a TemplateType value to the compiled type and the TemplateDef type declared by the
 * mapping attribute on its enum field. It throws when the needed type is absent. It also decides
 * whether a template kind may be used where a given vocabulary lives; only ExecuteWebService is
 * restricted.
 */
using System.ComponentModel;
using System.Linq;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Vocabulary
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TemplateTypeExtensions
    {
        public static System.Type GetCompiledType(this TemplateType templateType)
        {
            TemplateTypeClassMappingAttribute mapping = templateType.GetClassMapping();
            if (mapping.CompiledType == null)
            {
                throw new System.Exception($"Unknown Compiled Type for Template Type {templateType.ToString()}");
            }
            return mapping.CompiledType;
        }

        public static System.Type GetTemplateDefType(this TemplateType templateType)
        {
            TemplateTypeClassMappingAttribute mapping = templateType.GetClassMapping();
            if (mapping.TemplateDefType == null)
            {
                throw new System.Exception($"Missing TemplateDef type mapping for TemplateType {templateType.ToString()}");
            }
            return mapping.TemplateDefType;
        }

        /// <summary>
        /// The enum member is found by the value's name. A value with no named member, such as
        /// (TemplateType)999, gives "999", and First() then throws. A field without the attribute
        /// yields null.
        /// </summary>
        private static TemplateTypeClassMappingAttribute GetClassMapping(this TemplateType templateType)
        {
            var enumTokenName = templateType.ToString();
            var enumField = typeof(TemplateType).GetMember(enumTokenName).First();
            var attributes = enumField.GetCustomAttributes(typeof(TemplateTypeClassMappingAttribute), inherit: false);
            return attributes.Cast<TemplateTypeClassMappingAttribute>().FirstOrDefault();
        }

        /// <summary>
        /// ExecuteWebService is rejected when the vocabulary belongs to a DecisionDef or to a rule
        /// set marked as a decision rule. A null vocabulary, and every other template type, counts
        /// as valid.
        /// </summary>
        internal static bool IsValidInContext(this TemplateType templateType, VocabularyDef vocabulary)
        {
            if (templateType == TemplateType.ExecuteWebService)
            {
                bool isInDecisionDef = vocabulary?.Parent is DecisionDef;
                bool isInDecisionRuleSet = vocabulary?.Parent is RuleSetDef ruleSetDef && ruleSetDef.IsDecisionRule;
                return !(isInDecisionDef || isInDecisionRuleSet);
            }

            return true;
        }
    }
}
