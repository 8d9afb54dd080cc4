/*
 * Collects the item layouts and connection layouts of one designer diagram and serializes them as
 * two lists, omitting a list when it is empty. The virtual factory methods and the
 * StartLayout/EndLayout pair let a subclass such as RuleFlowDesignerLayout supply its own item,
 * connection and cursor types. A layout pass starts with StartLayout, which clears both lists and
 * creates a fresh cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.RuleFlow;

namespace IxbeLix.Repository.Designer
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[XmlInclude(typeof(RuleFlowDesignerLayout))]
	public class DesignerLayout
	{
		/// <summary>
		/// A mutable holder for X, Y and Z values, created per layout pass by CreateLayoutCursor.
		/// It is not serialized, and it is null until StartLayout has run.
		/// </summary>
		protected class LayoutCursorData
		{
			public int Z
			{
				get { return _z; }
				set { _z = value; }
			}

			public double X
			{
				get { return _x; }
				set { _x = value; }
			}

			public double Y
			{
				get { return _y; }
				set { _y = value; }
			}

			private double _x;
			private double _y;
			private int _z;
		}

		public DesignerLayout()
		{
			_items = new List<DesignerItemLayout>();
			_connections = new List<ConnectionLayout>();
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so the lists exist before the items are
		/// appended.
		/// </summary>
		public DesignerLayout(IEnumerable<DesignerItemLayout> items)
			: this()
		{
			_items.AddRange(items);
		}

		public List<DesignerItemLayout> ItemLayouts
		{
			get { return _items; }
			set { _items = value; }
		}

		/// <summary>
		/// Each list is written to XML only when it has at least one entry. The setters do nothing,
		/// because the values are derived from the counts.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ItemLayoutsSpecified
		{
			get { return _items.Count > 0; }
			set { /*only here for serialization */ }
		}

		public List<ConnectionLayout> ConnectionLayouts
		{
			get { return _connections; }
			set { _connections = value; }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ConnectionLayoutsSpecified
		{
			get { return _connections.Count > 0; }
			set { /*only here for serialization */ }
		}

		[NonSerialized]
		protected LayoutCursorData _layoutCursor;

		protected List<DesignerItemLayout> _items;
		protected List<ConnectionLayout> _connections;

		/// <summary>
		/// Discards all existing items and connections before a new layout is built.
		/// CreateLayoutCursor is called last, so an override sees empty lists.
		/// </summary>
		public virtual void StartLayout()
		{
			_items.Clear();
			_connections.Clear();
			_layoutCursor = CreateLayoutCursor();
		}

		public virtual void EndLayout()
		{ }

		protected virtual LayoutCursorData CreateLayoutCursor()
		{
			return new DesignerLayout.LayoutCursorData();
		}

		/// <summary>
		/// Virtual factories that a subclass overrides to produce its own layout types. They do not
		/// add the new object to the lists, so callers must call Add.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual DesignerItemLayout CreateItemLayout()
		{
			return new DesignerItemLayout();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual ConnectionLayout CreateConnectionLayout()
		{
			return new ConnectionLayout();
		}

		public void Add(DesignerItemLayout itemLayout)
		{
			_items.Add(itemLayout);
		}

		public void AddRange(IEnumerable<DesignerItemLayout> itemLayouts)
		{
			_items.AddRange(itemLayouts);
		}

		public void Add(ConnectionLayout connectionLayout)
		{
			_connections.Add(connectionLayout);
		}

		public void AddRange(IEnumerable<ConnectionLayout> connectionLayouts)
		{
			_connections.AddRange(connectionLayouts);
		}

		public override string ToString()
		{
			return string.Format("Items = {0}, Connections = {1}", _items.Count, _connections.Count);
		}
	}
}
