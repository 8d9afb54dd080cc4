/*
 * Property-change event arguments that record whether a property was added, removed or modified,
 * along with its old and new values.
 */
using System.ComponentModel;

namespace IxbeLix.Runtime.Scripting
{
    internal class ExtendedPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        /// <summary>
        /// Added changes have no old value, so OldValue is null and NewValue holds the value.
        /// </summary>
        public static ExtendedPropertyChangedEventArgs MakeAdded(string propertyName, object value)
        {
            return new ExtendedPropertyChangedEventArgs(propertyName, PropertyChangeType.Added, null, value);
        }

        /// <summary>
        /// Removed changes keep the value that was removed in OldValue and leave NewValue null.
        /// </summary>
        public static ExtendedPropertyChangedEventArgs MakeRemoved(string propertyName, object value)
        {
            return new ExtendedPropertyChangedEventArgs(propertyName, PropertyChangeType.Removed, value, null);
        }

        public static ExtendedPropertyChangedEventArgs MakeModified(string propertyName, object oldValue, object newValue)
        {
            return new ExtendedPropertyChangedEventArgs(propertyName, PropertyChangeType.Modified, oldValue, newValue);
        }

        /// <summary>
        /// The constructor is private, so instances come only from the three factories, which keep
        /// ChangeType consistent with which values are set.
        /// </summary>
        private ExtendedPropertyChangedEventArgs(string propertyName, PropertyChangeType type, object oldValue, object newValue)
            : base(propertyName)
        {
            this.ChangeType = type;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public PropertyChangeType ChangeType
        {
            get;
            private set;
        }

        public object OldValue
        {
            get;
            private set;
        }

        public object NewValue
        {
            get;
            private set;
        }
    }
}
