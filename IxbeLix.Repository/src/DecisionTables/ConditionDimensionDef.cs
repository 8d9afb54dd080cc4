using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.ValueLists;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// A condition column of a decision table: the expression tested and the values it is tested
	/// against.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ConditionDimensionDef : INotifyPropertyChanged
	{
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		private string _displayName;
		private Guid _dimensionID;
		private bool _allowExpression;
		private bool _limitToList;
		private bool _allowNullValues;
		private string _name;
		private string _targetExpression;
		private DataType _targetDataType;
		private ConditionValueDefCollection _conditionValues = new ConditionValueDefCollection();
		private ValueListReferenceDef _valueList;
		private bool _useFieldsValueList;

		[NonSerialized]
		private ConditionDimensionDefCollection _containingCollection;

		public ConditionDimensionDef()
		{
		}

		public string DisplayName
		{
			get
			{
				// A blank display name falls back to the name.
				if (string.IsNullOrWhiteSpace(_displayName))
					return _name;
				return _displayName;
			}
			set { _displayName = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool DisplayNameSpecified { get { return !string.IsNullOrWhiteSpace(_displayName); } }

		[XmlIgnore]
		public ConditionDimensionDefCollection ConditionDimensionCollection => _containingCollection;

		public void SetParent(ConditionDimensionDefCollection containingCollection)
		{
			_containingCollection = containingCollection;
		}

		public Guid DimensionID
		{
			get
			{
				// Generated lazily on first read, so a new column gets a stable ID once it is read.
				if (_dimensionID == Guid.Empty)
					_dimensionID = Guid.NewGuid();
				return _dimensionID;
			}
			set { _dimensionID = value; }
		}

		/// <summary>
		/// Gets or sets whether values may be expressions.
		/// </summary>
		public bool AllowExpression
		{
			get { return _allowExpression; }
			set { _allowExpression = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool AllowExpressionSpecified { get { return _allowExpression; } }

		/// <summary>
		/// Gets or sets whether values are limited to the column's value list.
		/// </summary>
		public bool LimitToList
		{
			get { return _limitToList; }
			set { _limitToList = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool LimitToListSpecified { get { return _limitToList; } }

		/// <summary>
		/// Gets or sets whether the column has a "any value" (null) condition.
		/// </summary>
		public bool AllowNullValues
		{
			get { return _allowNullValues; }
			set { _allowNullValues = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool AllowNullValuesSpecified { get { return _allowNullValues; } }

		public string Name
		{
			get { return _name; }
			set
			{
				if (value != _name)
				{
					_name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// The expression the column's values are compared with.
		/// </summary>
		public string TargetExpression
		{
			get { return _targetExpression; }
			set
			{
				if (value != _targetExpression)
				{
					_targetExpression = value;
					OnPropertyChanged("TargetExpression");
				}
			}
		}

		public DataType TargetDataType
		{
			get { return _targetDataType; }
			set { _targetDataType = value; }
		}

		public ConditionValueDefCollection ConditionValues
		{
			get { return _conditionValues; }
			set { _conditionValues = value; }
		}

		public ValueListReferenceDef ValueList
		{
			get { return _valueList; }
			set { _valueList = value; }
		}

		public bool UseFieldsValueList
		{
			get { return _useFieldsValueList; }
			set { _useFieldsValueList = value; }
		}

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
