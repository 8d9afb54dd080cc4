/*
 * Attribute placed on TemplateType enum fields that pairs each template kind with its compiled
 * type and its TemplateDef type.
 */
using System;

namespace IxbeLix.Repository.Vocabulary
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class TemplateTypeClassMappingAttribute : Attribute
    {
        public readonly Type CompiledType;
        public readonly Type TemplateDefType;

        public TemplateTypeClassMappingAttribute(Type compiledType, Type templateDefType)
        {
            CompiledType = compiledType;
            TemplateDefType = templateDefType;
        }
    }
}
