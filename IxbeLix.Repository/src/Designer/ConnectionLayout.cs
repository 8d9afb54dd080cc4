/*
 * Describes one saved connection in a designer diagram: the IDs of its two endpoints, a port index
 * at each end, the connection type, route markup, z-order and selection state. The XmlSerializer
 * "Specified" companions keep empty or default values out of the XML.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Designer
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ConnectionLayout
	{
		protected Guid _id;
		protected Guid _sourceID;
		protected Guid _sinkID;
		protected int _sourcePortIndex;
		protected int _sinkPortIndex;
		protected ConnectionType _connectionType;
		protected string _routePathGeometryMarkup;
		protected int _zIndex;
		protected bool _isSelected;
		/// <summary>
		/// Excluded from both binary and XML serialization. XML deserialization runs the
		/// constructor, so the flag is true afterwards. Binary deserialization skips constructors,
		/// so it leaves the field false.
		/// </summary>
		[NonSerialized]private bool _isPersisted;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ConnectionLayout()
		{
			_id = Guid.NewGuid();
			_isPersisted = true;
		}

		public Guid ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public Guid SourceID
		{
			get { return _sourceID; }
			set { _sourceID = value; }
		}

		public Guid SinkID
		{
			get { return _sinkID; }
			set { _sinkID = value; }
		}

		public int SourcePort
		{
			get { return _sourcePortIndex; }
			set { _sourcePortIndex = value; }
		}

		public int SinkPort
		{
			get { return _sinkPortIndex; }
			set { _sinkPortIndex = value; }
		}

		public string Route
		{
			get { return _routePathGeometryMarkup; }
			set { _routePathGeometryMarkup = value; }
		}

		/// <summary>
		/// The setter does nothing because the value is derived. Route is written only when it is
		/// non-null and non-empty.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool RouteSpecified
		{
			get { return _routePathGeometryMarkup != null && _routePathGeometryMarkup.Length > 0; }
			set { /* only here for serialization */ }
		}

		public ConnectionType ConnectionType
		{
			get { return _connectionType; }
			set { _connectionType = value; }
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

		/// <summary>
		/// IsSelected is written only when it is true, so false is the default a reader must
		/// assume.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsSelectedSpecified
		{
			get { return _isSelected; }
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
