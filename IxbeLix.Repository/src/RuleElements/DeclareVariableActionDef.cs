using System;
using System.Xml.Serialization;
using System.Data;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using System.ComponentModel;
using IxbeLix.Shared;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Utilities;

namespace IxbeLix.Repository.RuleElements {

	/// <summary>
	/// Represents a rule engine variable and a context engine field.
	/// 
	/// The rule engine can produce a variable context, which consists of name, value (optional), and type, each on each
	/// execution of a rule set.  If a DeclareVariableActionDef does not supply a default value, the variable context
	/// will be defaulted based on the values in the context engine at the time of execution.
	/// 
	/// The context engine supports not only the the types defined in the rule engine, but also complex types like documents
	/// and also the ability to create collections of those types.  Variable context definitions will be created not only
	/// for context engine declarations, but recursively for each member of the declared complex type, until primitives are
	/// reached.
	/// </summary>
	[Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class DeclareVariableActionDef : RuleActionDef, IVariableDef, INameResolver {

        #region Contructor with no Args

		public DeclareVariableActionDef() {
		}
		#endregion

		#region Construct DeclareVariableActionDef

        /// <summary>
        /// Construct with a name and data type.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataType"></param>
        public DeclareVariableActionDef(string name, DataType dataType)
            : base(name) {
			this.DataType = dataType;
        }
        #endregion

		#region Contructor with DataTypeEntityName

        /// <summary>
        /// Construct with a name, data type and entity type name.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataType"></param>
        /// <param name="dataTypeEntityName"></param>
        public DeclareVariableActionDef(string name, DataType dataType, string dataTypeEntityName)
            : this(name, dataType) {
            this.DataTypeEntityName = dataTypeEntityName;
        }
        #endregion
        #region IsAllowedInParentContext

        /// <summary>
        /// Allow drag and drop, cut and paste.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public override bool IsAllowedInParentContext {
            get {
                // not allowed without a rule set
                if (this.ThisRuleSet == null) { return false; }
                // only if not optimized
                if (this.ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet) { return false; }
                return true;
            }
        }
        #endregion
        #region RuleActionType

        /// <summary>
        /// DeclareVariableActionDef applies to DeclareVariable.
        /// </summary>
        [XmlAttribute]
        public override RuleActionType RuleActionType {
            get { return RuleActionType.DeclareVariable; }
        }
        #endregion

		#region FindModifiedDifferences

		/// <summary>
		/// Returns true if there are any changes; false otherwise.
		/// </summary>
		/// <param name="editedDef"></param>
		/// <param name="messages"></param>
		/// <returns></returns>
		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef,RuleRepositoryDifferenceMessageCollection messages) {

			bool bHasDifferences = false;

			DeclareVariableActionDef editedDeclareVariableActionDef = (DeclareVariableActionDef)editedDef;

			if (this.DataType != editedDeclareVariableActionDef.DataType) {

				bHasDifferences = true;
				base.AddStandardChangeMessage(messages, "data type field name",
					this.DataType.ToString(), editedDeclareVariableActionDef.DataType.ToString());
			}

			if (this.DataTypeEntityName != editedDeclareVariableActionDef.DataTypeEntityName) {

				bHasDifferences = true;
				base.AddStandardChangeMessage(messages, "entity type",
					this.DataTypeEntityName, editedDeclareVariableActionDef.DataTypeEntityName);
			}

			if (this.UseDefaultValue != editedDeclareVariableActionDef.UseDefaultValue) {

				bHasDifferences = true;
				base.AddStandardChangeMessage(messages, "use default value",
					this.UseDefaultValue.ToString(), editedDeclareVariableActionDef.UseDefaultValue.ToString());
			}

			// Compares the invariant-culture text returned by DefaultValue, so a value that
			// round-trips to the same invariant form is not reported as a change.
			if (this.DefaultValue != editedDeclareVariableActionDef.DefaultValue) {

				bHasDifferences = true;
				base.AddStandardChangeMessage(messages, "default value",
					this.DefaultValue, editedDeclareVariableActionDef.DefaultValue);
			}

			return bHasDifferences;
		}
		#endregion

