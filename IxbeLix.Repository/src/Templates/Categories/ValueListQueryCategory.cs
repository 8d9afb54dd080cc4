/*
 * Names the value list query node of a field context by appending
 * TemplateCategories.DataElement.ValueListQuery directly to the field context's name. No separator
 * is added here, and only the name is serialized.
 */
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Templates.Categories
{
    [System.Serializable]
    [DataContract]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ValueListQueryCategory : Category
    {
        public ValueListQueryCategory()
            : base()
        {
        }

        /// <summary>
        /// Any dot or other separator has to come from the constant itself, so the shape of the
        /// name depends on that value.
        /// </summary>
        public ValueListQueryCategory(FieldContextCategory fieldContextCategory)
            : base(fieldContextCategory.Name + TemplateCategories.DataElement.ValueListQuery)
        {
        }

        public ValueListQueryCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public override IxbeLix.Repository.Templates.Categories.CategoryType CategoryType
        {
            get
            {
                return CategoryType.ValueListQueryCategory;
            }
        }
    }
}
