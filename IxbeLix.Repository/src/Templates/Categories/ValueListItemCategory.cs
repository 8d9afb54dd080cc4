/*
 * Names the item node under a parent context by appending the fixed segment ".ValueListItem". A
 * given parent therefore always yields the same name, and no item identity is part of it.
 */
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Templates.Categories
{
    [System.Serializable]
    [DataContract]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ValueListItemCategory : Category
    {
        public ValueListItemCategory()
            : base()
        {
        }

        /// <summary>
        /// Parent "App.States_ValueList" gives "App.States_ValueList.ValueListItem".
        /// </summary>
        public ValueListItemCategory(Category parentContextCategory)
            : base(parentContextCategory.Name + $".ValueListItem")
        {
        }

        public ValueListItemCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public override IxbeLix.Repository.Templates.Categories.CategoryType CategoryType
        {
            get
            {
                return CategoryType.ValueListItemCategory;
            }
        }
    }
}