		#region DataType

		/// <summary>
		/// Sets/returns the field DataType.
		/// </summary>
		[XmlAttribute, ModelProperty()]
		public DataType DataType {
			get {
				return _dataType;
			}
			set {
				if (_dataType != value) {
					// The old type is captured before overwriting so listeners receive the
					// previous type along with the current entity name.
					DataType oldDataType = _dataType;
					_dataType = value;
					RuleRepositoryDataTypeChangedEventArgs args
						= new RuleRepositoryDataTypeChangedEventArgs(this
						,oldDataType
						,_dataTypeEntityName);
					this.OnDataTypeChanged(args);
				}
			}
		}
        private DataType _dataType;

        #endregion

		#region DataTypeChanged Event

		/// <summary>
		/// The possible types of a field def's DataType have changed.
		/// </summary>
		public event RuleRepositoryDefDataTypeChangedHandler DataTypeChanged {
			add {
				_dataTypeChanged += value;
			}
			remove {
				_dataTypeChanged -= value;
			}
		}
        /// <summary>
        /// The handler field is excluded from binary serialization, so subscribers are not carried
        /// across a copy made through serialization.
        /// </summary>
        [NonSerialized]
		private RuleRepositoryDefDataTypeChangedHandler _dataTypeChanged;
		#endregion
		#region OnDataTypeChanged

		/// <summary>
		/// When the field DataType property has been changed, raise the
		/// event for any listeners.
		/// </summary>
		/// <param name="e"></param>
        protected virtual void OnDataTypeChanged(RuleRepositoryDataTypeChangedEventArgs e) {
			_dataTypeChanged?.Invoke(this, e);
		}
		#endregion

		#region DataTypeEntityName

		/// <summary>
		/// Sets/returns the field entity type name.
		/// </summary>
		[XmlAttribute, ModelProperty()]
		public string DataTypeEntityName {
			get {
				// A stored entity name is hidden, not cleared, while the type is not Entity; it
				// reappears if the type is switched back to Entity.
				if (this.IsAnEntityDataType == false) {
					return string.Empty;
				}
				else {
					return _dataTypeEntityName ?? string.Empty;
				}
			}
			set {
				// Compares against the raw field, not the masked getter, so setting a name while
				// the type is not Entity still stores it and raises the event.
				if (_dataTypeEntityName == value)
					return;

				DataType oldDataType = this.DataType;
				// The event arguments are built before the assignment so they carry the previous
				// entity name.
				RuleRepositoryDataTypeChangedEventArgs args
					= new RuleRepositoryDataTypeChangedEventArgs(this
					,oldDataType
					,_dataTypeEntityName);
				_dataTypeEntityName = value;
				this.OnDataTypeChanged(args);
			}
		}
        private string _dataTypeEntityName;

        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool DataTypeEntityNameSpecified {
            // Drives XmlSerializer: the entity name attribute is written only for Entity types,
            // and the setter ignores what deserialization passes in.
            get { return this.IsAnEntityDataType; }
            set { }
        }

        #endregion
		#region DefaultValue

		/// <summary>
		/// Sets/returns the default value of the field.
		/// </summary>
		[ModelProperty()]
		public string DefaultValue {
			get {
				return GetStringFromInvariantCulture(_defaultValue);
			}
			set {
				_defaultValue = SetStringToInvariantCulture(value);
				this.OnPropertyChanged("DefaultValue");
			}
		}
		private string _defaultValue;
		#endregion

		#region UseDefaultValue

