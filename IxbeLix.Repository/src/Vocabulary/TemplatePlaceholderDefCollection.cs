/*
 * Holds a template's placeholders and lets them be looked up or replaced by name or by Guid. The
 * name lookup creates and adds a missing placeholder, while the Guid lookup returns null for a
 * missing one. Validate gathers every placeholder's messages, and the generic enumerator lets
 * callers iterate the collection as TemplatePlaceholderDef.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlInclude(typeof(TemplatePlaceholderDef))]
    public class TemplatePlaceholderDefCollection : RuleRepositoryDefCollection, IEnumerable<TemplatePlaceholderDef>
    {
        public TemplatePlaceholderDefCollection() : base()
        {
        }

        internal TemplatePlaceholderDefCollection(IParent parent) : base(parent)
        {
        }

        /// <summary>
        /// The name indexer adds a missing name before it is removed, so removing an unknown name
        /// leaves the collection as it was.
        /// </summary>
        public void Remove(string name)
        {
            this.Remove(this[name]);
        }

        public new TemplatePlaceholderDef this[string name]
        {
            // The search is a linear scan by exact name. If nothing matches, a new placeholder
            // with that name is appended and returned, so reading this["qty"] on an empty
            // collection raises the count to 1.
            get
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Name == name)
                        return (TemplatePlaceholderDef)this[i];
                }
                TemplatePlaceholderDef templatePlaceholderDef = new TemplatePlaceholderDef(name);
                this.Add(templatePlaceholderDef);
                return templatePlaceholderDef;
            }
            set
            {
                // A matching entry is replaced in place at the same index, with its parent set
                // first. With no match, the value is appended.
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Name == name)
                    {
                        value.SetParent(this);
                        this[i] = value;
                        return;
                    }
                }
                this.Add(value);
            }
        }

        public new TemplatePlaceholderDef this[Guid guid]
        {
            // Unlike the name indexer, a missing Guid returns null and adds nothing.
            get
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Guid == guid)
                        return (TemplatePlaceholderDef)this[i];
                }
                return null;
            }
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Guid == guid)
                    {
                        value.SetParent(this);
                        this[i] = value;
                        return;
                    }
                }
                this.Add(value);
            }
        }

        /// <summary>
        /// Returns true only when no placeholder produced any message. Messages are kept in
        /// collection order.
        /// </summary>
        public bool Validate(out string[] messages)
        {
            List<string> messageList = new List<string>();
            foreach (TemplatePlaceholderDef placeholder in this)
            {
                placeholder.Validate(out string[] placeMessages);
                messageList.AddRange(placeMessages);
            }
            messages = messageList.ToArray();
            return messages.Length == 0;
        }

        #region IEnumerable<TemplatePlaceholderDef> Members

        IEnumerator<TemplatePlaceholderDef> IEnumerable<TemplatePlaceholderDef>.GetEnumerator()
        {
            return new IxbeLix.Common.Utilities.GenericEnumerator<TemplatePlaceholderDef>(this);
        }

        #endregion
    }
}
