/*
 * Stores the position, size, parent, z-order and flags of one item on a designer surface. Unset
 * values are marked with sentinels: a fixed parent GUID and NaN width and height. The Specified
 * properties use those sentinels to leave unset values out of the XML. XML deserialization runs
 * the constructor first, so any omitted element returns to its sentinel.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.RuleFlow;

namespace IxbeLix.Repository.Designer
{
	[Serializable]
	[XmlInclude(typeof(RuleFlowDesignerItemLayout))]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DesignerItemLayout
	{
		/// <summary>
		/// Sentinel for "no parent". It differs from Guid.Empty, so Guid.Empty is treated as a
		/// specified parent.
		/// </summary>
		public static readonly Guid UnspecifiedParentID = new Guid("318AF65F-94A6-47CD-A965-E0E680D7A004");

		protected Guid _id;
		protected Guid _parentId;
		protected double _left;
		protected double _top;
		protected double _width;
		protected double _height;
		protected int _zIndex;
		protected bool _isSelected;
		protected bool _isGroup;
		[NonSerialized]private bool _isPersisted;


		[EditorBrowsable(EditorBrowsableState.Never)]
		public DesignerItemLayout()
		{
			_id = Guid.NewGuid();
			_parentId = UnspecifiedParentID;
			_isPersisted = true;
			// NaN marks an unset size, which WidthSpecified and HeightSpecified use to leave the
			// size out of the XML. Left and Top start at 0 and are always written.
			_width = double.NaN;
			_height = double.NaN;
		}

		public Guid ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public Guid ParentID
		{
			get { return _parentId; }
			set { _parentId = value; }
		}

		/// <summary>
		/// ParentID is written only when it differs from UnspecifiedParentID, and an omitted
		/// element reads back as that sentinel.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ParentIDSpecified
		{
			get { return _parentId != UnspecifiedParentID; }
			set { /* only here for serialization */ }
		}

		public double Left
		{
			get { return _left; }
			set { _left = value; }
		}

		public double Top
		{
			get { return _top; }
			set { _top = value; }
		}

		public double Width
		{
			get { return _width; }
			set { _width = value; }
		}

		/// <summary>
		/// Width is written only when DoubleUtility.IsNaN returns false for it. HeightSpecified
		/// applies the same rule to Height.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool WidthSpecified
		{
			get { return !DoubleUtility.IsNaN(_width); }
			set { /* only here for serialization */ }
		}

		public double Height
		{
			get { return _height; }
			set { _height = value; }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool HeightSpecified
		{
			get { return !DoubleUtility.IsNaN(_height); }
			set { /* only here for serialization */ }
		}

		public int ZIndex
		{
			get { return _zIndex; }
			set { _zIndex = value; }
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set { _isSelected = value; }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsSelectedSpecified
		{
			get { return _isSelected; }
			set { /* only here for serialization */ }
		}


		public bool IsGroup
		{
			get { return _isGroup; }
			set { _isGroup = value; }
		}

		/// <summary>
		/// Like IsSelected, IsGroup is written only when it is true.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsGroupSpecified
		{
			get { return _isGroup; }
			set { /* only here for serialization */ }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool IsPersisted
		{
			get { return _isPersisted; }
			set { _isPersisted = value; }
		}

	}
}
