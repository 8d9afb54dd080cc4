/*
 * Holds the ordered argument defs of an execute-JavaScript-function action. The indexer and
 * enumerator are typed to that def. Every item added or inserted is subscribed to its
 * PropertyChanged event, and removal unsubscribes it. Any property change on an item is re-raised
 * as a collection Reset, so listeners to the collection see argument edits. Lookup by name and a
 * space-separated name list are also provided.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
    /// <summary>
    /// A collection of <see cref="ExecuteJavaScriptFunctionActionParamDef" /> instances.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ExecuteJavaScriptFunctionActionParamDefCollection : RuleRepositoryDefCollection, IEnumerable<ExecuteJavaScriptFunctionActionParamDef>
    {
        // Public Ctor(s) ===============================================

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExecuteJavaScriptFunctionActionParamDefCollection()
            : this(_nullParent) { }

        /// <summary>
        /// Used by the owning action so the collection starts with that action as its parent.
        /// </summary>
        internal ExecuteJavaScriptFunctionActionParamDefCollection(IParent parent)
            : base(parent) { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExecuteJavaScriptFunctionActionParamDefCollection(ExecuteJavaScriptFunctionActionParamDef[] initialItems)
            : base(initialItems) { }

        private static IParent _nullParent;

        // Public Properties ============================================

        public new ExecuteJavaScriptFunctionActionParamDef this[int index]
        {
            get { return (ExecuteJavaScriptFunctionActionParamDef)base[index]; }
            set { base[index] = value; }
        }

		internal bool HaveAtLeastOneNamedArg
		{
			// True as soon as any argument has a non-empty name. An empty collection gives false.
			get
			{
				foreach (ExecuteJavaScriptFunctionActionParamDef paramDef in this)
				{
					if (!string.IsNullOrEmpty(paramDef.Name))
					{
						return true;
					}
				}
				return false;
			}
		}

        // Public Methods ===============================================

        public ExecuteJavaScriptFunctionActionParamDef Add(ExecuteJavaScriptFunctionActionParamDef value)
        {
            // Subscribing before the base Add means the item's later property changes are reported
            // as collection resets.
            value.PropertyChanged += ParameterDef_PropertyChanged;
            return (ExecuteJavaScriptFunctionActionParamDef)base.Add(value);
        }

        // Insert override to ensure param def value changed fires
        public override RuleRepositoryDefBase Insert(int index, RuleRepositoryDefBase newItem)
        {
            // Subscribes the inserted item after the base insert, matching Add, so inserted
            // arguments also report changes.
            RuleRepositoryDefBase returnVal = base.Insert(index, newItem);
            newItem.PropertyChanged += ParameterDef_PropertyChanged;
            return returnVal;
        }

        public override void Remove(RuleRepositoryDefBase item)
        {
            // Unsubscribes before removal, so a removed item no longer triggers resets on this
            // collection.
            item.PropertyChanged -= ParameterDef_PropertyChanged;
            base.Remove(item);
        }

        void ParameterDef_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any item property change is reported as a Reset, not as a specific item change.
            OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }

        public bool TryGetValue(string name, out ExecuteJavaScriptFunctionActionParamDef paramDef)
        {
            // Returns the first argument whose Name equals name exactly. Unnamed arguments match
            // only a null name. If none matches, paramDef is null.
            foreach (ExecuteJavaScriptFunctionActionParamDef argDef in this)
            {
                if (argDef.Name == name)
                {
                    paramDef = argDef;
                    return true;
                }
            }
            paramDef = null;
            return false;
        }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder();

            // Joins the argument names with single spaces. For example, names x, y and z give "x y
            // z", and an empty collection gives "".
            int count = Count;
            if (count > 0)
            {
                ExecuteJavaScriptFunctionActionParamDef def = this[0];
                output.Append(def.Name);

                for (int x = 1; x < count; x++)
                {
                    def = this[x];
                    output.Append(" ");
                    output.Append(def.Name);
                }
            }
            return output.ToString();
        }

        IEnumerator<ExecuteJavaScriptFunctionActionParamDef> IEnumerable<ExecuteJavaScriptFunctionActionParamDef>.GetEnumerator()
        {
            // Typed enumeration wraps this collection, which lets foreach over ParameterValues
            // yield parameter defs directly.
            return new GenericEnumerator<ExecuteJavaScriptFunctionActionParamDef>(this);
        }
    }
}
