using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// A value (cell) of a decision table action column: the value to set or the message to fire,
	/// or a rule element when the column uses language rules.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ActionValueDef
	{
		private const ActionTypes ActionTypeDefault = ActionTypes.SetValue;

		private Guid _valueID;
		private XmlSerializableStringDictionary _tokens = new XmlSerializableStringDictionary();
		private ActionTypes _actionType = ActionTypeDefault;
		private bool _isFromMasterList;
		private RuleElementDef _ruleElement;

		public ActionValueDef()
		{
		}

		public Guid ValueID
		{
			get
			{
				// Generated lazily on first read, like the dimension IDs.
				if (_valueID == Guid.Empty)
					_valueID = Guid.NewGuid();
				return _valueID;
			}
			set { _valueID = value; }
		}

		/// <summary>
		/// The value tokens, stored in invariant culture.
		/// </summary>
		public XmlSerializableStringDictionary Tokens
		{
			get { return _tokens; }
			set { _tokens = value ?? new XmlSerializableStringDictionary(); }
		}

		public ActionTypes ActionType
		{
			get { return _actionType; }
			set { _actionType = value; }
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool ActionTypeSpecified
		{
			get { return _actionType != ActionTypeDefault; }
			set { }
		}

		/// <summary>
		/// Gets or sets whether the value comes from the column's master list of values.
		/// </summary>
		public bool IsFromMasterList
		{
			get { return _isFromMasterList; }
			set { _isFromMasterList = value; }
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsFromMasterListSpecified
		{
			get { return _isFromMasterList; }
			set { }
		}

		/// <summary>
		/// The rule element run by the action when its column uses language rules. It is kept
		/// without a parent.
		/// </summary>
		public RuleElementDef RuleElement
		{
			get { return _ruleElement; }
			set { _ruleElement = value; }
		}

		/// <summary>
		/// Gets the text shown for the value: its display value token when there is one, else the
		/// name of its rule element, else its value.
		/// </summary>
		[XmlIgnore]
		public string DisplayText
		{
			get
			{
				string displayValue = _tokens[Literals.DisplayValue];
				if (!string.IsNullOrEmpty(displayValue))
					return displayValue;
				if (_ruleElement != null)
					return _ruleElement.Name;
				return _tokens[Literals.Value];
			}
		}
	}
}
