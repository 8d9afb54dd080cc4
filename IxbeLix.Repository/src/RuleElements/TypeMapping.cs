/*
 * Links a named data type to a collection of field mappings and keeps, in memory only, the .NET
 * base type and derived types for inheritance mapping. The parameterless constructor creates the
 * field mapping collection with this mapping as its parent, and the other constructors chain to
 * it. Those constructors write fields directly, so they raise no property-change notifications.
 * ParentCollection works out which of a web-service operation action's four mapping lists holds
 * this mapping.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Reflection;

using IxbeLix.Common.Utilities;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Describes a mapping from a complex type of a web service to an XmlRepository type.
	/// </summary>
	[Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class TypeMapping : RuleRepositoryDefBase, IInheritanceMapping
    {
		#region Members

		private string dataTypeName;

		private FieldMappingCollection childFieldMappings;

		/// <summary>
		/// These types are runtime-only: the fields are excluded from binary serialization, and
		/// XmlIgnore on their properties keeps them out of XML.
		/// </summary>
		[NonSerialized]
		private  Type[]		_derivedTypes;

        [NonSerialized]
        private Type _baseType;

		#endregion

        #region Model Properties

        public string DataType
        {
            get { return dataTypeName; }
            set
            {
                if ( dataTypeName != value )
                {
                    dataTypeName = value;
					OnPropertyChanged("DataType");
                }
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation]
		[XmlIgnore]
		public Type[] DerivedTypes
		{
			get { return _derivedTypes; }
			// Raises the DerivedTypes change on every set, even when the same array is assigned,
			// whereas BaseType below raises only on an actual change.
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
                if ( _baseType != value )
                {
                    _baseType = value;
					OnPropertyChanged("BaseType");
                }
			}
		}

		public FieldMappingCollection FieldMappings
		{
            get { return childFieldMappings; }
            // Stores the collection as given and raises the FieldMappings change.
            set
            {
                childFieldMappings = value;
				OnPropertyChanged("FieldMappings");
            }
        }

        #endregion

        #region IInheritanceMapping Members

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
        {
			// Checks Inputs, RequestHeaders, Outputs and then ResponseHeaders, returning the first
			// list that contains this mapping. Throws a RuleException when no parent is set, and
			// an InternalError exception when the parent is another type or none of the four lists
			// holds this mapping.
			get
			{
				if ( Parent == null )
					throw new RuleException( "Parent has not been set for '" + Name + "'" );

				if ( Parent is ExecuteWebServiceOperationActionDef )
				{
					ExecuteWebServiceOperationActionDef operationActionDef = (ExecuteWebServiceOperationActionDef) Parent;

					if ( operationActionDef.Inputs.Contains( this ) )
						return operationActionDef.Inputs;
					if ( operationActionDef.RequestHeaders.Contains( this ) )
						return operationActionDef.RequestHeaders;
					if ( operationActionDef.Outputs.Contains( this ) )
						return operationActionDef.Outputs;
					if ( operationActionDef.ResponseHeaders.Contains( this ) )
						return operationActionDef.ResponseHeaders;
				}

				throw new RuleRepositoryEnumCodeException( RuleRepositoryErrorCode.InternalError, "Unsupported parent type for " + this.GetType().Name + ": " + Parent.GetType().Name );
			}
        }

        #endregion

        #region Constructors

        public TypeMapping()
        {
			childFieldMappings = new FieldMappingCollection( this );
        }

        public TypeMapping(string name, string dataType) : this()
        {
            Name = name;
            dataTypeName = dataType;
        }

        public TypeMapping(string name, string dataType, Type baseType, Type[] derivedTypes)
            : this(name, dataType)
        {
            _baseType = baseType;
            _derivedTypes = derivedTypes;
        }

        #endregion

        #region boilerplate code

		/// <summary>
		/// Writes DataType and then the text of each field mapping, each followed by CR LF.
		/// </summary>
		public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

			sb.Append( DataType + "\r\n" );
			foreach (FieldMapping fm in FieldMappings)
            {
				sb.Append( fm.ToString() + "\r\n" );
            }

			return sb.ToString();
        }
        #endregion
    }
}
