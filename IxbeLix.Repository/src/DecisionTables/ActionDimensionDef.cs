/*
 * Holds one action column of a decision table: the target field, an optional display name, the
 * candidate action values and the value-list and language-rule settings, and it supports change
 * notification and validation. The owning ActionDimensionDefCollection is attached through
 * SetParent. RemoveUnusedValues follows that parent to the decision table's decisions, and Clone
 * copies it onto the copy. DimensionID is created on first read, so a new dimension has an
 * identity before it is ever saved.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.ValueLists;

namespace IxbeLix.Repository.DecisionTables
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ActionDimensionDef : IDataErrorInfo, INotifyPropertyChanged
	{
		/// <summary>
		/// The event's backing field is excluded from binary serialization, so subscribers are
		/// never serialized with the object.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		private string _displayName;
		/// <summary>
		/// This follows DisplayName, which falls back to FieldName. It is true when either name is
		/// non-blank, so a display name equal to the field name can still be written out.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool DisplayNameSpecified { get { return !string.IsNullOrWhiteSpace(DisplayName); } }

		public ActionDimensionDef()
		{
			_actionValues = new ActionValueDefCollection();
		}

		/// <summary>
		/// A null, empty or whitespace display name reads back as FieldName. For example, with
		/// _displayName "  " and _fieldName "Total", this returns "Total".
		/// </summary>
		public string DisplayName
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_displayName))
				{
					return _fieldName;
				}
				return _displayName;
			}
			set { _displayName = value; }
		}

		[XmlIgnore()]
		public ActionDimensionDefCollection ActionDimensionCollection => _containingCollection;

		/// <summary>
		/// Must be called before RemoveUnusedValues, which goes through this collection to reach
		/// the decision table.
		/// </summary>
		public void SetParent(ActionDimensionDefCollection containingCollection)
		{
			_containingCollection = containingCollection;
		}

		private Guid _dimensionID;

		public Guid DimensionID
		{
			get
			{
				// Guid.Empty stands for "not yet assigned". The first read generates and stores a
				// new GUID, so every later read returns the same value unless the setter replaces
				// it.
				if (_dimensionID == Guid.Empty)
				{
					_dimensionID = Guid.NewGuid();
				}
				return _dimensionID;
			}
			set { _dimensionID = value; }
		}

		private string _fieldName;

		public string FieldName
		{
			get { return _fieldName; }
			set
			{
				// Raises PropertyChanged only when the value actually changes, so re-assigning the
				// same name does not notify listeners.
				if (value != _fieldName)
				{
					_fieldName = value;
					OnPropertyChanged("FieldName");
				}
			}
		}

		private ActionValueDefCollection _actionValues;

		public ActionValueDefCollection ActionValues
		{
			get { return _actionValues; }
			set { _actionValues = value; }
		}

		public ActionDimensionDef Clone()
		{
			// Copies through XML serialization, which does not carry the private parent reference,
			// so the copy is given the same containing collection afterwards.
			ActionDimensionDef clone = XmlSerializationUtility.Copy<ActionDimensionDef>(this);
			clone.SetParent(_containingCollection);

			return clone;
		}

		public void RemoveUnusedValues()
		{
			// Walks backwards so that RemoveAt(i) shifts only entries that have already been
			// visited. Master-list values are kept even when no decision refers to them.
			for (int i = ActionValues.Count - 1; i > -1; i--)
			{
				if (!ActionValues[i].IsFromMasterList &&
					!ActionDimensionCollection.DecisionTable.Decisions.ContainsID(ActionValues[i].ValueID))
				{
					ActionValues.RemoveAt(i);
				}
			}
		}

		public ActionValueDef GetActionValueDefFromDisplayText(string displayText)
		{
			// Trims the text, passes it through SetExpressionStringToInvariantCulture and stores
			// it as the Value token of a SetValue action. Any exception, including a null
			// displayText, is rethrown as a plain Exception whose message contains the text, with
			// no inner exception attached.
			try
			{
				ActionValueDef actionValueDef = new ActionValueDef
				{
					ActionType = ActionTypes.SetValue,
					Tokens =
							{
								[Literals.Value] = DecisionTableDef.SetExpressionStringToInvariantCulture(displayText.Trim())
							}
				};

				return actionValueDef;
			}
			catch
			{
				throw new Exception("Could not parse '" + displayText + "'");
			}
		}

		private bool _useLanguageRules;

		public bool UseLanguageRules
		{
			get { return _useLanguageRules; }
			set
			{
				// Unlike FieldName, this raises PropertyChanged on every assignment, even when the
				// value does not change.
				_useLanguageRules = value;
				OnPropertyChanged("UseLanguageRules");
			}
		}

		public bool UseFieldsValueList
		{
			get { return _useFieldsValueList; }
			set { _useFieldsValueList = value; }
		}

		public ValueListReferenceDef ValueList
		{
			get { return _valueList; }
			set { _valueList = value; }
		}

		string IDataErrorInfo.this[string columnName]
		{
			get
			{
				string result = null;
				// Only FieldName is validated, and null or empty fails. A whitespace-only name
				// passes, because IsNullOrEmpty is used here rather than IsNullOrWhiteSpace.
				if (columnName == "FieldName")
				{
					if (string.IsNullOrEmpty(FieldName))
						result = "Field/action name is required.";
				}
				return result;
			}
		}

		string IDataErrorInfo.Error => null;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private ActionDimensionDefCollection _containingCollection;
		private bool _useFieldsValueList;
		private ValueListReferenceDef _valueList;
	}
}
