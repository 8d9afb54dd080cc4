using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// The authoring state of a rule flow designer: shapes (with their rule elements) and
	/// connections that are not part of the flow's rules, e.g. disconnected shapes or a selection.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleFlowDesignerState
	{
		private List<RuleFlowDesignerItemState> _items = new List<RuleFlowDesignerItemState>();
		private List<RuleFlowConnectionState> _connections = new List<RuleFlowConnectionState>();
		private bool _isSelection;

		public RuleFlowDesignerState()
		{
		}

		public List<RuleFlowDesignerItemState> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		public List<RuleFlowConnectionState> Connections
		{
			get { return _connections; }
			set { _connections = value; }
		}

		/// <summary>
		/// Gets or sets whether the state holds a selection rather than the whole designer.
		/// </summary>
		public bool IsSelection
		{
			get { return _isSelection; }
			set { _isSelection = value; }
		}
	}
}
