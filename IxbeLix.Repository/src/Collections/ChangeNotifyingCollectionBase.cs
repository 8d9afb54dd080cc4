/*
 * Turns the CollectionBase completion hooks into INotifyCollectionChanged events, so a typed
 * collection derived from it raises CollectionChanged after each clear, insert, removal or
 * replacement. Each Complete override first runs the base hook and then calls one of the
 * OnCollectionChanged overloads. That overload builds the matching
 * NotifyCollectionChangedEventArgs and raises the event only when at least one handler is
 * attached.
 */
namespace IxbeLix.Repository.Collections
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    [System.Serializable]
    public abstract class ChangeNotifyingCollectionBase : CollectionBase, INotifyCollectionChanged
    {
        /// <summary>
        /// The field target keeps the event's backing delegate out of serialization, so subscribers
        /// are not serialized with the collection and a deserialized instance starts with no
        /// handlers.
        /// </summary>
        [field:System.NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            // A clear carries no list of the removed items, so a single Reset is raised instead of
            // one Remove per item.
            OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            OnCollectionChanged(NotifyCollectionChangedAction.Add, value, index);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, value, index);
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            // For a Replace, the arguments go in the order NotifyCollectionChangedEventArgs
            // expects: the new value, then the old value, at the shared index.
            OnCollectionChanged(NotifyCollectionChangedAction.Replace, newValue, oldValue, index);
        }

        protected void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, item, index));
            }
        }

        /// <summary>
        /// This new-index and old-index form fits Move notifications; none of the Complete
        /// overrides here calls it.
        /// </summary>
        protected void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int newIndex, int oldIndex)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, item, newIndex, oldIndex));
            }
        }

        protected void OnCollectionChanged(NotifyCollectionChangedAction action, object item, object oldItem, int index)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, item, oldItem, index));
            }
        }

        protected void OnCollectionChanged(NotifyCollectionChangedAction action)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action));
            }
        }
    }
}
