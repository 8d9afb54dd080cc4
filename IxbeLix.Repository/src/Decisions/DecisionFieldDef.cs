/*
 * Describes one decision field: its name, optional display name, data type, entity type name,
 * collection flag and Input/Output flags. Setters raise their events only when the value changes,
 * and leaving the Entity data type clears the entity name. Name lookup goes through the entity
 * type, then the parent decision, then the rule application. The field also answers refactor
 * requests and reports validation errors for missing entity types and for non-entity collections.
 */
using System.Xml;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using System.Collections.Generic;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Decisions
{
	[System.Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DecisionFieldDef : RuleRepositoryDefBase, INameResolver, IFieldOrParameterDef
	{
		private DataType _dataType;
		private DecisionFieldType _fieldType;
		private string _dataTypeEntityName;
		private string _displayName;
		private bool _isCollection;

		#region Constructors

		public DecisionFieldDef()
		{
		}

		public DecisionFieldDef(string name)
		: base(name)
		{
		}

		/// <summary>
		/// Assigns the data type field directly, so no DataTypeChanged event fires. The field type
		/// goes through its setter, which raises its event if the value differs.
		/// </summary>
		public DecisionFieldDef(string name, DecisionFieldType fieldType, DataType dataType)
		: base(name)
		{
			_dataType = dataType;
			DecisionFieldType = fieldType;
		}

		internal DecisionFieldDef(IParent parent)
		: base(parent)
		{
		}

		public int InputPosition { get; set; } = -1;
		public int OutputPosition { get; set; } = -1;

		#endregion

		#region events

		public event RuleRepositoryDefChangeEventHandler DecisionFieldDefTypeChanged;

		#endregion

		#region INameResolver Members

		/// <summary>
		/// When the current name, with indexers stripped, equals this field's name, the last name
		/// returns this field and any earlier name moves the search on. For example, ["Customer",
		/// "Name"] on an entity field Customer continues at index 1 in the resolver of the entity
		/// named by DataTypeEntityName.
		/// </summary>
		RuleRepositoryDefBase INameResolver.FindDef(string[] names, int startIndex)
		{
			if (null == names || 0 == names.Length || startIndex >= names.Length)
				return null;
			if (string.Equals(EntityDef.RemoveIndexersRegex.Replace(names[startIndex], string.Empty), this.Name, System.StringComparison.Ordinal))
			{
				if (startIndex == names.Length - 1)
					return this;	// Return this (since this is the last name)
				startIndex++;
			}

			RuleApplicationDef oRuleApp = null;
			// When the entity exists, its answer is returned as is, even if null, so the parent
			// and the rule application are not tried.
			if (DataType.Entity == DataType)
			{
				// Call the associated entity's name resolver even if it's not in scope
				oRuleApp = ThisRuleApp;
				INameResolver iniEntity = oRuleApp?.Entities[DataTypeEntityName];

				if (null != iniEntity)
				{
					return iniEntity.FindDef(names, startIndex);
				}
			}
			
			// Search something related to parent decision.
			var oDef = Parent?.GetNameResolver()?.FindDef(names, startIndex);
			if (null != oDef)
				return oDef;

			// The rule application is tried only when the search began at index 0 and the first
			// name did not match this field.
			if (startIndex != 0)
				return null;

			INameResolver iniRuleApp = oRuleApp ?? ThisRuleApp;
			return iniRuleApp?.FindDef(names, startIndex);
		}

		#endregion

		#region DataType Sub-Language

		public event RuleRepositoryDefDataTypeChangedHandler DataTypeChanged;

		protected virtual void OnDataTypeChanged(RuleRepositoryDataTypeChangedEventArgs e)
		{
			if (this.DataTypeChanged != null)
				this.DataTypeChanged(this, e);
		}

		#endregion 

		#region Display Name Sub-Language

		/// <summary>
		/// Raises PropertyChanged and also notifies the rule application when one is found.
		/// </summary>
		protected virtual void OnDisplayNameChanged(RuleRepositoryDefChangeEventArgs e)
		{
			OnPropertyChanged("DisplayName");
			var oRuleApp = GetRuleApp();
			if (null != oRuleApp)
				oRuleApp.OnDefDisplayNameChanged(e);
		}

		[XmlAttribute]
		public string DisplayName
		{
			// Falls back to Name. The setter compares with that fallback, so setting the current
			// Name while no display name is stored leaves it unset and raises nothing.
			get
			{
				if (!string.IsNullOrEmpty(_displayName))
				{
					return _displayName;
				} 
				return Name;
			}
			set
			{
				if (DisplayName != value)
				{
					_displayName = value;
					RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
					this.OnDisplayNameChanged(e);
				}
			}
		}

		/// <summary>
		/// Serialized only when a display name is stored and differs from Name.
		/// </summary>
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool DisplayNameSpecified { get { return !string.IsNullOrEmpty(_displayName) && _displayName != Name; } set { } }

		#endregion
		#region Field Type Sub-Language

		[XmlAttribute]
		public bool IsCollection
		{
			get { return _isCollection; }
			set 
			{
				if (value != _isCollection)
				{
					_isCollection = value;
					this.DecisionFieldDefTypeChanged?.Invoke(this, new RuleRepositoryDefChangeEventArgs(this));
				}
			}
		}

		[XmlAttribute]
		public DataType DataType
		{
			get { return _dataType; }
			// DataTypeChanged carries the old data type and the current entity name. Leaving
			// Entity then clears the entity name, which raises a second DataTypeChanged through
			// that setter if a name was stored.
			set 
			{
				if (value != _dataType)
				{
					var oldDataType = _dataType;
					_dataType = value;
					OnDataTypeChanged(new RuleRepositoryDataTypeChangedEventArgs(this, oldDataType, _dataTypeEntityName));
					OnPropertyChanged("DataType");

					if (DataType.Entity == oldDataType)
					{
						DataTypeEntityName = null;
					}
				}
			}
		}

		[XmlAttribute]
		public string DataTypeEntityName
		{
			// Reads as empty when unset, but the setter compares with the stored value, so
			// assigning an empty string over null still counts as a change.
			get { return _dataTypeEntityName ?? string.Empty; }
			set
			{
				if (value != _dataTypeEntityName)
				{
					var oldDataTypeEntityName = _dataTypeEntityName;
					_dataTypeEntityName = value;
					OnDataTypeChanged(new RuleRepositoryDataTypeChangedEventArgs(this, _dataType, oldDataTypeEntityName));
					OnPropertyChanged("DataTypeEntityName");
				}
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool DataTypeEntityNameSpecified { get { return !string.IsNullOrEmpty(_dataTypeEntityName); } set { } }

		[XmlAttribute]
		public DecisionFieldType DecisionFieldType
		{
			// DecisionDef.Inputs and Outputs test this with HasFlag, so one value can mark a field
			// as both.
			get { return _fieldType; }
			set
			{
				if (value != _fieldType)
				{
					_fieldType = value;
					DecisionFieldDefTypeChanged?.Invoke(this, new RuleRepositoryDefChangeEventArgs(this));
				}
			}
		}

		#endregion

		#region IFieldOrParameterDef Members

		/// <summary>
		/// Presents the field as a plain entity-state field or collection with no subfields and no
		/// default value, and with CustomXmlNameIsAttribute false.
		/// </summary>
		FieldDefType IFieldOrParameterDef.FieldDefType
		{
			get
			{
				return IsCollection ? FieldDefType.Collection : FieldDefType.Field;
			}
		}

		RuleRepositoryDefCollection IFieldOrParameterDef.Fields { get { return null; } }
		StateLocation IFieldOrParameterDef.StateLocation { get { return StateLocation.EntityState; } }
		bool IFieldOrParameterDef.CustomXmlNameIsAttribute { get { return false; } }
		bool IFieldOrParameterDef.HasDefaultValue { get { return false; } }
		bool IFieldOrParameterDef.IsAnEntityDataType { get { return _dataType == DataType.Entity; } }

		#endregion

		#region IMapsToXmlElement Members
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public override CatalogState CatalogState { get { return Parent.CatalogState; } set { } }


		/// <summary>
		/// An entity rename is matched ordinally against DataTypeEntityName and applied by a
		/// callback after the renaming, not at once. Template names are collected only for fields
		/// in the business language, under DisplayName.
		/// </summary>
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			switch (e.RefactorType)
			{
				case RuleRefactorType.DefRenaming:
					var args = (DefNameRefactorEventArgs)e;
					if (args.Def is EntityDef)
					{
						if (DataType == DataType.Entity && DataTypeEntityName.Equals(args.OldName, System.StringComparison.Ordinal))
						{
							args.AfterRenamedCallbacks.Add(() => DataTypeEntityName = args.NewName);
						}
					}
					break;
				case RuleRefactorType.CollectInvalidFunctionNames:
					var oArgs = (CollectInvalidFunctionNamesEventArgs)e;
					if (oArgs.Def.Guid != Guid)
						oArgs.Add(Name, Guid);
					break;
				case RuleRefactorType.CollectInvalidTemplateNames:
					var tArgs = (CollectInvalidTemplateNamesEventArgs)e;
					if (tArgs.Def.Guid != Guid)
					{
						if (IncludeInBusinessLanguage)
						{
							tArgs.Add(DisplayName, Guid, InvalidTemplateNameType.Field);
						}
					}
					break;
			}
		}

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			// Null when the parent is not a DecisionDef.
			get { return (Parent as DecisionDef)?.Fields; }
		}

		/// <summary>
		/// Entity fields need an entity name that exists in the rule application. Non-entity fields
		/// may not be collections, and complex and primitive collections are reported by separate
		/// errors. For example, a field that is neither Entity nor Complex, with IsCollection true,
		/// gets the primitive collection error.
		/// </summary>
		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);

			RepositoryValidation.CheckFor_BlankOrInvalidName(this, Name, IsCollection, errors);
				
			if (DataType.Entity == DataType)
			{
				if (string.IsNullOrWhiteSpace(DataTypeEntityName))
				{
					if (IsCollection)
					{
						errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, $"DataTypeEntityName is required for Entity Collection."));

					}
					else
					{
						errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, $"DataTypeEntityName is required for Entity input/output."));
					}
				}
				else if (ThisRuleApp.Entities[DataTypeEntityName] == null)
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this,
					$"Entity \"{DataTypeEntityName}\" referenced by {AuthoringElementPath} does not exist"));
				}
			}
			else if (IsCollection)
			{
				if (DataType.Complex == DataType)
				{
					errors.Add(RepositoryValidationErrors.DecisionsDoNotSupportComplexCollections(this));
				}
				else
				{
					errors.Add(RepositoryValidationErrors.DecisionsDoNotSupportPrimitiveCollections(this));
				}
			}
		}
		#endregion
	}
}
