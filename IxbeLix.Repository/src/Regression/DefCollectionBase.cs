/*
 * Serves as the generic base of all definition collections. It is an ObservableCollection that
 * also acts as a tree node with Parent and Container. Items added through the collection are
 * subscribed to, so their bubbled events are re-raised here, and each gets the collection as
 * Parent. Every collection change is itself bubbled upward after the normal CollectionChanged. It
 * also supplies lookup by Guid, duplicate-free adds, save forwarding and index moves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    [XmlInclude(typeof(AssertionDefCollection))]
    [XmlInclude(typeof(DataOverrideDefCollection))]
    [XmlInclude(typeof(DataStateMappingDefCollection))]
    [XmlInclude(typeof(DataStateDefCollection))]
    [XmlInclude(typeof(FolderDefCollection))]
    [XmlInclude(typeof(ReferenceToDefCollection))]
    [XmlInclude(typeof(TestContextDefCollection))]
    [XmlInclude(typeof(TestDefCollection))]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public abstract class DefCollectionBase<T> : ObservableCollection<T>, IDef, IMovableCollection where T : IdentifiedDefBase
    {
        private IDef _parent;
        protected IDef _container;

        protected DefCollectionBase()
        {
        }

        /// <summary>
        /// Members are added one by one through Add, so each gets the usual change handling.
        /// </summary>
        protected DefCollectionBase(IEnumerable<T> members) : this()
        {
            foreach (var member in members)
            {
                Add(member);
            }
        }

        /// <summary>
        /// Forwards the pre-save step to every member in order.
        /// </summary>
        internal virtual void OnBeforeSave(TestSuiteDef testSuiteDef)
        {
            foreach (var member in this)
            {
                member.OnBeforeSave(testSuiteDef);
            }
        }

        public bool AddIfNotMember(T item)
        {
            foreach (T existingItem in this)
            {
                // Reading Guid generates one on an item that has none, so a fresh item always gets
                // a new id and is added. A second item with an existing Guid returns false and is
                // not added.
                if (item.Guid == existingItem.Guid) return false;
            }
            Add(item);
            return true;
        }

        private void item_BubbledCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnBubbledCollectionChanged(sender, e);
        }

        private void item_BubbledPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnBubbledPropertyChanged(sender, e);
        }

        /// <summary>
        /// A Move lists the item in both NewItems and OldItems. Subscribing and then unsubscribing
        /// leaves it with exactly the one handler pair it had.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    var item = (IDef)(T)newItem;
                    item.BubbledPropertyChanged += item_BubbledPropertyChanged;
                    item.BubbledCollectionChanged += item_BubbledCollectionChanged;
                    // The old items' Parent is left as it was when they are removed.
                    item.Parent = this;
                }
            }
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    var item = (IDef)(T)oldItem;
                    item.BubbledPropertyChanged -= item_BubbledPropertyChanged;
                    item.BubbledCollectionChanged -= item_BubbledCollectionChanged;
                }
            }
            // CollectionChanged listeners run first, then the same args are bubbled with this
            // collection as sender.
            base.OnCollectionChanged(e);
            OnBubbledCollectionChanged(this, e);
        }

        [XmlIgnore]
        public virtual IDef Container
        {
            get { return _container; }
            set { _container = value; }
        }

        [XmlIgnore]
        public IDef Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public TV GetAncestor<TV>() where TV : class, IDef
        {
            var retValue = this as TV;
            if (retValue != null) return retValue;
            if (Parent == null) return null;
            retValue = Parent.GetAncestor<TV>();
            return retValue;
        }

        /// <summary>
        /// A linear scan by Guid. When there is no match, the result comes from GetNullReturnValue,
        /// which is null in each collection shown.
        /// </summary>
        public T GetById(Guid guid)
        {
            foreach (var def in this)
            {
                if (def.Guid == guid)
                {
                    return def;
                }
            }
            return GetNullReturnValue();
        }

        protected abstract T GetNullReturnValue();

        public event PropertyChangedEventHandler BubbledPropertyChanged;
        public event NotifyCollectionChangedEventHandler BubbledCollectionChanged;

        protected virtual void OnBubbledPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (BubbledPropertyChanged != null)
            {
                BubbledPropertyChanged(sender, args);
            }
        }

        protected virtual void OnBubbledCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (BubbledCollectionChanged != null)
            {
                BubbledCollectionChanged(sender, args);
            }
        }

        void IMovableCollection.MoveItemUp(int index)
        {
            // Index 0 or below does nothing; otherwise the item swaps with the one above.
            if (index > 0)
            {
                this.MoveItem(index, index - 1);
            }
        }

        void IMovableCollection.MoveItemDown(int index)
        {
            // Runs only for 0 <= index < Count - 1. For example, with Count 3, index 2 is already
            // last and does nothing.
            if (index > -1 && index < (this.Count - 1))
            {
                this.MoveItem(index, index + 1);
            }
        }
    }
}
