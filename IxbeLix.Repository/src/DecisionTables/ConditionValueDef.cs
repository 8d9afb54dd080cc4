using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// A value (cell) of a decision table condition column: the comparison and its value tokens
	/// (Value, or Value1 and Value2 for Between).
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ConditionValueDef
	{
		private Guid _valueID;
		private XmlSerializableStringDictionary _tokens = new XmlSerializableStringDictionary();
		private ConditionTypes _conditionType;
		private bool _isFromMasterList;
		private AuthoringView _lastAuthoringView;

		public ConditionValueDef()
		{
		}

		[XmlAttribute]
		public AuthoringView LastAuthoringView
		{
			get { return _lastAuthoringView; }
			set { _lastAuthoringView = value; }
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool LastAuthoringViewSpecified
		{
			get { return _lastAuthoringView != AuthoringView.None; }
			set { }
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

		public ConditionTypes ConditionType
		{
			get { return _conditionType; }
			set { _conditionType = value; }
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
		/// Gets the text shown for the value: its display value token when there is one, else its
		/// value (both values for Between).
		/// </summary>
		[XmlIgnore]
		public string DisplayName
		{
			get
			{
				string displayValue = _tokens[Literals.DisplayValue];
				if (!string.IsNullOrEmpty(displayValue))
					return displayValue;
				if (_conditionType == ConditionTypes.Between)
					return _tokens[Literals.Value1] + " - " + _tokens[Literals.Value2];
				return _tokens[Literals.Value];
			}
		}
	}
}