		/// <summary>
		/// Utility property to determine if the value is a default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UseDefaultValue {
			// True whenever any default is set, including an empty string; only null means no
			// default.
			get { return this.DefaultValue != null; }
		}
		#endregion

		#region IsValueTypeField

		/// <summary>
		/// Convenience property returning true if the field data type
		/// is a simple value type, e.g., not complex, entity-based, or
		/// one of the collection types.
		/// </summary>
		[XmlIgnore]
		public bool IsValueTypeField {
			get {
				return !this.IsAnEntityDataType;
			}
		}
		#endregion
		#region IsEntityDataType

		/// <summary>
		/// Returns true if DataType is of type Entity
		/// </summary>
		[XmlIgnore]
		public bool IsAnEntityDataType {
			get {
                return (this.DataType == DataType.Entity);		}
		}
		#endregion

		#region GetDataTypeListDisplayNames

		/// <summary>
		/// Gets the list of data type display names.
		/// </summary>
		/// <returns></returns>
		public DataTable GetDataTypeListDisplayNames() {
			DataTable retVal = TypeUtils.GetListDisplayNames(typeof(DataType),true);
            string entityTypeName = DataType.Entity.ToString();
			// Entity rows get keys of the form Entity0, Entity1 and so on, keeping every key
			// unique; the index advances even when a blank or duplicate name is skipped.
			int index = 0;
			// Checked before any entity names are added, so a missing rule application fails early
			// with the def name in the message.
			if (this.ThisRuleApp == null) {
				throw new RuleException(
					"ThisRuleApp not initialized for: " + this.Name);
			}
			foreach (string entityName 
				  in RuleDisplayUtility.GetEntityNames(this.ThisRuleApp)) {
				TypeUtils.AddToListDataTableOnlyIfNotBlankNotDup(retVal
					,entityTypeName + index.ToString(),entityName);
				index++;
			}
			return retVal;
		}
		#endregion

		#region AuthoringElementTypeName
		/// <summary>
		/// Returns type name.
		/// </summary>
        [XmlIgnore]
		public override string AuthoringElementTypeName {
			get {
				return "Declare Variable";
			}
		}
		#endregion
        #region AuthoringContextName

        /// <summary>
        /// Returns the name of the field for this action.
        /// </summary>
        [XmlIgnore]
        public override string AuthoringContextName {
            get {
                if (!String.IsNullOrEmpty(Name)) {
                    return Name;
				}
				else {
                    return "<Variable>";
                    }
                }
            }

        /// <summary>
        /// Returns the name of the field if the DataType is primitive.
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        protected string GetAuthoringContextNameOnDataType(DataType dataType) {
            switch (dataType) {
                case DataType.Number:
                case DataType.Boolean:
                case DataType.String:
                case DataType.Integer:
                case DataType.DateTime:
                // Complex is grouped with the primitive types here; Entity and any other type
                // yield an empty string.
                case DataType.Complex:
                    return Name;
                default:
                    break;
            }
            return String.Empty;
            }
        #endregion
        #region INameResolver

        /// <summary>
        /// Implement INameResolver.
        /// </summary>
        /// <param name="names"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        RuleRepositoryDefBase INameResolver.FindDef(string[] names, int startIndex) {

            // Returns null for a null or empty path and for a start index past the end, instead of
            // throwing.
            if (names == null || names.Length == 0 || startIndex >= names.Length)
                return null;

            // Names match case-sensitively; this def consumes one path segment.
            if (String.Equals(names[startIndex], this.Name, StringComparison.Ordinal)) {

                if (startIndex == names.Length - 1)
                    return this;

                // Any remaining segments are resolved against the declared entity type. Example:
                // for a path of "v", "Name" with this variable named v, the lookup continues at
                // "Name" in v's entity.
                EntityDef entityDef = this.ThisRuleApp?.Entities[this.DataTypeEntityName];
                if (entityDef == null)
                    return null;

                return ((INameResolver)entityDef).FindDef(names, startIndex + 1);
                }

            return null;
            }
        #endregion

        }
}
