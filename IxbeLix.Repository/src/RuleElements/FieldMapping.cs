using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Maps a field (by its path) to a member of an external type (by its dotted path), with the
	/// mappings of the member's own members below it.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class FieldMapping : RuleRepositoryDefBase, IInheritanceMapping
	{
		/// <summary>
		/// The mapped name of the return value of a method or operation.
		/// </summary>
		internal const string ReturnValueMappedName = "[return]";

		private string _fieldPath;
		private string _mappedPath;
		private string _dataType;
		private bool _isCollection;
		private bool _isComplex;
		private bool _isSubclass;
		private FieldMappingCollection _fieldMappings;

		[NonSerialized]
		private Type[] _derivedTypes;

		[NonSerialized]
		private Type _baseType;

		#region Constructors

		public FieldMapping()
		{
			_fieldMappings = new FieldMappingCollection(this);
		}

		public FieldMapping(string fieldPath, string mappedPath, string dataType, bool isCollection, bool isComplex)
			: this()
		{
			_fieldPath = fieldPath;
			_mappedPath = mappedPath;
			_dataType = dataType;
			_isCollection = isCollection;
			_isComplex = isComplex;
		}

		#endregion

		#region Model Properties

		/// <summary>
		/// Path of the field the member is mapped to.
		/// </summary>
		public string FieldPath
		{
			get { return _fieldPath; }
			set
			{
				if (_fieldPath != value)
				{
					_fieldPath = value;
					OnPropertyChanged("FieldPath");
				}
			}
		}

		/// <summary>
		/// Dotted path of the external member.
		/// </summary>
		public string MappedPath
		{
			get { return _mappedPath; }
			set
			{
				if (_mappedPath != value)
				{
					_mappedPath = value;
					OnPropertyChanged("MappedPath");
				}
			}
		}

		/// <summary>
		/// The last segment of <see cref="MappedPath"/>, e.g. "Qty" for "Order.Lines.Qty".
		/// </summary>
		[XmlIgnore]
		public string MappedName
		{
			get
			{
				if (string.IsNullOrEmpty(_mappedPath))
					return _mappedPath;
				string[] pathParts = _mappedPath.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				return pathParts.Length == 0 ? string.Empty : pathParts[pathParts.Length - 1];
			}
		}

		/// <summary>
		/// Gets whether this maps the return value.
		/// </summary>
		[XmlIgnore]
		public bool IsReturnValue
		{
			get { return MappedName == ReturnValueMappedName; }
		}

		public string DataType
		{
			get { return _dataType; }
			set
			{
				if (_dataType != value)
				{
					_dataType = value;
					OnPropertyChanged("DataType");
				}
			}
		}

		public bool IsCollection
		{
			get { return _isCollection; }
			set
			{
				if (_isCollection != value)
				{
					_isCollection = value;
					OnPropertyChanged("IsCollection");
				}
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsCollectionSpecified
		{
			get { return _isCollection; }
			set { }
		}

		public bool IsComplex
		{
			get { return _isComplex; }
			set
			{
				if (_isComplex != value)
				{
					_isComplex = value;
					OnPropertyChanged("IsComplex");
				}
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsComplexSpecified
		{
			get { return _isComplex; }
			set { }
		}

		/// <summary>
		/// Gets or sets whether the member is mapped as a subclass of its declared type.
		/// </summary>
		public bool IsSubclass
		{
			get { return _isSubclass; }
			set
			{
				if (_isSubclass != value)
				{
					_isSubclass = value;
					OnPropertyChanged("IsSubclass");
				}
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsSubclassSpecified
		{
			get { return _isSubclass; }
			set { }
		}

		public FieldMappingCollection FieldMappings
		{
			get { return _fieldMappings; }
			set
			{
				_fieldMappings = value;
				if (_fieldMappings != null)
					_fieldMappings._itemParent = this;
				OnPropertyChanged("FieldMappings");
			}
		}

		#endregion

		#region IInheritanceMapping Members

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation]
		[XmlIgnore]
		public Type[] DerivedTypes
		{
			get { return _derivedTypes; }
			set
			{
				_derivedTypes = value;
				OnPropertyChanged("DerivedTypes");
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation]
		[XmlIgnore]
		public Type BaseType
		{
			get { return _baseType; }
			set
			{
				if (_baseType != value)
				{
					_baseType = value;
					OnPropertyChanged("BaseType");
				}
			}
		}

		#endregion

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return _fieldMappings == null ? EmptyDefCollectionArray : new RuleRepositoryDefCollection[] { _fieldMappings };
		}

		public override string ToString()
		{
			return FieldPath + " -> " + MappedPath + " (" + DataType + ")";
		}
	}
}
