/*
 * Bundles one rule-flow designer item as a serializable unit: the shape's layout, the
 * RuleElementDef it shows and its OutcastStatus. The parameterless constructor is for
 * XmlSerializer and leaves all three at their defaults until the properties are set.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.RuleFlow
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleFlowDesignerItemState
	{
		private RuleElementDef _value;
		private RuleFlowDesignerItemLayout _layout;
		private OutcastStatus _outcastStatus;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleFlowDesignerItemState() { }

		/// <summary>
		/// Stores the three values as given, with no null checks and no copies, so the caller's
		/// layout and element objects are shared.
		/// </summary>
		public RuleFlowDesignerItemState(RuleFlowDesignerItemLayout layout, RuleElementDef value, OutcastStatus outcastStatus)
		{
			_layout = layout;
			_value = value;
			_outcastStatus = outcastStatus;
		}

		public RuleFlowDesignerItemLayout Layout
		{
			get { return _layout; }
			set { _layout = value; }
		}

		public RuleElementDef Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public OutcastStatus OutcastStatus
		{
			get { return _outcastStatus; }
			set { _outcastStatus = value; }
		}
	}
}
