/*
 * Names a value list node as its parent context's name, a dot, the list's name and the suffix
 * "_ValueList". Serialization carries only that name, and the base class recomputes HashCode from
 * it on deserialization.
 */
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Templates.Categories
{
    [System.Serializable]
    [DataContract]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ValueListCategory : Category
    {
        public ValueListCategory()
            : base()
        {
        }

        /// <summary>
        /// Parent "App" and list "States" give "App.States_ValueList". The suffix makes the name
        /// differ from a category under the same parent that uses the plain name.
        /// </summary>
        public ValueListCategory(Category parentContextCategory, IxbeLix.Repository.ValueLists.ValueListDef valueList)
            : base(parentContextCategory.Name + $".{valueList.Name}_ValueList")
        {
        }

        public ValueListCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public override IxbeLix.Repository.Templates.Categories.CategoryType CategoryType
        {
            get
            {
                return CategoryType.ValueListCategory;
            }
        }
    }
}
