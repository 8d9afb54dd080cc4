/*
 * A typed list of template definitions over the repository collection base. Adds, indexed access
 * and removals all go through the base; when the base reports a removal complete, the removed
 * template's remove event is raised so its rule application can react. Enumeration as TemplateDef
 * items goes through a generic enumerator over this collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class TemplateDefCollection : RuleRepositoryDefCollection, IEnumerable<TemplateDef>
    {
        /// <summary>
        /// The parameterless constructor lets the XML serializer create the collection; it starts
        /// with no parent.
        /// </summary>
        public TemplateDefCollection() : this(null)
        {
            
        }

        internal TemplateDefCollection(IParent parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns the same template it was given, so the result can be used inline.
        /// </summary>
        public TemplateDef Add(TemplateDef templateDef)
        {
            base.Add(templateDef);

            return templateDef;
        }

        public void AddRange(TemplateDef[] templateDefs)
        {
            // A null array throws. Items are added in order, so a failure partway leaves the
            // earlier ones added.
            for (int i = 0; i < templateDefs.Length; i++)
            {
                Add(templateDefs[i]);
            }
        }

        public new TemplateDef this[int index]
        {
            get
            {
                // The cast throws if the base holds an item that is not a TemplateDef.
                return (TemplateDef)base[index];
            }
            set
            {
                base[index] = value;
            }
        }

        public void Remove(TemplateDef template)
        {
            base.Remove(template);
        }

        public void Remove(string templateName)
        {
            // Goes backwards so removals do not shift items still to be visited; every template
            // with that name is removed.
            for (int i = this.Count - 1; i > -1; i--)
            {
                if (this[i].Name == templateName)
                {
                    RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Each removed template lets the rule application drop references to it after the removal
        /// completes.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            TemplateDef templateDef = value as TemplateDef;
            // Values that are not templates skip the event but still reach the base handler.
            if (templateDef != null)
            {
                TemplateDef.FireRemoveEvent(templateDef);
            }
            base.OnRemoveComplete(index, value);
        }

        #region IEnumerable<TemplateDef> Members

        IEnumerator<TemplateDef> IEnumerable<TemplateDef>.GetEnumerator()
        {
            return new IxbeLix.Common.Utilities.GenericEnumerator<TemplateDef>(this);
        }

        #endregion
    }
}
