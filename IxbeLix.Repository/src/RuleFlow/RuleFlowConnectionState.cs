/*
 * Serializable holder for one rule-flow connection's ConnectionLayout, written to XML under the
 * shared schema namespace.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Designer;

namespace IxbeLix.Repository.RuleFlow
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleFlowConnectionState
	{
		private ConnectionLayout _layout;

		/// <summary>
		/// XmlSerializer creates instances through this constructor and then fills Layout; it is
		/// hidden from IntelliSense.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleFlowConnectionState() { }

		public RuleFlowConnectionState(ConnectionLayout layout)
		{
			_layout = layout;
		}

		public ConnectionLayout Layout
		{
			get { return _layout; }
			set { _layout = value; }
		}
	}
}
