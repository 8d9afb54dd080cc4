/*
 * Defines one node of a rule application's definition tree: a plain field, a calculated field or a
 * collection, with its data type, default value, state location, XML naming and the nested fields,
 * rule elements, classifications, constraints and vocabulary below it. XmlSerializer persists it,
 * and each bool property named after a member plus "Specified" tells it whether that member is
 * written, so defaults stay out of the XML. Child collections are created on first read and
 * pointed back at this field through _itemParent or SetParent. Changes reach listeners through
 * private delegate fields behind custom events and through OnPropertyChanged. Name lookup,
 * refactoring, validation and text search all start at this node and recurse into its children.
 */
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Classifications;
using IxbeLix.Repository.Constraints;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Extensions.Salesforce.EndPoints;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.Utilities;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// XmlInclude lets XmlSerializer accept a FieldDefInfo instance wherever a FieldDef is
	/// declared, and DebuggerDisplay shows the text built by ToDebuggerDisplay in the debugger.
	/// </summary>
	[Serializable]
	[XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
	[XmlInclude(typeof(FieldDefInfo))]
	[DebuggerDisplay("{ToDebuggerDisplay()}")]
	public class FieldDef : RuleRepositoryDefBase, IContainsFields, IRuleRepositoryDefBase, INamedGuid, IChild, IParent, IDisposable, INotifyPropertyChanged, IContainsFieldsCore, INameResolver, IxbeLix.Repository.RuleElements.IContainsRuleElements, IxbeLix.Repository.Vocabulary.IContainsVocabulary, IxbeLix.Repository.Templates.IContainsIHaveHintTables, IFieldOrParameterDef
	{
		/// <summary>
		/// DisplayDuringTestingDefault is true, like the _displayDuringTesting initializer below,
		/// which is why DisplayDuringTestingSpecified only reports true when the flag has been
		/// turned off.
		/// </summary>
		private const bool DisplayDuringTestingDefault = true;

		private const bool DefaultRuntimeReadOnly = false;

		private const bool DefaultReadOnly = false;

		private const bool DefaultWriteOnly = false;

		private const bool DefaultFixedLengthCollection = false;

		private const bool DefaultExcludeFromXmlState = false;

		private const DataType DefaultDataType = DataType.String;

		private const DataType DefaultCollectionDataType = DataType.Complex;

		private const StateLocation DefaultStateLocation = StateLocation.EntityState;

		/// <summary>
		/// NonSerialized keeps subscriber lists out of runtime serialization of this [Serializable]
		/// type, so a deserialized copy starts with no listeners attached.
		/// </summary>
		[NonSerialized]
		private RuleRepositoryDefDataTypeChangedHandler _dataTypeChanged;

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _displayNameChanged;

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _valueListReferenceChanged;

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _fieldDefTypeChanged;

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _allowAssignableFromBLChanged;

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _classificationsChanged;

		/// <summary>
		/// One shared empty collection that CheckForModified puts on both throwaway clones in place
		/// of their child fields; since every instance shares it, nothing may ever be added to it.
		/// </summary>
		private static readonly FieldDefCollection EmptyFieldDefCollection = new FieldDefCollection();

		/// <summary>
		/// Greedy match from the first "(" to the last ")", used by FindDef to strip indexers from
		/// a path segment: "Lines(2)" becomes "Lines", and "Grid(1)(3)" becomes "Grid".
		/// </summary>
		internal static readonly Regex RemoveIndexersRegex = new Regex("\\(.+\\)", RegexOptions.Compiled);

		private StateLocation _stateLocation;

		private DataType _dataType;

		private CalcDef _calc;

		private ValueListReferenceDef _valueList;

		private ClassificationDefCollection _classifications;

		private FieldConstraintDefCollection _constraints;

		private CalcDef _allowConstraintMessage;

		private CascadedReferenceDefCollection _cascadedReferences;

		private VocabularyDef _vocabulary;

		private string _defaultValue;

		private string _displayName;

		/// <summary>
		/// These three start as empty strings, but the setters can store null, so the getters guard
		/// with "" fallbacks.
		/// </summary>
		private string _collectionMemberName = string.Empty;

		private string _customXmlName = string.Empty;

		private string _dataTypeEntityName = string.Empty;

		private bool _isCollection;

		private bool _isCalculated;

		private bool _readOnly;

		private bool _writeOnly;

		private bool _fixedLengthCollection;

		private bool _autoApplyRelatedEntityRules;

		/// <summary>
		/// Defaults to true, so AllowAssignmentFromLanguageRulesSpecified only asks XmlSerializer
		/// to write the value when it is false.
		/// </summary>
		private bool _allowAssignmentFromLanguageRules = true;

		private bool _excludeFromXmlState;

		private bool _runtimeReadOnly;

		private bool _displayDuringTesting = true;

		private FieldDefCollection _fields;

		private RuleElementDefCollection _ruleElements;

		private RuleSetRootDef _ruleSetsRootDef;

		[XmlAttribute]
		public override Guid Guid
		{
			get
			{
				return base.Guid;
			}
			set
			{
				// The old Guid is captured before the base value changes, because it is the key
				// used to find the external metadata that must be moved over to the new Guid.
				Guid guid = base.Guid;
				base.Guid = value;
				RuleApplicationDef ruleApplication = ThisRuleApp;
				EntityDef entityDef = ThisEntity;
				// No remapping happens while the rule application is being serialized, or while
				// the field is not yet attached to both an entity and a rule application.
				if (entityDef == null || ruleApplication == null || ruleApplication.RuleAppSerializeInProgress)
				{
					return;
				}
				foreach (object endPoint in ruleApplication.EndPoints)
				{
					if (endPoint is SalesforceSchemaDef sfSchemaDef)
					{
						foreach (SalesforceObjectMetadata obj in sfSchemaDef.SalesforceObjects)
						{
							// Only the first Salesforce object whose entity Guid equals this
							// field's entity is searched; the break after its field loop ends the
							// object loop for that schema whether or not a field matched.
							if (!(obj.IxbeLixEntityGuid != entityDef.Guid))
							{
								{
									foreach (SalesforceFieldMetadata @field in obj.Fields)
									{
										// The first field entry still holding the old Guid is
										// switched to the new one. Any later entries with the same
										// Guid are left alone.
										if (@field.IxbeLixFieldGuid == guid)
										{
											@field.IxbeLixFieldGuid = value;
											break;
										}
									}
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Parameterless constructor used by XmlSerializer; every property starts at its field
		/// initializer, so DataType is String and StateLocation is EntityState.
		/// </summary>
		public FieldDef()
		{
		}

		/// <summary>
		/// Goes through the FieldDefType setter, so the calculated and collection flags are set and
		/// DataType may be reset to a type the chosen kind allows.
		/// </summary>
		public FieldDef(FieldDefType fieldDefType)
			: this()
		{
			FieldDefType = fieldDefType;
		}

		public FieldDef(string name)
			: base(name)
		{
		}

		public FieldDef(string name, DataType dataType)
			: this(name, dataType, null)
		{
		}

		/// <summary>
		/// DataType is assigned before DataTypeEntityName, so the entity name is stored against the
		/// final type; a null dataTypeEntityName leaves the name empty.
		/// </summary>
		public FieldDef(string name, DataType dataType, string dataTypeEntityName)
			: this(name)
		{
			DataType = dataType;
			if (dataTypeEntityName != null)
			{
				DataTypeEntityName = dataTypeEntityName;
			}
		}

		/// <summary>
		/// IsCalculated must be set first: the Calc getter returns null for non-calculated fields,
		/// and the next line would then throw.
		/// </summary>
		public FieldDef(string name, string formulaText)
			: this(name)
		{
			IsCalculated = true;
			Calc.FormulaText = formulaText;
		}

		/// <summary>
		/// The formula is assigned before DataType, so the lazily created CalcDef is made while the
		/// field still has its default String type.
		/// </summary>
		public FieldDef(string name, string formulaText, DataType dataType)
			: this(name)
		{
			IsCalculated = true;
			Calc.FormulaText = formulaText;
			DataType = dataType;
		}

		/// <summary>
		/// Returns an error message for the named property, or null when it is valid. Only
		/// DataTypeEntityName is checked here, and for that name the base validation is not
		/// consulted at all.
		/// </summary>
		protected override string ValidateProperty(string name)
		{
			string sBadProp = null;
			if (string.Equals(name, "DataTypeEntityName", StringComparison.Ordinal))
			{
				if (DataType == DataType.Entity && string.IsNullOrEmpty(DataTypeEntityName))
				{
					sBadProp = "An entity must be selected when data type is Entity.";
				}
			}
			else
			{
				sBadProp = base.ValidateProperty(name);
			}
			return sBadProp;
		}

		public FieldDef[] GetAllFields()
		{
			return GetAllFields(includeInActive: false);
		}

		/// <summary>
		/// Flattens this field's nested fields through the same recursion EntityDef uses; the
		/// parameterless overload leaves inactive fields out.
		/// </summary>
		public FieldDef[] GetAllFields(bool includeInActive)
		{
			List<FieldDef> list = new List<FieldDef>();
			EntityDef.GetAllFieldsRecurse(Fields, list, includeInActive);
			return list.ToArray();
		}

		/// <summary>
		/// Lets a refactoring pass reach this field and everything under it. A calculated field
		/// rewrites its formula. Any other field only reacts to entity renames, updating its entity
		/// type name. The event then goes to classifications, child fields, vocabulary, the value
		/// list and rule elements, and this field also adds its own names when invalid names are
		/// being collected.
		/// </summary>
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			if (IsCalculated)
			{
				ChangeCalcExpressionAsNeeded(Calc, e);
			}
			else if (e.RefactorType == RuleRefactorType.DefRenaming)
			{
				DefNameRefactorEventArgs defNameRefactor = (DefNameRefactorEventArgs)e;
				// The new entity name is queued on AfterRenamedCallbacks and not assigned at once,
				// so DataTypeEntityName changes (and DataTypeChanged fires) only when those
				// callbacks are run. Calculated fields skip this branch because of the else.
				if (defNameRefactor.Def is EntityDef && DataType == DataType.Entity && string.Equals(DataTypeEntityName, defNameRefactor.OldName, StringComparison.Ordinal))
				{
					defNameRefactor.AfterRenamedCallbacks.Add(delegate
					{
						DataTypeEntityName = defNameRefactor.NewName;
					});
				}
			}
			if (_classifications != null)
			{
				// Counts are read once before each loop, so items added by a handler during the
				// loop are not visited.
				int classificationCount = _classifications.Count;
				for (int i = 0; i < classificationCount; i++)
				{
					_classifications[i].HandleRuleRefactor(e);
				}
			}
			if (_fields != null)
			{
				int fieldCount = _fields.Count;
				for (int i = 0; i < fieldCount; i++)
				{
					_fields[i].HandleRuleRefactor(e);
				}
			}
			Vocabulary?.HandleRuleRefactor(e);
			_valueList?.HandleRuleRefactor(e);
			if (e.RefactorType == RuleRefactorType.CollectInvalidFunctionNames)
			{
				CollectInvalidFunctionNamesEventArgs refactor = (CollectInvalidFunctionNamesEventArgs)e;
				// A def never reports itself, which keeps its own name from counting as a clash
				// with itself.
				if (refactor.Def.Guid != base.Guid)
				{
					refactor.Add(base.Name, base.Guid, null);
				}
			}
			else if (e.RefactorType == RuleRefactorType.CollectInvalidTemplateNames)
			{
				CollectInvalidTemplateNamesEventArgs templateRefactor = (CollectInvalidTemplateNamesEventArgs)e;
				// Only fields exposed to the business language put their display name forward as a
				// possible template-name conflict.
				if (templateRefactor.Def.Guid != base.Guid && IncludeInBusinessLanguage)
				{
					templateRefactor.Add(DisplayName, base.Guid, InvalidTemplateNameType.Field);
				}
			}
			for (int j = 0; j < RuleElements.Count; j++)
			{
				RuleElements[j].HandleRuleRefactor(e);
			}
		}

		/// <summary>
		/// For an Entity-typed field the reachable members are the linked entity's fields, or null
		/// when no entity has that name; otherwise they are this field's own children.
		/// </summary>
		public virtual FieldDefCollection GetAddressableFields()
		{
			if (IsAnEntityDataType)
			{
				return ThisRuleApp.Entities[DataTypeEntityName]?.Fields;
			}
			return Fields;
		}

		/// <summary>
		/// Same routing as GetAddressableFields, but for a single member looked up by name, with
		/// the collection's name cache optional.
		/// </summary>
		[Obfuscation]
		public virtual FieldDef GetAddressableField(string fieldName, bool useNameCache)
		{
			if (IsAnEntityDataType)
			{
				return ThisRuleApp.Entities[DataTypeEntityName]?.Fields[fieldName, useNameCache];
			}
			return Fields[fieldName, useNameCache];
		}

		/// <summary>
		/// Builds the DataType choices offered for this field's kind. Column 0 holds the enum
		/// value. A collection keeps only the Entity row. A plain field or a collection then gets a
		/// Complex row if none exists, so a collection offers Entity and Complex. A calculation
		/// gets the unfiltered list with nothing added.
		/// </summary>
		public DataTable GetDataTypeListDisplayNames()
		{
			DataTable dataTypeListDisplayNames = TypeUtils.GetListDisplayNames(typeof(DataType), requireDisplayNameAttrib: true);
			if (FieldDefType == FieldDefType.Collection)
			{
				DataTable ret = dataTypeListDisplayNames.Clone();
				foreach (DataRow row in dataTypeListDisplayNames.Rows)
				{
					string value = row[0].ToString();
					if (value == DataType.Entity.ToString())
					{
						ret.ImportRow(row);
					}
				}
				dataTypeListDisplayNames = ret;
			}
			if (FieldDefType != FieldDefType.Collection && FieldDefType != FieldDefType.Field)
			{
				return dataTypeListDisplayNames;
			}
			bool isFoundComplex = false;
			foreach (DataRow row in dataTypeListDisplayNames.Rows)
			{
				string value = row[0].ToString();
				if (value == DataType.Complex.ToString())
				{
					isFoundComplex = true;
				}
			}
			if (!isFoundComplex)
			{
				// The added row uses "Complex" for both its value column and its display column.
				dataTypeListDisplayNames.Rows.Add("Complex", "Complex");
			}
			return dataTypeListDisplayNames;
		}

		public DataTable GetEntityListDisplayNames()
		{
			return GetEntityListDisplayNames(includeContainingEntity: false);
		}

		/// <summary>
		/// Lists every entity in the rule application as value and display pairs, leaving out the
		/// entity that contains this field unless includeContainingEntity is true.
		/// </summary>
		public DataTable GetEntityListDisplayNames(bool includeContainingEntity)
		{
			DataTable ret = TypeUtils.CreateListDataTable();
			string containingEntityName = ThisEntity.Name;
			foreach (string entityName in RuleDisplayUtility.GetEntityNames(ThisRuleApp))
			{
				if (!(entityName == containingEntityName) || includeContainingEntity)
				{
					ret.Rows.Add(entityName, entityName);
				}
			}
			return ret;
		}

		/// <summary>
		/// Always reports false and ignores assignment, so XmlSerializer never writes a Methods
		/// member for a field.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool MethodsSpecified
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		[XmlAttribute]
		[ModelProperty]
		public DataType DataType
		{
			get
			{
				return _dataType;
			}
			// DataTypeChanged fires with the old type and the current entity name before
			// PropertyChanged. When the field leaves Entity, DataTypeEntityName is then cleared,
			// which fires DataTypeChanged a second time. Going from Entity with "Customer" to
			// String raises (Entity, "Customer") first, then (String, "Customer") from the name
			// reset.
			set
			{
				if (value != _dataType)
				{
					DataType oldDataType = _dataType;
					_dataType = value;
					OnDataTypeChanged(new RuleRepositoryDataTypeChangedEventArgs(this, oldDataType, _dataTypeEntityName));
					OnPropertyChanged("DataType");
					if (oldDataType == DataType.Entity)
					{
						DataTypeEntityName = null;
					}
				}
			}
		}

		[XmlIgnore]
		public bool IsAnEntityDataType => DataType == DataType.Entity;

		/// <summary>
		/// Returns null for a non-entity field, an empty entity name, a missing rule application or
		/// a name that no entity has.
		/// </summary>
		[Obfuscation]
		internal EntityDef GetLinkedEntityDef()
		{
			if (!IsAnEntityDataType || string.IsNullOrEmpty(DataTypeEntityName))
			{
				return null;
			}
			return GetRuleApp()?.Entities[DataTypeEntityName];
		}

		[XmlIgnore]
		public bool IsDateOrDateTimeType => DataType == DataType.Date || DataType == DataType.DateTime;

		/// <summary>
		/// The raw flag; setting it raises no event. The FieldDefType setter is what raises
		/// FieldDefTypeChanged.
		/// </summary>
		[XmlAttribute]
		[ModelProperty]
		public bool IsCollection
		{
			get
			{
				return _isCollection;
			}
			set
			{
				_isCollection = value;
			}
		}

		[XmlAttribute]
		[ModelProperty]
		public bool DisplayDuringTesting
		{
			get
			{
				return _displayDuringTesting;
			}
			set
			{
				_displayDuringTesting = value;
			}
		}

		/// <summary>
		/// Inverted because the default is true, so only a false value is written to XML.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DisplayDuringTestingSpecified
		{
			get
			{
				return !_displayDuringTesting;
			}
			set
			{
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsCollectionSpecified
		{
			get
			{
				return _isCollection;
			}
			set
			{
			}
		}

		/// <summary>
		/// True only for a collection whose members are of the Complex type, as opposed to an
		/// Entity collection.
		/// </summary>
		[XmlIgnore]
		public bool IsComplexCollection
		{
			get
			{
				if (FieldDefType == FieldDefType.Collection)
				{
					return DataType == DataType.Complex;
				}
				return false;
			}
		}

		[XmlAttribute]
		public bool AutoApplyRelatedEntityRules
		{
			get
			{
				return _autoApplyRelatedEntityRules;
			}
			set
			{
				_autoApplyRelatedEntityRules = value;
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AutoApplyRelatedEntityRulesSpecified
		{
			get
			{
				return _autoApplyRelatedEntityRules;
			}
			set
			{
			}
		}

		/// <summary>
		/// Derived from the two flags, with collection winning over calculation. The setter sets
		/// both flags, then checks that the current DataType is still offered by
		/// GetDataTypeListDisplayNames, which already sees the new kind. If it is not, DataType
		/// falls back to a default. FieldDefTypeChanged fires only when the kind actually changed.
		/// </summary>
		[XmlIgnore]
		public FieldDefType FieldDefType
		{
			get
			{
				if (IsCollection)
				{
					return FieldDefType.Collection;
				}
				if (IsCalculated)
				{
					return FieldDefType.Calculation;
				}
				return FieldDefType.Field;
			}
			set
			{
				FieldDefType oldFieldDefType = FieldDefType;
				switch (value)
				{
				case FieldDefType.Calculation:
					IsCalculated = true;
					IsCollection = false;
					// The filter is a DataTable expression such as "Value = 'Integer'"; an empty
					// result means the current type is not offered for this kind.
					if (GetDataTypeListDisplayNames().Select($"{"Value"} = '{DataType}'").Length == 0)
					{
						DataType = DataType.String;
					}
					break;
				case FieldDefType.Collection:
					IsCalculated = false;
					IsCollection = true;
					// A collection only offers Entity and Complex, so a plain Integer field turned
					// into a collection becomes Complex here, which in turn raises
					// DataTypeChanged.
					if (GetDataTypeListDisplayNames().Select($"{"Value"} = '{DataType}'").Length == 0)
					{
						DataType = DataType.Complex;
					}
					break;
				default:
					IsCalculated = false;
					IsCollection = false;
					if (GetDataTypeListDisplayNames().Select($"{"Value"} = '{DataType}'").Length == 0)
					{
						DataType = DataType.String;
					}
					break;
				}
				if (value != oldFieldDefType)
				{
					RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
					OnFieldDefTypeChanged(e);
				}
			}
		}

		[XmlAttribute]
		[ModelProperty]
		public bool IsCalculated
		{
			get
			{
				return _isCalculated;
			}
			set
			{
				_isCalculated = value;
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsCalculatedSpecified
		{
			get
			{
				return _isCalculated;
			}
			set
			{
			}
		}

		[ModelProperty]
		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}
			set
			{
				_readOnly = value;
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ReadOnlySpecified
		{
			get
			{
				return _readOnly;
			}
			set
			{
			}
		}

		[ModelProperty]
		public bool WriteOnly
		{
			get
			{
				return _writeOnly;
			}
			set
			{
				_writeOnly = value;
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool WriteOnlySpecified
		{
			get
			{
				return _writeOnly;
			}
			set
			{
			}
		}

		/// <summary>
		/// ReadOnly implies runtime read-only, so the getter returns true whenever ReadOnly is set.
		/// The setter compares against that effective value, so while ReadOnly is true, assigning
		/// false still stores false but reads keep returning true.
		/// </summary>
		[ModelProperty]
		public bool RuntimeReadOnly
		{
			get
			{
				if (!_readOnly)
				{
					return _runtimeReadOnly;
				}
				return true;
			}
			set
			{
				if (RuntimeReadOnly != value)
				{
					_runtimeReadOnly = value;
				}
			}
		}

		/// <summary>
		/// Written only when runtime read-only was set on its own; when ReadOnly already implies
		/// it, nothing extra is written.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool RuntimeReadOnlySpecified
		{
			get
			{
				if (RuntimeReadOnly)
				{
					return !_readOnly;
				}
				return false;
			}
			set
			{
			}
		}

		[ModelProperty]
		public bool FixedLengthCollection
		{
			get
			{
				return _fixedLengthCollection;
			}
			set
			{
				_fixedLengthCollection = value;
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool FixedLengthCollectionSpecified
		{
			get
			{
				return _fixedLengthCollection;
			}
			set
			{
			}
		}

		/// <summary>
		/// True for scalar types: anything other than Complex or Entity.
		/// </summary>
		[XmlIgnore]
		public bool IsValueTypeField
		{
			get
			{
				if (DataType != DataType.Complex)
				{
					return !IsAnEntityDataType;
				}
				return false;
			}
		}

		/// <summary>
		/// Always false, so the legacy exclude flag is never written to XML; in this file it only
		/// acts through the StateLocation getter.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ExcludeFromXmlStateSpecified
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		[XmlAttribute]
		[ModelProperty]
		public StateLocation StateLocation
		{
			// The getter normalizes the stored value and writes the result back, so reading it can
			// change _stateLocation. The legacy exclude flag turns EntityState into
			// TemporaryState, and a parent field in TemporaryState forces the same on this field.
			// Once stored, that stays even if the parent later changes. Rule-set parameters always
			// report TemporaryState, but that is not stored.
			get
			{
				if (_stateLocation == StateLocation.EntityState && _excludeFromXmlState)
				{
					_stateLocation = StateLocation.TemporaryState;
				}
				if (Parent is FieldDef fieldDef && fieldDef.StateLocation == StateLocation.TemporaryState)
				{
					_stateLocation = StateLocation.TemporaryState;
				}
				if (Parent is RuleSetDef)
				{
					return StateLocation.TemporaryState;
				}
				return _stateLocation;
			}
			set
			{
				_stateLocation = value;
				// Any location other than TemporaryState clears the legacy flag; otherwise the
				// getter would turn EntityState straight back into TemporaryState.
				if (value != StateLocation.TemporaryState)
				{
					_excludeFromXmlState = false;
				}
				OnPropertyChanged("StateLocation");
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool StateLocationSpecified
		{
			get
			{
				// Uses the normalized value, so EntityState, the default, is never written out.
				StateLocation stateLoc = StateLocation;
				return stateLoc != StateLocation.EntityState;
			}
			set
			{
			}
		}

		[ModelProperty]
		public virtual string CustomXmlName
		{
			// A leading "@" marks an XML attribute mapping, and the attribute name always follows
			// the current Name. Setting "@Total" on a field named Amount stores "@Amount". After
			// renaming the field to Cost, the getter returns "@Cost" while the stored text still
			// reads "@Amount". A stored null reads as "".
			get
			{
				if (_customXmlName == null)
				{
					return string.Empty;
				}
				if (_customXmlName.StartsWith("@"))
				{
					return "@" + base.Name;
				}
				return _customXmlName;
			}
			set
			{
				if (!string.Equals(value, _customXmlName, StringComparison.Ordinal))
				{
					if (string.IsNullOrEmpty(value))
					{
						_customXmlName = value;
					}
					else if (value.StartsWith("@"))
					{
						_customXmlName = "@" + base.Name;
					}
					else
					{
						_customXmlName = value;
					}
					OnPropertyChanged("CustomXmlName");
				}
			}
		}

		/// <summary>
		/// Checks the raw stored text, so an attribute mapping is written even when the getter
		/// would rebuild it from Name.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public virtual bool CustomXmlNameSpecified
		{
			get
			{
				return !string.IsNullOrEmpty(_customXmlName);
			}
			set
			{
			}
		}

		/// <summary>
		/// Decided from the raw stored text, so null and "" both mean element mapping.
		/// </summary>
		[XmlIgnore]
		public bool CustomXmlNameIsAttribute
		{
			get
			{
				if (_customXmlName != null)
				{
					return _customXmlName.StartsWith("@");
				}
				return false;
			}
		}

		[XmlAttribute]
		[ModelProperty]
		public string DataTypeEntityName
		{
			// Null is stored as given but read back as "". The setter compares with the raw field,
			// so changing null to "" counts as a change and fires both events.
			get
			{
				return _dataTypeEntityName ?? "";
			}
			set
			{
				if (!(value == _dataTypeEntityName))
				{
					string originalEntityName = _dataTypeEntityName;
					_dataTypeEntityName = value;
					// The event carries the unchanged data type and the previous entity name, so
					// listeners can find what the field used to point at.
					OnDataTypeChanged(new RuleRepositoryDataTypeChangedEventArgs(this, _dataType, originalEntityName));
					OnPropertyChanged("DataTypeEntityName");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool DataTypeEntityNameSpecified
		{
			get
			{
				return !string.IsNullOrEmpty(_dataTypeEntityName);
			}
			set
			{
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UseDefaultValue => DefaultValue != null;

		/// <summary>
		/// Null for collections, calculations and Complex fields whatever was stored. Entity-typed
		/// values pass through as is; others are converted from the invariant-culture form. The
		/// setter chooses how to store a value using the DataType at that moment, so DataType must
		/// be set before DefaultValue.
		/// </summary>
		[ModelProperty]
		public string DefaultValue
		{
			get
			{
				if (IsCollection || IsCalculated || DataType == DataType.Complex)
				{
					return null;
				}
				if (IsAnEntityDataType)
				{
					return _defaultValue;
				}
				return RuleRepositoryDefBase.GetStringFromInvariantCulture(_defaultValue);
			}
			set
			{
				_defaultValue = (IsAnEntityDataType ? value : SetStringToInvariantCulture(value));
			}
		}

		/// <summary>
		/// For Entity fields this is just another name for DataTypeEntityName, both read and
		/// written. For other collections it uses its own field, and for anything else it reads as
		/// null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[ModelProperty]
		public string CollectionMemberName
		{
			get
			{
				if (IsAnEntityDataType)
				{
					return DataTypeEntityName;
				}
				if (IsCollection)
				{
					return _collectionMemberName ?? "";
				}
				return null;
			}
			set
			{
				if (IsAnEntityDataType)
				{
					DataTypeEntityName = value;
				}
				else
				{
					_collectionMemberName = value;
				}
			}
		}

		/// <summary>
		/// Written only for non-entity collections, since the entity case is already carried by
		/// DataTypeEntityName.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CollectionMemberNameSpecified
		{
			get
			{
				if (!IsAnEntityDataType && IsCollection)
				{
					return !string.IsNullOrEmpty(_collectionMemberName);
				}
				return false;
			}
			set
			{
			}
		}

		public bool FieldTypeMatchesWith(FieldDef def)
		{
			return FieldTypeMatchesWith(def, requireEntityTypesToMatch: true);
		}

		public bool FieldTypeMatchesWith(FieldDef def, bool requireEntityTypesToMatch)
		{
			return FieldTypeMatchesWith(def, requireEntityTypesToMatch, requireDateTimeTypesToMatch: true);
		}

		/// <summary>
		/// Both calculation flags and both collection flags must agree, and collections must also
		/// have the same member name. After that only DataType is compared, so two non-collection
		/// Entity fields match even when they point at different entities. Date against DateTime
		/// matches only when requireDateTimeTypesToMatch is false.
		/// </summary>
		public bool FieldTypeMatchesWith(FieldDef def, bool requireEntityTypesToMatch, bool requireDateTimeTypesToMatch)
		{
			if (def.IsCalculated != IsCalculated)
			{
				return false;
			}
			if (def.IsCollection != IsCollection)
			{
				return false;
			}
			if (def.IsCollection && def.CollectionMemberName != CollectionMemberName)
			{
				return false;
			}
			if (def.DataType == DataType)
			{
				return true;
			}
			if (!requireEntityTypesToMatch && def.IsAnEntityDataType && IsAnEntityDataType)
			{
				return true;
			}
			if (!requireDateTimeTypesToMatch && def.IsDateOrDateTimeType && IsDateOrDateTimeType)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Finds this field in its entity's external schema by authoring path; null when the entity
		/// has no schema, the path is not found or the schema field is not selected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public FieldDefInfo ExternalSchemaFieldDef
		{
			get
			{
				if (!(ThisEntity?.ExternalSchemaEntityDef?.GetField(AuthoringElementPath) is FieldDefInfo fieldDefInfo))
				{
					return null;
				}
				if (!fieldDefInfo.IsSelected)
				{
					return null;
				}
				return fieldDefInfo;
			}
		}

		public static string ConvertToValidName(string candidateName)
		{
			return ReservedWordProvider.ConvertToValidName(candidateName);
		}

		internal static string ConvertToValidNameNullRet(string candidateName)
		{
			return ReservedWordProvider.ConvertToValidNameNullRet(candidateName);
		}

		/// <summary>
		/// Created on first read, but only while IsCalculated is true; otherwise the getter returns
		/// null, while any existing _calc object stays stored. The setter also makes this field the
		/// parent of the new CalcDef.
		/// </summary>
		[ModelProperty]
		public CalcDef Calc
		{
			get
			{
				if (IsCalculated)
				{
					return _calc ?? (_calc = new CalcDef(this));
				}
				return null;
			}
			set
			{
				_calc = value;
				_calc?.SetParent(this);
			}
		}

		/// <summary>
		/// For calculated fields the formula is written only once a CalcDef exists. For other
		/// fields this reports true while the Calc getter itself yields null.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CalcSpecified
		{
			get
			{
				if (IsCalculated)
				{
					return _calc != null;
				}
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// The override's CalcDef gets no parent and takes the field's current DataType.
		/// IsCalculated must be true, because Calc is null otherwise.
		/// </summary>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public RuleOverride AddOverride(string overrideWhen, string formula)
		{
			CalcDef calcDef = new CalcDef(null, DataType, formula);
			RuleOverride ruleOverride = new RuleOverride(overrideWhen, calcDef);
			Calc.Overrides.Add(ruleOverride);
			return ruleOverride;
		}

		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public RuleVersion AddVersion(string name, DateTime createdDate, DateTime effectiveDate, string createdDateFormula, string effectiveDateFormula, string formula)
		{
			CalcDef calcDef = new CalcDef(null, DataType, formula);
			RuleVersion ruleVersion = new RuleVersion(name, createdDate, effectiveDate, createdDateFormula, effectiveDateFormula, calcDef);
			Calc.Versions.Add(ruleVersion);
			return ruleVersion;
		}

		/// <summary>
		/// DateTime.Parse follows the current culture and throws FormatException on text it cannot
		/// read; IsCalculated must be true, as in the other overload.
		/// </summary>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public RuleVersion AddVersion(string name, string createdDate, string effectiveDate, string createdDateFormula, string effectiveDateFormula, string formula)
		{
			return AddVersion(name, DateTime.Parse(createdDate), DateTime.Parse(effectiveDate), createdDateFormula, effectiveDateFormula, formula);
		}

		/// <summary>
		/// Created on first read. The setter points the collection's _itemParent at this field; the
		/// items themselves are not re-parented here.
		/// </summary>
		public FieldDefCollection Fields
		{
			[DebuggerStepThrough]
			get
			{
				return _fields ?? (_fields = new FieldDefCollection(this));
			}
			[DebuggerStepThrough]
			set
			{
				_fields = value;
				if (_fields != null)
				{
					_fields._itemParent = this;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool FieldsSpecified
		{
			get
			{
				if (_fields != null)
				{
					return _fields.Count != 0;
				}
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// Filters direct children only, using their normalized StateLocation, and that getter may
		/// update their stored value.
		/// </summary>
		public FieldDef[] GetFields(StateLocation stateLocationFilter)
		{
			return Fields.Where((FieldDef field) => field.StateLocation == stateLocationFilter).ToArray();
		}

		public FieldDef[] FindFields(string name)
		{
			return FindFields(name, ignoreCase: false);
		}

		public FieldDef[] FindFields(string name, bool ignoreCase)
		{
			List<FieldDef> foundFields = new List<FieldDef>();
			FindFieldsPrivate(name, ignoreCase, foundFields);
			return foundFields.ToArray();
		}

		/// <summary>
		/// Depth-first, parent before its children. Matches are collected at every depth below this
		/// field, but never this field itself: looking for "Qty" from Order finds Order.Lines.Qty
		/// as well as Order.Qty.
		/// </summary>
		private void FindFieldsPrivate(string name, bool ignoreCase, List<FieldDef> foundFields)
		{
			foreach (FieldDef field in Fields)
			{
				if (string.Equals(field.Name, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
				{
					foundFields.Add(field);
				}
				field.FindFieldsPrivate(name, ignoreCase, foundFields);
			}
		}

		/// <summary>
		/// Created on first read with token parse format, so just reading the property leaves an
		/// object in place. The Specified property writes it only when its formula text is not
		/// empty.
		/// </summary>
		public CalcDef AllowConstraintsMessage
		{
			get
			{
				return _allowConstraintMessage ?? (_allowConstraintMessage = new CalcDef(this, FormulaParseFormat.Token));
			}
			set
			{
				_allowConstraintMessage = value;
				_allowConstraintMessage?.SetParent(this);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool AllowConstraintsMessageSpecified
		{
			get
			{
				if (_allowConstraintMessage != null)
				{
					return !(_allowConstraintMessage.FormulaText == string.Empty);
				}
				return false;
			}
			set
			{
			}
		}

		public bool AllowAssignmentFromLanguageRules
		{
			get
			{
				return _allowAssignmentFromLanguageRules;
			}
			// The event fires only on an actual change, so assigning the same value twice raises
			// it once.
			set
			{
				if (value != _allowAssignmentFromLanguageRules)
				{
					_allowAssignmentFromLanguageRules = value;
					RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
					OnAllowAssignmentFromLanguageRulesChanged(e);
				}
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AllowAssignmentFromLanguageRulesSpecified
		{
			get
			{
				return !_allowAssignmentFromLanguageRules;
			}
			set
			{
			}
		}

		[ModelProperty]
		public ValueListReferenceDef ValueList
		{
			get
			{
				return _valueList;
			}
			set
			{
				// The same reference, or a value that the current list calls equivalent, is
				// ignored: the existing object stays and no events fire. Otherwise the new list is
				// parented to this field, then both notifications are raised.
				if (_valueList != value && (_valueList == null || !_valueList.IsEquivalent(value)))
				{
					_valueList = value;
					_valueList?.SetParent(this);
					RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
					OnValueListReferenceChanged(e);
					OnPropertyChanged("ValueList");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool ValueListSpecified
		{
			get
			{
				return _valueList != null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Custom accessors over NonSerialized delegate fields keep subscribers out of serialized
		/// state; the other events below follow the same pattern.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler ValueListReferenceChanged
		{
			add
			{
				_valueListReferenceChanged += value;
			}
			remove
			{
				_valueListReferenceChanged -= value;
			}
		}

		protected virtual void OnValueListReferenceChanged(RuleRepositoryDefChangeEventArgs e)
		{
			_valueListReferenceChanged?.Invoke(this, e);
		}

		public event RuleRepositoryDefChangeEventHandler FieldDefTypeChanged
		{
			add
			{
				_fieldDefTypeChanged += value;
			}
			remove
			{
				_fieldDefTypeChanged -= value;
			}
		}

		protected virtual void OnFieldDefTypeChanged(RuleRepositoryDefChangeEventArgs e)
		{
			_fieldDefTypeChanged?.Invoke(this, e);
		}

		public event RuleRepositoryDefChangeEventHandler AllowAssignmentFromLanguageRulesChanged
		{
			add
			{
				_allowAssignableFromBLChanged += value;
			}
			remove
			{
				_allowAssignableFromBLChanged -= value;
			}
		}

		protected virtual void OnAllowAssignmentFromLanguageRulesChanged(RuleRepositoryDefChangeEventArgs e)
		{
			_allowAssignableFromBLChanged?.Invoke(this, e);
		}

		public event RuleRepositoryDefChangeEventHandler ClassificationsChanged
		{
			add
			{
				_classificationsChanged += value;
			}
			remove
			{
				_classificationsChanged -= value;
			}
		}

		protected virtual void OnClassificationsChanged(RuleRepositoryDefChangeEventArgs e)
		{
			_classificationsChanged?.Invoke(this, e);
		}

		/// <summary>
		/// The Classifications setter only fires on reassignment, so callers that change the
		/// collection in place use this to notify listeners.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireClassificationsChanged()
		{
			RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
			OnClassificationsChanged(e);
		}

		public ClassificationDefCollection Classifications
		{
			get
			{
				return _classifications ?? (_classifications = new ClassificationDefCollection(this));
			}
			set
			{
				// Reassignment points the new collection's _itemParent here and raises
				// ClassificationsChanged, even when the new value is null.
				if (_classifications != value)
				{
					_classifications = value;
					if (_classifications != null)
					{
						_classifications._itemParent = this;
					}
					RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
					OnClassificationsChanged(e);
				}
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ClassificationsSpecified
		{
			get
			{
				if (_classifications != null)
				{
					return _classifications.Count != 0;
				}
				return false;
			}
			set
			{
			}
		}

		public FieldConstraintDefCollection Constraints
		{
			get
			{
				return _constraints ?? (_constraints = new FieldConstraintDefCollection(this));
			}
			set
			{
				_constraints = value;
				if (_constraints != null)
				{
					_constraints._itemParent = this;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool ConstraintsSpecified
		{
			get
			{
				if (_constraints != null)
				{
					return _constraints.Count != 0;
				}
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// When a field without its own display name is renamed, DisplayName is raised too, because
		/// it falls back to Name.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			if (string.Equals(propertyName, "Name", StringComparison.Ordinal) && !DisplayNameSpecified)
			{
				OnPropertyChanged("DisplayName");
			}
		}

		[XmlAttribute]
		public string DisplayName
		{
			// Empty or null falls back to Name. The setter compares against that effective value,
			// so setting DisplayName "Total" on a field named Total that has no display name
			// changes nothing and raises nothing.
			get
			{
				if (!string.IsNullOrEmpty(_displayName))
				{
					return _displayName;
				}
				return base.Name;
			}
			set
			{
				if (!(DisplayName == value))
				{
					_displayName = value;
					RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
					OnDisplayNameChanged(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public virtual bool DisplayNameSpecified
		{
			// A display name equal to Name is not written, since the fallback would give the same
			// text.
			get
			{
				if (!string.IsNullOrEmpty(_displayName))
				{
					return _displayName != base.Name;
				}
				return false;
			}
			set
			{
			}
		}

		public event RuleRepositoryDefDataTypeChangedHandler DataTypeChanged
		{
			add
			{
				_dataTypeChanged += value;
			}
			remove
			{
				_dataTypeChanged -= value;
			}
		}

		protected virtual void OnDataTypeChanged(RuleRepositoryDataTypeChangedEventArgs e)
		{
			_dataTypeChanged?.Invoke(this, e);
		}

		public event RuleRepositoryDefChangeEventHandler DisplayNameChanged
		{
			add
			{
				_displayNameChanged += value;
			}
			remove
			{
				_displayNameChanged -= value;
			}
		}

		/// <summary>
		/// Order: direct subscribers first, then PropertyChanged, then the rule application, if
		/// this field is attached to one.
		/// </summary>
		protected virtual void OnDisplayNameChanged(RuleRepositoryDefChangeEventArgs e)
		{
			_displayNameChanged?.Invoke(this, e);
			OnPropertyChanged("DisplayName");
			GetRuleApp()?.OnDefDisplayNameChanged(e);
		}

		/// <summary>
		/// Only Complex fields may hold nested child fields; CheckForValidationErrors reports
		/// children under any other type.
		/// </summary>
		[XmlIgnore]
		public override bool SupportsChildNodes => DataType == DataType.Complex;

		[XmlIgnore]
		public override bool IsTestableNode => true;

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				if (Parent == null)
				{
					throw new RuleException("Parent has not been set for '" + base.Name + "'");
				}
				if (Parent is EntityDef entityDef)
				{
					return entityDef.Fields;
				}
				if (Parent is FieldDef fieldDef)
				{
					return fieldDef.Fields;
				}
				if (Parent is RuleSetDef ruleSetDef)
				{
					return ruleSetDef.Parameters;
				}
				throw new RuleRepositoryEnumCodeException(RuleRepositoryErrorCode.InternalError, "Unsupported parent type for " + GetType().Name + ": " + Parent.GetType().Name);
			}
		}

		/// <summary>
		/// Maps a member type to the matching child collection and throws for any other type. Each
		/// branch reads a lazy property, so the collection is created if it did not exist yet.
		/// </summary>
		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(FieldDef), collectionMemberType) || ReflectionUtils.IsOrIsSubclassOf(typeof(IFieldOrParameterDef), collectionMemberType))
			{
				return Fields;
			}
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef), collectionMemberType) || ReflectionUtils.IsOrIsSubclassOf(typeof(IRuleElementDef), collectionMemberType))
			{
				return RuleElements;
			}
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(ClassificationDef), collectionMemberType))
			{
				return Classifications;
			}
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(FieldConstraintDef), collectionMemberType))
			{
				return Constraints;
			}
			throw new RuleRepositoryEnumCodeException(RuleRepositoryErrorCode.InternalError, "Unsupported type: " + collectionMemberType.Name);
		}

		/// <summary>
		/// Vocabulary children come first when a vocabulary exists. Reading the other four
		/// properties creates them if needed, so callers always get non-null collections.
		/// </summary>
		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			if (Vocabulary != null)
			{
				return new RuleRepositoryDefCollection[5]
				{
					Vocabulary.GetAllChildren(),
					Fields,
					Classifications,
					Constraints,
					RuleElements
				};
			}
			return new RuleRepositoryDefCollection[4] { Fields, Classifications, Constraints, RuleElements };
		}

		/// <summary>
		/// Same order of checks as FieldDefType: collection before calculation before plain field.
		/// </summary>
		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get
			{
				if (IsCollection)
				{
					return "Collection";
				}
				if (IsCalculated)
				{
					return "Calculation";
				}
				return "Field";
			}
		}

		/// <summary>
		/// Returns the first implicit cascaded reference on the linked entity whose ParentId is
		/// this field's containing entity. It returns null for non-entity fields and for a missing
		/// rule application, containing entity or linked entity.
		/// </summary>
		public CascadedReferenceDef GetImplicitCascade()
		{
			if (DataType != DataType.Entity || string.IsNullOrEmpty(DataTypeEntityName))
			{
				return null;
			}
			RuleApplicationDef ruleApp = GetRuleApp();
			EntityDef entity = ThisEntity;
			if (ruleApp == null || entity == null)
			{
				return null;
			}
			EntityDef linkedEntity = ruleApp.Entities[DataTypeEntityName];
			if (linkedEntity == null)
			{
				return null;
			}
			foreach (CascadedReferenceDef cascadedReferenceDef in linkedEntity.CascadedReferences)
			{
				if (cascadedReferenceDef.IsImplicit && cascadedReferenceDef.ParentId == entity.Guid)
				{
					return cascadedReferenceDef;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds this field's problems to errors without stopping at the first. Beyond the name
		/// check it covers calculated fields without a formula, entity references and their schema
		/// rules, the "#" form of date defaults, children under non-Complex types, value lists set
		/// by an external schema, and default values on bound non-nullable members.
		/// </summary>
		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_BlankOrInvalidName(this, base.Name, IsCollection, errors);
			if (IsCalculated)
			{
				// Calc is non-null here because IsCalculated is true, so the formula text is
				// always present to trim.
				if (Calc.FormulaText.Trim() == string.Empty)
				{
					errors.Add(RepositoryValidationErrors.CalculationIsRequired(this));
				}
				Calc.CheckForValidationErrors(errors);
			}
			if (IsCollection && IsAnEntityDataType && (CollectionMemberName == null || CollectionMemberName.Trim() == string.Empty))
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "CollectionMemberName is required for Entity Collection."));
			}
			if (IsAnEntityDataType)
			{
				if (DataTypeEntityName == null || DataTypeEntityName.Trim() == string.Empty)
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "DataTypeEntityName is required for Entity type."));
				}
				else if ((ThisEntity != null && ThisEntity.ExternalSchemaEntityDef == null) || ThisRuleSet != null)
				{
					if (ThisRuleApp != null)
					{
						EntityDef entity = ThisRuleApp.Entities[DataTypeEntityName];
						if (entity == null)
						{
							string sMsgEntityXRefError = "Entity \"" + DataTypeEntityName + "\" referenced by " + AuthoringElementPath + " does not exist";
							errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, sMsgEntityXRefError));
						}
						else if (StateLocation == StateLocation.EntityState && entity.ExternalSchemaEntityDef != null)
						{
							errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Entity state cross-schema reference not allowed from " + AuthoringElementPath + " to type '" + DataTypeEntityName + "'"));
						}
					}
				}
			}
			else if (IsDateOrDateTimeType)
			{
				// A date default must be wrapped in "#" at both ends; one with the marker only at
				// the start is reported.
				if (!string.IsNullOrEmpty(DefaultValue) && (!DefaultValue.StartsWith("#") || !DefaultValue.EndsWith("#")))
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "The default value for date fields must start and end with a hash character (#)."));
				}
			}
			if (Fields.Count > 0 && DataType != DataType.Complex)
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Child Elements are allowed only under complex fields and collections."));
			}
			if (_valueList != null)
			{
				ValueList.CheckForValidationErrors(errors);
			}
			else
			{
				// With no value list set, the external schema may still name one for this field.
				// That is reported as an error unless the owning schema end point turns off
				// binding enumeration fields to value lists; if no end point is found, the error
				// is reported.
				string schemaOriginatedValueList = ExternalSchemaFieldDef?.GetSchemaOriginatedValueListIfAnyName();
				if (schemaOriginatedValueList != null)
				{
					bool bindEnumerationFieldsToValueLists = true;
					if (ExternalSchemaFieldDef.GetEntity(throwIfNullReturn: false) is EntityDefInfo entityDefInfo && entityDefInfo.Parent is ISchemaEndPoint schemaEndPoint)
					{
						bindEnumerationFieldsToValueLists = schemaEndPoint.BindEnumerationFieldsToValueLists;
					}
					if (bindEnumerationFieldsToValueLists)
					{
						errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "External schema dictates valuelist '" + schemaOriginatedValueList + "' - manually set a value list or re-apply external schema to resolve."));
					}
				}
			}
			if (!CanSetDefaultValue())
			{
				errors.Add(RepositoryValidationErrors.InvalidAssemblyboundPrimitiveFieldDefaultValueUsage(this));
			}
		}

		/// <summary>
		/// False only when a default is set on an entity-state primitive field whose entity is
		/// bound to a type that has a non-nullable field or property aliased to this field's name.
		/// In every other case a default is allowed.
		/// </summary>
		internal bool CanSetDefaultValue()
		{
			if (DefaultValue != null && StateLocation == StateLocation.EntityState && DataType.IsPrimitive())
			{
				EntityDef entity = ThisEntity;
				if (entity?.BoundEntityTypeInfo != null)
				{
					if (entity.BoundEntityTypeInfo.Fields.Any((field) => field.Alias == Name && !field.IsNullableType) || entity.BoundEntityTypeInfo.Properties.Any((property) => property.Alias == Name && !property.IsNullableType))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Resolves a dotted path given as segments, starting at startIndex. A segment naming this
		/// field is consumed, and this field is returned if it was the last. The search then goes
		/// on to the linked entity, Complex children, rule elements and the parent's resolver. The
		/// rule application is tried only when startIndex is still 0. With ["Lines(2)","Qty"] on
		/// field Lines, "Lines" is consumed and Fields["Qty"] resolves index 1 to itself.
		/// </summary>
		RuleRepositoryDefBase INameResolver.FindDef(string[] names, int startIndex)
		{
			if (names == null || names.Length == 0 || startIndex >= names.Length)
			{
				return null;
			}
			string name = RemoveIndexersRegex.Replace(names[startIndex], string.Empty);
			if (string.Equals(name, Name, StringComparison.Ordinal))
			{
				if (startIndex == names.Length - 1)
				{
					return this;
				}
				startIndex++;
				name = RemoveIndexersRegex.Replace(names[startIndex], string.Empty);
			}
			RuleApplicationDef ruleApp = null;
			EntityDef entity;
			if (DataType == DataType.Entity)
			{
				ruleApp = ThisRuleApp;
				entity = ruleApp?.Entities[DataTypeEntityName];
				if (entity != null)
				{
					return ((INameResolver)entity).FindDef(names, startIndex);
				}
			}
			if (DataType == DataType.Complex && Fields[name] is FieldDef fieldDef)
			{
				return ((INameResolver)fieldDef).FindDef(names, startIndex);
			}
			if (RuleElements[name] is RuleElementDef ruleElement)
			{
				return ((INameResolver)ruleElement).FindDef(names, startIndex);
			}
			// The parent gets the same startIndex, so a segment that is not found below this field
			// is retried from the containing scope.
			RuleRepositoryDefBase def = Parent?.GetNameResolver()?.FindDef(names, startIndex);
			if (def != null)
			{
				return def;
			}
			if (startIndex != 0)
			{
				return null;
			}
			// Reuses the rule application fetched in the Entity branch when there was one;
			// otherwise it looks it up again.
			INameResolver resolver = (INameResolver)ruleApp ?? ThisRuleApp;
			return resolver?.FindDef(names, startIndex);
		}

		/// <summary>
		/// Any classification counts at once. Otherwise the rule tree under this field, including
		/// inactive rules, is visited, and returning false from the callback stops the visit at the
		/// first LanguageRuleDef.
		/// </summary>
		public bool HasLanguageRules
		{
			get
			{
				if (Classifications.Count != 0)
				{
					return true;
				}
				RuleVisitor ruleVisitor = new RuleVisitor(this, includeEntityRuleSets: true, includeFieldRuleSets: true, includeCollectionRuleSets: true, includeComplexRuleSets: true, includeIndependentRuleSets: false, includeExplicit: true, includeAuto: true, excludeInactive: false, excludeEntityChildFields: true);
				bool found = false;
				ruleVisitor.Visit(delegate(RuleElementDef rule)
				{
					if (rule is LanguageRuleDef)
					{
						found = true;
						return false;
					}
					return true;
				});
				return found;
			}
		}

		/// <summary>
		/// Compares only this field's own settings. Both sides are shallow-cloned, and on the
		/// clones the parent, security permissions, child fields, rule elements and vocabulary are
		/// blanked, so changes further down do not count. Content strings are compared with or
		/// without security data as forSecurity asks.
		/// </summary>
		protected internal override bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
		{
			FieldDef thisCopy = (FieldDef)MemberwiseClone();
			FieldDef otherCopy = (FieldDef)((FieldDef)editedDef).MemberwiseClone();
			thisCopy.SetParent(null);
			otherCopy.SetParent(null);
			thisCopy.SecurityPermissions = EmptySecurityPermissionCollection;
			otherCopy.SecurityPermissions = EmptySecurityPermissionCollection;
			thisCopy._fields = EmptyFieldDefCollection;
			otherCopy._fields = EmptyFieldDefCollection;
			thisCopy._ruleElements = EmptyRuleElementDefCollection;
			otherCopy._ruleElements = EmptyRuleElementDefCollection;
			thisCopy._vocabulary = null;
			otherCopy._vocabulary = null;
			return thisCopy.GetContentStringCode(forSecurity) != otherCopy.GetContentStringCode(forSecurity);
		}

		/// <summary>
		/// Compares a fixed set of properties and adds a message for each one that differs, without
		/// stopping at the first. Formulas are compared only when both sides are calculated, since
		/// Calc is null otherwise.
		/// </summary>
		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool foundDifference = false;
			FieldDef otherField = (FieldDef)editedDef;
			if (DisplayName != otherField.DisplayName)
			{
				foundDifference = true;
				AddStandardChangeMessage(messages, "display name", DisplayName, otherField.DisplayName);
			}
			if (DataType != otherField.DataType)
			{
				foundDifference = true;
				AddStandardChangeMessage(messages, "data type", DataType.ToString(), otherField.DataType.ToString());
			}
			if (DataTypeEntityName != otherField.DataTypeEntityName)
			{
				foundDifference = true;
				AddStandardChangeMessage(messages, "entity type", DataTypeEntityName, otherField.DataTypeEntityName);
			}
			if (UseDefaultValue != otherField.UseDefaultValue)
			{
				foundDifference = true;
				AddStandardChangeMessage(messages, "use default value", UseDefaultValue.ToString(), otherField.UseDefaultValue.ToString());
			}
			if (DefaultValue != otherField.DefaultValue)
			{
				foundDifference = true;
				AddStandardChangeMessage(messages, "default value", DefaultValue, otherField.DefaultValue);
			}
			if (Calc != null && otherField.Calc != null && Calc.FormulaText != otherField.Calc.FormulaText)
			{
				foundDifference = true;
				AddStandardChangeMessage(messages, "calculation", Calc.FormulaText, otherField.Calc.FormulaText);
			}
			if (DisplayDuringTesting != otherField.DisplayDuringTesting)
			{
				foundDifference = true;
				AddStandardChangeMessage(messages, "display during testing", DisplayDuringTesting.ToString(), otherField.DisplayDuringTesting.ToString());
			}
			return foundDifference;
		}

		public CascadedReferenceDefCollection CascadedReferences
		{
			// First access creates the collection and raises
			// PropertyChanged("CascadedReferences"), so a read can notify listeners.
			get
			{
				if (_cascadedReferences != null)
				{
					return _cascadedReferences;
				}
				_cascadedReferences = new CascadedReferenceDefCollection(this);
				OnPropertyChanged("CascadedReferences");
				return _cascadedReferences;
			}
			set
			{
				_cascadedReferences = value;
				if (_cascadedReferences != null)
				{
					_cascadedReferences._itemParent = this;
				}
				OnPropertyChanged("CascadedReferences");
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CascadedReferencesSpecified
		{
			get
			{
				if (_cascadedReferences != null)
				{
					return _cascadedReferences.Count != 0;
				}
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// Removes the linked entity's implicit cascade back to this field's entity. If
		/// GetFieldsThatReferenceThis reports any field other than this one, the cascade is kept.
		/// The method acts whenever an entity name is set, whatever the DataType, and then repeats
		/// for every child field.
		/// </summary>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public void ClearInferredImplicitCascades()
		{
			if (!string.IsNullOrEmpty(DataTypeEntityName))
			{
				RuleApplicationDef ruleApp = GetRuleApp();
				if (ruleApp != null)
				{
					EntityDef parentEntity = ThisEntity;
					EntityDef linkedEntity = ruleApp.Entities[DataTypeEntityName];
					bool canRemoveImplicitCascade = true;
					if (linkedEntity != null && parentEntity != null)
					{
						CascadedReferenceDef implicitCascade = linkedEntity.CascadedReferences.GetImplicitCascade();
						if (implicitCascade != null && implicitCascade.ParentId == parentEntity.Guid)
						{
							if (linkedEntity.GetFieldsThatReferenceThis(parentEntity).Any((FieldDef field) => field.Guid != Guid))
							{
								canRemoveImplicitCascade = false;
							}
							if (canRemoveImplicitCascade)
							{
								linkedEntity.CascadedReferences.Remove(implicitCascade);
							}
						}
					}
				}
			}
			foreach (FieldDef field in Fields)
			{
				field.ClearInferredImplicitCascades();
			}
		}

		/// <summary>
		/// Makes a fresh stack for each cascaded reference and returns the first non-null result
		/// from the recursive helper, or null.
		/// </summary>
		public FieldDef CheckForCircularReference()
		{
			FieldDef def = null;
			for (int n = 0; n < CascadedReferences.Count; n++)
			{
				Stack<object> cascadeStack = new Stack<object>();
				def = CheckForExplicitCircularRecurse(cascadeStack);
				if (def != null)
				{
					break;
				}
			}
			return def;
		}

		internal FieldDef CheckForExplicitCircularRecurse(Stack<object> cascadeStack)
		{
			return null;
		}

		/// <summary>
		/// Created on first read; the setter points the new collection's _itemParent at this field.
		/// </summary>
		public RuleElementDefCollection RuleElements
		{
			get
			{
				return _ruleElements ?? (_ruleElements = new RuleElementDefCollection(this));
			}
			set
			{
				_ruleElements = value;
				if (_ruleElements != null)
				{
					_ruleElements._itemParent = this;
				}
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool RuleElementsSpecified
		{
			get
			{
				if (_ruleElements != null)
				{
					return _ruleElements.Count != 0;
				}
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// Created on first read with this field as its root.
		/// </summary>
		[XmlIgnore]
		[Obsolete("Deprecated, instead use methods on FieldDef")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleSetRootDef RuleSetsRoot
		{
			get
			{
				return _ruleSetsRootDef ?? (_ruleSetsRootDef = new RuleSetRootDef(this));
			}
			set
			{
				_ruleSetsRootDef = value;
				_ruleSetsRootDef.SetParent(this);
			}
		}

		/// <summary>
		/// Builds a dotted path from the nearest entity or rule-set ancestor down to this field,
		/// without that ancestor. For Invoice, then Lines, then Qty, the result is "Lines.Qty".
		/// Each step inserts "." and then the parent's name at index 0, so ancestors end up in
		/// front.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetFullContextPath()
		{
			StringBuilder path = new StringBuilder(base.Name);
			RuleRepositoryDefBase next = Parent;
			while (next != null && !(next is EntityDef) && !(next is RuleSetDef))
			{
				path.Insert(0, '.');
				path.Insert(0, next.Name);
				next = next.Parent;
			}
			return path.ToString();
		}

		/// <summary>
		/// ORs match flags together. Formula and display name are lower-cased before IndexOf, but
		/// searchText is used as given. The formula is searched only when the field is calculated.
		/// With recursion on, every child collection, including vocabulary children, adds its own
		/// flags.
		/// </summary>
		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext retVal = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions && IsCalculated && Calc.FormulaText.ToLower().IndexOf(searchText) > -1)
			{
				retVal |= RuleTextSearchContext.Expressions;
			}
			if ((searchMode & RuleTextSearchContext.DisplayName) == RuleTextSearchContext.DisplayName && DisplayName.ToLower().IndexOf(searchText) > -1)
			{
				retVal |= RuleTextSearchContext.DisplayName;
			}
			if (recurseIntoChildren)
			{
				foreach (RuleRepositoryDefCollection coll in GetAllChildCollections())
					foreach (RuleRepositoryDefBase child in coll)
						retVal |= child.ContainsText(searchMode, searchText, true);
			}
			return retVal;
		}

		/// <summary>
		/// Detaches the value list from this field before base disposal runs.
		/// </summary>
		protected override void disposeOverride(bool Disposing)
		{
			ValueList?.SetParent(null);
			base.disposeOverride(Disposing);
		}

		public VocabularyDef Vocabulary
		{
			get
			{
				return _vocabulary;
			}
			set
			{
				// Parent is set to null and then to this field, so the vocabulary drops any
				// earlier owner first; assigning null leaves the old vocabulary's parent as it
				// was.
				_vocabulary = value;
				if (_vocabulary != null)
				{
					_vocabulary.SetParent(null);
					_vocabulary.SetParent(this);
				}
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool VocabularySpecified
		{
			get
			{
				if (_vocabulary != null)
				{
					return !_vocabulary.IsEmpty;
				}
				return false;
			}
			set
			{
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obfuscation]
		public override CatalogState CatalogState
		{
			// A field added locally keeps Added; any other state defers to the rule application's
			// schema catalog state.
			get
			{
				if (base.CatalogState != CatalogState.Added)
				{
					return ThisRuleApp.SchemaCatalogState;
				}
				return CatalogState.Added;
			}
			set
			{
				base.CatalogState = value;
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override CatalogSharingState CatalogSharingState
		{
			// Always mirrors the rule application's schema sharing state; assignments are ignored.
			get
			{
				return ThisRuleApp.SchemaCatalogSharingState;
			}
			set
			{
			}
		}

		/// <summary>
		/// Actions directly under this field are dropped before the shared recursion gathers
		/// everything else.
		/// </summary>
		public RuleElementDef[] GetAllRuleElements()
		{
			List<RuleElementDef> foundElements = new List<RuleElementDef>();
			EntityDef.GetAllRuleElementsRecurse(RuleElements.Where((RuleElementDef ruleElement) => ruleElement.RuleElementType != RuleElementType.Action), foundElements);
			return foundElements.ToArray();
		}

		public RuleSetDef[] GetAllRuleSets()
		{
			return GetAllRuleElements().OfType<RuleSetDef>().ToArray();
		}

		/// <summary>
		/// First rule set with exactly this name (ordinal), or null.
		/// </summary>
		public RuleSetDef GetRuleSet(string ruleSetName)
		{
			return GetAllRuleSets().FirstOrDefault((RuleSetDef ruleSet) => string.Equals(ruleSet.Name, ruleSetName, StringComparison.Ordinal));
		}

		/// <summary>
		/// Each classification is passed to the action in collection order.
		/// </summary>
		void IContainsIHaveHintTables.VisitIHaveHintTables(Action<IHaveHintTable> action)
		{
			foreach (IHaveHintTable classification in Classifications)
			{
				action(classification);
			}
		}

		public bool HasDefaultValue => DefaultValue != null;

		RuleRepositoryDefCollection IFieldOrParameterDef.Fields => Fields;

		internal virtual string ToDebuggerDisplay()
		{
			return "FieldDef: " + base.Name;
		}

		internal override void InitAfterPaste(bool isCopy)
		{
			if (isCopy)
			{
				RuleElements.Clear();
				Vocabulary = null;
			}
			if (!IsCollection)
			{
				foreach (FieldConstraintDef item in Constraints)
				{
					item.SetParent(null);
					item.SetParent(this);
				}
				foreach (ClassificationDef classification in Classifications)
				{
					classification.SetParent(null);
					classification.SetParent(this);
				}
				if (!IsCalculated && CustomXmlName.Length > 0)
				{
					Match regexMatch = new Regex("@").Match(CustomXmlName);
					if (regexMatch.Success)
					{
						CustomXmlName = regexMatch.Result("@" + DisplayName);
					}
				}
			}
		}
	}
}
