using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A parameter of a rule set that is fired explicitly.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleSetParameterDef : RuleActionDef, IFieldOrParameterDef
	{
		private DataType _dataType;
		private string _dataTypeEntityName;
		private bool _autoCreate;
		private bool _isCollection;
		private FieldDefCollection _fields;

		/// <summary>
		/// Not carried through binary serialization, so a deserialized parameter starts with no
		/// subscribers.
		/// </summary>
		[NonSerialized]
		private RuleRepositoryDefDataTypeChangedHandler _dataTypeChanged;

		#region Constructors

		public RuleSetParameterDef()
		{
		}

		public RuleSetParameterDef(string name)
			: base(name)
		{
		}

		#endregion Constructors

		[XmlAttribute]
		public override RuleElementType RuleElementType
		{
			// Reports no element type. RuleActionType below identifies it as a rule set parameter.
			get { return RuleElementType.None; }
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.RuleSetParameter; }
		}

		/// <summary>
		/// Sets/returns the data type of the parameter.
		/// </summary>
		[XmlAttribute, ModelProperty]
		public DataType DataType
		{
			get { return _dataType; }
			set
			{
				if (_dataType == value)
					return;
				// A type change raises DataTypeChanged rather than a property change. Handlers get
				// the old type and the current entity name in the args, while this object already
				// holds the new type.
				DataType oldDataType = _dataType;
				_dataType = value;
				OnDataTypeChanged(new RuleRepositoryDataTypeChangedEventArgs(this, oldDataType, _dataTypeEntityName));
			}
		}

		/// <summary>
		/// Sets/returns the entity name of the data type; empty unless the data type is Entity.
		/// </summary>
		[XmlAttribute, ModelProperty]
		public string DataTypeEntityName
		{
			// The stored name survives a change away from Entity and reappears if the type returns
			// to Entity. Otherwise the getter returns empty, never null.
			get { return IsAnEntityDataType ? _dataTypeEntityName ?? string.Empty : string.Empty; }
			set
			{
				// Compares against the stored field, not the getter. The args are built before the
				// assignment, so they carry the old name.
				if (_dataTypeEntityName == value)
					return;
				var args = new RuleRepositoryDataTypeChangedEventArgs(this, _dataType, _dataTypeEntityName);
				_dataTypeEntityName = value;
				OnDataTypeChanged(args);
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool DataTypeEntityNameSpecified
		{
			// The entity name is written only for entity parameters.
			get { return IsAnEntityDataType; }
			set { }
		}

		/// <summary>
		/// Sets/returns whether an entity parameter that is not passed in is created.
		/// </summary>
		[XmlAttribute, ModelProperty]
		public bool AutoCreate
		{
			get { return _autoCreate; }
			set
			{
				if (_autoCreate == value)
					return;
				_autoCreate = value;
				OnPropertyChanged("AutoCreate");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool AutoCreateSpecified
		{
			// Written only when true. An absent value means false.
			get { return _autoCreate; }
			set { }
		}

		/// <summary>
		/// Sets/returns whether the parameter holds a collection.
		/// </summary>
		[XmlAttribute, ModelProperty]
		public bool IsCollection
		{
			get { return _isCollection; }
			set
			{
				if (_isCollection == value)
					return;
				_isCollection = value;
				OnPropertyChanged("IsCollection");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsCollectionSpecified
		{
			// Written only when true. An absent value means false.
			get { return _isCollection; }
			set { }
		}

		[XmlIgnore]
		public bool IsAnEntityDataType
		{
			get { return _dataType == DataType.Entity; }
		}

		public FieldDefCollection Fields
		{
			get { return _fields ?? (_fields = new FieldDefCollection(this)); }
			set
			{
				_fields = value;
				if (_fields != null)
					_fields._itemParent = this;
			}
		}

		#region DataTypeChanged Event

		public event RuleRepositoryDefDataTypeChangedHandler DataTypeChanged
		{
			add { _dataTypeChanged += value; }
			remove { _dataTypeChanged -= value; }
		}

		protected virtual void OnDataTypeChanged(RuleRepositoryDataTypeChangedEventArgs e)
		{
			_dataTypeChanged?.Invoke(this, e);
		}

		#endregion DataTypeChanged Event

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			// Null when the parent is not a RuleSetDef.
			get { return (Parent as RuleSetDef)?.Parameters; }
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Fields };
		}

		#region IFieldOrParameterDef Members

		/// <summary>
		/// A parameter always reports entity state and no default value. IsCollection decides
		/// between a collection and a plain field type.
		/// </summary>
		StateLocation IFieldOrParameterDef.StateLocation { get { return StateLocation.EntityState; } }
		bool IFieldOrParameterDef.CustomXmlNameIsAttribute { get { return false; } }
		bool IFieldOrParameterDef.HasDefaultValue { get { return false; } }
		FieldDefType IFieldOrParameterDef.FieldDefType { get { return IsCollection ? FieldDefType.Collection : FieldDefType.Field; } }
		RuleRepositoryDefCollection IFieldOrParameterDef.Fields { get { return Fields; } }

		#endregion IFieldOrParameterDef Members
	}
}
