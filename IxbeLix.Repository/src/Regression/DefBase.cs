/*
 * Forms the root of every definition node. It keeps a Parent link used to walk up to ancestors,
 * and a separately set Container. It raises PropertyChanged locally and also bubbles it through
 * BubbledPropertyChanged. Children attached with AttachBubbleEvents forward their bubbled property
 * and collection events upward with the original sender kept, so a listener at the top sees
 * changes from the whole tree. Persist writes the node as UTF-8 XML.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Regression
{
    /// <summary>
    /// These registrations let XmlSerializer read and write derived definitions through a
    /// DefBase-typed reference.
    /// </summary>
    [XmlInclude(typeof(AssertionDef))]
    [XmlInclude(typeof(DataStateOverrideDef))]
    [XmlInclude(typeof(DataStateMappingDef))]
    [XmlInclude(typeof(DataStateDef))]
    [XmlInclude(typeof(FolderDef))]
    [XmlInclude(typeof(IdentifiedDefBase))]
    [XmlInclude(typeof(ReferenceToDef))]
    [XmlInclude(typeof(TestContextDef))]
    [XmlInclude(typeof(TestDef))]
    [XmlInclude(typeof(TestSuiteDef))]
    [XmlInclude(typeof(DynamicDefBase))]
    [XmlInclude(typeof(TestSuiteSettingsDef))]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public abstract class DefBase : IDef
    {
        private IDef _parent;
  
        protected DefBase()
        {
        }

        internal abstract void OnBeforeSave(TestSuiteDef testSuiteDef);
        /// <summary>
        /// Signature for a routine that reads a definition back from text.
        /// </summary>
        internal delegate DefBase DepersistDelegate(TextReader source);

        /// <summary>
        /// Set by owners such as collections and folders; it is not derived from Parent.
        /// </summary>
        protected IDef _container;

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

        /// <summary>
        /// The walk returns this node when it is already a T, and otherwise climbs Parent links. It
        /// returns null when the top is reached without a match.
        /// </summary>
        public T GetAncestor<T>() where T : class, IDef
        {
            var retValue = this as T;
            if (retValue != null) return retValue;
            if (Parent == null) return null;
            retValue = Parent.GetAncestor<T>();
            return retValue;
        }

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

        /// <summary>
        /// Only sets Parent; Container is left untouched.
        /// </summary>
        protected void AttachContainer(IDef member)
        {
            if (member != null)
            {
                member.Parent = this;
            }
        }

        /// <summary>
        /// The child gets this node as Parent, and its bubbled events are re-raised from this node
        /// with the child's sender unchanged.
        /// </summary>
        protected void AttachBubbleEvents(IDef member)
        {
            if (member == null) return;
            AttachContainer(member);
            member.BubbledCollectionChanged += OnBubbledCollectionChanged;
            member.BubbledPropertyChanged += OnBubbledPropertyChanged;
        }

        protected void RemoveBubbleEvents(IDef member)
        {
            // Parent is not cleared here; only the event forwarding stops.
            if (member == null) return;
            member.BubbledCollectionChanged -= OnBubbledCollectionChanged;
            member.BubbledPropertyChanged -= OnBubbledPropertyChanged;
        }

        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
     
        /// <summary>
        /// The local event fires first, and the same args are then bubbled, so ancestors receive
        /// this node as sender.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var e = new PropertyChangedEventArgs(propertyName);
       
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);

            }
            OnBubbledPropertyChanged(this, e);
        }

        internal virtual void Persist(Stream destination)
        {
            XmlSerializationUtility.PersistObjectAsXml(this, destination, Encoding.UTF8, false, true, true, null);
        }
    }
}
