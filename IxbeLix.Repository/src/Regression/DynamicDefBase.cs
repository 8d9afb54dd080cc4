/*
 * Stores each property of a derived definition in a private dictionary keyed by property name.
 * GetValue reads an entry and gives default(T) for missing keys. SetValue writes only on a real
 * change. When it does, it moves bubble subscriptions from an old IDef value to the new one, runs
 * an optional callback, raises PropertyChanged and makes this node the new value's Parent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    [XmlInclude(typeof(AssertionDef))]
    [XmlInclude(typeof(DataStateOverrideDef))]
    [XmlInclude(typeof(DataStateMappingDef))]
    [XmlInclude(typeof(DataStateDef))]
    [XmlInclude(typeof(FolderDef))]
    [XmlInclude(typeof(ReferenceToDef))]
    [XmlInclude(typeof(TestContextDef))]
    [XmlInclude(typeof(TestDef))]
    [XmlInclude(typeof(IdentifiedDefBase))]
    [XmlInclude(typeof(TestSuiteDef))]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public abstract class DynamicDefBase : DefBase
    {
        /// <summary>
        /// Value types compare by Equals. Everything else compares by reference, so assigning a
        /// different but equal string instance counts as a change and raises PropertyChanged.
        /// </summary>
        private static bool AreEqual<T>(T newValue, T oldValue)
        {
            if (newValue is ValueType)
            {
                return newValue.Equals(oldValue);
            }
            else
            {
                return (object)newValue == (object)oldValue;
            }
        }

        protected T GetValue<T>(string propName)
        {
            object val;
            // A missing name gives default(T), for example 0 for int or null for string.
            return _values.TryGetValue(propName, out val) ? (T)val : default(T);
        }

        protected bool SetValue<T>(string propName, T newValue)
        {
            return SetValue(propName, newValue, null);
        }

        /// <summary>
        /// Returns true only when the value changed. The callback runs after the store and before
        /// the event, so listeners see its effects. Parent is set again after the event.
        /// </summary>
        protected bool SetValue<T>(string propName, T newValue, Action<object> beforeEventActions)
        {
            var oldValue = GetValue<T>(propName);
            if (!AreEqual(newValue, oldValue))
            {
                if (oldValue is IDef) RemoveBubbleEvents((IDef) oldValue);
                if (newValue is IDef) AttachBubbleEvents((IDef) newValue);

                _values[propName] = newValue;

                if (beforeEventActions != null)
                {
                    beforeEventActions(null);
                }

                OnPropertyChanged(propName);

                if (newValue is IDef) ((IDef) newValue).Parent = this;
                return true;
            }
            return false;
        }

        protected DynamicDefBase() { }

        /// <summary>
        /// The bag: absent keys are unset properties, not stored nulls.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string,object>();
    }
}
