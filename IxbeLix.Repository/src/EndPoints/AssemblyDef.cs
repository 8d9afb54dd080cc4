using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Configuration;

namespace IxbeLix.Repository.EndPoints
{
/// <summary>
/// An end point on a .NET assembly: either a schema end point, whose classes become entities,
/// or a function library, whose static methods can be called from rules. The classes of the
/// assembly are described by <see cref="ClassInfos"/>.
/// </summary>
[Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
public class AssemblyDef : EndPointDef, ISchemaEndPoint, ISchemaEndPointInternal
{
    /// <summary>
    /// The serializer used for the entities of a schema end point unless the assembly names one.
    /// </summary>
    public static readonly string SerializerFullNameDefault = typeof(XmlSerializer).FullName;

    private string _assemblyName = string.Empty;
    private string _serializerFullName = SerializerFullNameDefault;
    private string _lastImportedFileName;
    private bool _schemaIsActivated;
    private bool _allowGetXmlWithDupInstances;
    private bool _supportsSetSerializer = true;
    private bool _supportsSetAssembly = true;
    private bool _supportsSetRuleWriteAll = true;
    private bool _ruleWriteAllImportOnly = true;
    private bool _isProxySchema;
    private bool _isXsdDerived;
    private ClassInfoCollection _classInfos;
    private EntityDefsInfo _entityDefsInfo;
    private List<Guid> _originDefIDs = new List<Guid>();
    private List<string> _requestedClasses = new List<string>();

    #region Constructors

    public AssemblyDef() { }

    public AssemblyDef(string name) : base(name) { }

    public AssemblyDef(string name, bool schemaIsActivated) : base(name)
    {
        _schemaIsActivated = schemaIsActivated;
    }

    #endregion

    #region EndPointDef

    public override EndPointType EndPointType
    {
        get { return EndPointType.Assembly; }
    }

    public override bool SupportsOverrideString
    {
        get { return false; }
    }

    [XmlIgnore]
    public override string EndPointDescription
    {
        get { return _assemblyName; }
    }

    #endregion

    #region Properties

    /// <summary>
    /// The name of the assembly, without version or extension.
    /// </summary>
    [ModelProperty]
    public string AssemblyName
    {
        get { return _assemblyName; }
        set { _assemblyName = value; }
    }

    /// <summary>
    /// The full type name of the serializer used for the entities of the assembly.
    /// </summary>
    [ModelProperty]
    public string SerializerFullName
    {
        get { return _serializerFullName; }
        set { _serializerFullName = value; }
    }

    /// <summary>
    /// The path of the assembly file last imported.
    /// </summary>
    public string LastImportedFileName
    {
        get { return _lastImportedFileName; }
        set { _lastImportedFileName = value; }
    }

    /// <summary>
    /// Gets or sets whether the end point is a schema end point (true) or a function library
    /// (false).
    /// </summary>
    public bool SchemaIsActivated
    {
        get { return _schemaIsActivated; }
        set { _schemaIsActivated = value; }
    }

    public bool AllowGetXmlWithDupInstances
    {
        get { return _allowGetXmlWithDupInstances; }
        set { _allowGetXmlWithDupInstances = value; }
    }

    /// <summary>
    /// Gets or sets whether the serializer can be chosen; false when the assembly names it.
    /// </summary>
    public bool SupportsSetSerializer
    {
        get { return _supportsSetSerializer; }
        set { _supportsSetSerializer = value; }
    }

    /// <summary>
    /// Gets or sets whether the assembly can be chosen; false for generated proxy schemas.
    /// </summary>
    public bool SupportsSetAssembly
    {
        get { return _supportsSetAssembly; }
        set { _supportsSetAssembly = value; }
    }

    /// <summary>
    /// Gets or sets whether the rule write setting can be chosen; false when the assembly sets it.
    /// </summary>
    public bool SupportsSetRuleWriteAll
    {
        get { return _supportsSetRuleWriteAll; }
        set { _supportsSetRuleWriteAll = value; }
    }

    /// <summary>
    /// The rule write setting found when the assembly was last imported.
    /// </summary>
    public bool RuleWriteAllImportOnly
    {
        get { return _ruleWriteAllImportOnly; }
        set { _ruleWriteAllImportOnly = value; }
    }

    /// <summary>
    /// Gets or sets whether the assembly is a proxy generated for a web service.
    /// </summary>
    public bool IsProxySchema
    {
        get { return _isProxySchema; }
        set { _isProxySchema = value; }
    }

    /// <summary>
    /// Gets or sets whether the classes of the assembly were generated from an XML schema.
    /// </summary>
    public bool IsXsdDerived
    {
        get { return _isXsdDerived; }
        set { _isXsdDerived = value; }
    }

    /// <summary>
    /// The guids of the definitions (e.g. web services) the end point was made for.
    /// </summary>
    public List<Guid> OriginDefIDs
    {
        get { return _originDefIDs; }
        set { _originDefIDs = value ?? new List<Guid>(); }
    }

    [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
    public bool OriginDefIDsSpecified
    {
        get { return _originDefIDs != null && _originDefIDs.Count > 0; }
        set { }
    }

    /// <summary>
    /// The full names of the classes to import; all classes when empty.
    /// </summary>
    public List<string> RequestedClasses
    {
        get { return _requestedClasses; }
        set { _requestedClasses = value ?? new List<string>(); }
    }

    /// <summary>
    /// The classes of the assembly. Setting them recalculates the entity infos derived from them.
    /// </summary>
    public ClassInfoCollection ClassInfos
    {
        get { return _classInfos ?? (_classInfos = new ClassInfoCollection()); }
        set
        {
            _classInfos = value;
            SetEntityDefInfosFromClassInfos();
        }
    }

    public bool BindEnumerationFieldsToValueLists { get; set; }

    public bool CreateConstraintsForEnumerationFields { get; set; }

    [ModelProperty]
    public EntityDefsInfo EntityDefsInfo
    {
        get
        {
            if (_entityDefsInfo == null)
            {
                _entityDefsInfo = new EntityDefsInfo();
                _entityDefsInfo.Parent = this;
            }
            return _entityDefsInfo;
        }
        set
        {
            _entityDefsInfo = value;
            if (value != null)
                value.Parent = this;
        }
    }

    /// <summary>
    /// The import and synchronization dates of the end point.
    /// </summary>
    [XmlIgnore]
    public EntityDefsInfo LastImportInfo
    {
        get { return EntityDefsInfo; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns the directory where end point assemblies are looked for.
    /// </summary>
    public static string GetDefaultEndPointAssembliesDir()
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RepositoryConfig.EndPointAssemblyPath);
    }

    /// <summary>
    /// Returns the names of the assemblies the included classes come from.
    /// </summary>
    internal IEnumerable<string> GetReferencedAssemblyNames()
    {
        var names = new List<string>();
        if (!string.IsNullOrWhiteSpace(_assemblyName))
            names.Add(_assemblyName);

        foreach (ClassInfo classInfo in ClassInfos)
        {
            if ((classInfo.IsEntity || classInfo.IsFunctionLibrary) && !string.IsNullOrWhiteSpace(classInfo.AssemblyName)
                && !names.Contains(classInfo.AssemblyName, StringComparer.OrdinalIgnoreCase))
            {
                names.Add(classInfo.AssemblyName);
            }
        }
        return names;
    }

    /// <summary>
    /// Describes each class as an entity info, selected when the class is an entity: its included
    /// fields and properties become fields named by their alias, a member of a class type becomes
    /// an entity field (a collection for a collection type) of the entity named by that class's alias,
    /// a collection of plain values a complex collection with a Value field, as the XSD import makes
    /// it. The names of an enum restrict the values as an XSD enumeration does.
    /// </summary>
    private void SetEntityDefInfosFromClassInfos()
    {
        EntityDefsInfo.EntityDefInfos.Clear();
        foreach (ClassInfo classInfo in ClassInfos)
        {
            var entityInfo = new EntityDefInfo(classInfo.Alias, classInfo.FullName, null, classInfo.IsEntity);
            var members = new StateCollection(classInfo.Fields);
            members.AddRange(classInfo.Properties);
            foreach (StateBase member in members)
            {
                DataType dataType = ClassInfo.GetDataType(member);
                var fieldInfo = new FieldDefInfo(entityInfo.Name, member.Alias, dataType, member.Name);
                fieldInfo.IsSelected = member.Include;
                fieldInfo.IsCollection = member.IsCollectionType();
                fieldInfo.ReadOnly = member is ClassPropertyInfo && ((ClassPropertyInfo)member).IsReadOnly;
                if (dataType == DataType.Entity)
                {
                    ClassInfo memberClass = ClassInfos.GetByFullName(member.ElementTypeName);
                    fieldInfo.DataTypeEntityName = memberClass == null ? member.ElementTypeName : memberClass.Alias;
                }
                FieldDefInfo valueInfo = fieldInfo;
                if (fieldInfo.IsCollection && dataType != DataType.Entity)
                {
                    valueInfo = new FieldDefInfo(entityInfo.Name, "Value", dataType, "ValueFieldReservedMappedName");
                    fieldInfo.DataType = DataType.Complex;
                    fieldInfo.Fields.Add(valueInfo);
                }
                if (member.EnumNames != null)
                    valueInfo.Restrictions = member.EnumNames.Select(name => new RestrictionInfo(typeof(XmlSchemaEnumerationFacet).Name, name)).ToArray();
                entityInfo.Fields.Add(fieldInfo);
            }
            EntityDefsInfo.EntityDefInfos.Add(entityInfo);
        }
    }

    public override RuleRepositoryDefCollection[] GetAllChildCollections()
    {
        return new RuleRepositoryDefCollection[] { EntityDefsInfo.EntityDefInfos };
    }

    #endregion

    #region ISchemaEndPoint

    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ISchemaEndPoint.SupportCircularReferences
    {
        get { return true; }
    }

    void ISchemaEndPointInternal.OnDefRenaming(RuleRepositoryDefRenameEventArgs e)
    {
        XmlSchemaDef.EntityDefInfoOnDefRenaming(this, EntityDefsInfo, e);
    }

    ISchemaCache ISchemaEndPointInternal.BuildSchemaCache(ISchemaEndPointInternal endPointOverride)
    {
        return new MemberInfoCache();
    }

    #endregion

    #region Nested types

    /// <summary>
    /// A cache of the members of the classes of a schema end point, looked up by type and member
    /// name.
    /// </summary>
    internal class MemberInfoCache : ISchemaCache
    {
        private readonly Dictionary<string, MemberInfo> _members = new Dictionary<string, MemberInfo>(StringComparer.Ordinal);

        /// <summary>
        /// Returns the cached member, or looks it up on the type and caches it; null when the type
        /// has no public member of that name.
        /// </summary>
        public MemberInfo GetMember(Type type, string memberName)
        {
            string key = type.FullName + "." + memberName;
            MemberInfo member;
            lock (_members)
            {
                if (!_members.TryGetValue(key, out member))
                {
                    member = type.GetMember(memberName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault();
                    _members.Add(key, member);
                }
            }
            return member;
        }
    }

    /// <summary>
    /// Base class of the descriptions of classes and their members.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public abstract class InfoBase
    {
        /// <summary>
        /// Whether members marked with XmlIgnore are offered when an assembly is imported.
        /// </summary>
        public static bool XmlIgnoreAvailableDefault = true;

        private string _name;
        private string _alias;
        private bool _available = true;

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The name used in rules; the name when no alias is set.
        /// </summary>
        [XmlAttribute]
        public string Alias
        {
            get { return string.IsNullOrEmpty(_alias) ? _name : _alias; }
            set { _alias = value; }
        }

        /// <summary>
        /// Gets whether an alias other than the name is set (and so is written out).
        /// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
        public bool AliasSpecified
        {
            get { return !string.IsNullOrEmpty(_alias) && _alias != _name; }
            set { }
        }

        /// <summary>
        /// Gets or sets whether the item was found in the assembly when it was last imported.
        /// </summary>
        [XmlIgnore]
        public bool Available
        {
            get { return _available; }
            set { _available = value; }
        }

        public override string ToString()
        {
            return Alias;
        }
    }

    /// <summary>
    /// Base class of the descriptions of members that have a type.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public abstract class InfoWithTypeBase : InfoBase
    {
        private string _typeName;
        private string _fullTypeName;
        private string _fullDisplayTypeName;
        private string _assemblyName;
        private string _collectionMemberTypeName;
        private bool _isTypeEnum;
        private string[] _enumNames;

        /// <summary>
        /// The name of the type, e.g. "Int32".
        /// </summary>
        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        /// <summary>
        /// The full name of the type, e.g. "System.Int32".
        /// </summary>
        public string FullTypeName
        {
            get { return _fullTypeName; }
            set { _fullTypeName = value; }
        }

        /// <summary>
        /// The type as written in C#, e.g. "List&lt;Order&gt;"; only kept when it differs from the full
        /// type name.
        /// </summary>
        public string FullDisplayTypeName
        {
            get { return string.IsNullOrEmpty(_fullDisplayTypeName) ? _fullTypeName : _fullDisplayTypeName; }
            set { _fullDisplayTypeName = value; }
        }

        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
        public bool FullDisplayTypeNameSpecified
        {
            get { return !string.IsNullOrEmpty(_fullDisplayTypeName) && _fullDisplayTypeName != _fullTypeName; }
            set { }
        }

        /// <summary>
        /// The name of the assembly the type comes from.
        /// </summary>
        public string AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        /// <summary>
        /// The full name of the member type of a collection type; empty for other types.
        /// </summary>
        public string CollectionMemberTypeName
        {
            get { return _collectionMemberTypeName; }
            set { _collectionMemberTypeName = value; }
        }

        /// <summary>
        /// Gets or sets whether the type (or the member type of a collection) is an enum.
        /// </summary>
        public bool IsTypeEnum
        {
            get { return _isTypeEnum; }
            set { _isTypeEnum = value; }
        }

        /// <summary>
        /// The names of the values of the enum (or of the member type of a collection); null for other types.
        /// </summary>
        public string[] EnumNames
        {
            get { return _enumNames; }
            set { _enumNames = value; }
        }

        /// <summary>
        /// Gets whether the type is a collection type.
        /// </summary>
        public bool IsCollectionType()
        {
            return !string.IsNullOrEmpty(_collectionMemberTypeName);
        }

        /// <summary>
        /// The type that is mapped: the member type of a collection, else the type.
        /// </summary>
        [XmlIgnore]
        public string ElementTypeName
        {
            get { return IsCollectionType() ? _collectionMemberTypeName : _fullTypeName; }
        }

        /// <summary>
        /// Gets whether the type (or the member type of a collection) is a class that maps to an
        /// entity rather than to a primitive.
        /// </summary>
        [XmlIgnore]
        public bool IsDataEntityType
        {
            get
            {
                string elementTypeName = ElementTypeName;
                return !_isTypeEnum && !string.IsNullOrEmpty(elementTypeName) && !IsPrimitiveTypeName(elementTypeName);
            }
        }

        /// <summary>
        /// Gets whether a value of the type can be null: true for reference types, collections
        /// and Nullable&lt;T&gt;, false for enums and the other value types.
        /// </summary>
        [XmlIgnore]
        public bool IsNullableType
        {
            get
            {
                if (IsCollectionType() || string.IsNullOrEmpty(_fullTypeName))
                    return true;
                if (_fullTypeName.StartsWith("System.Nullable`1", StringComparison.Ordinal))
                    return true;
                return !_isTypeEnum && !_valueTypeNames.Contains(_fullTypeName);
            }
        }

        /// <summary>
        /// Fills the type settings from a type.
        /// </summary>
        protected void SetType(Type type)
        {
            Type elementType = GetCollectionMemberType(type);
            _typeName = type.Name;
            _fullTypeName = type.FullName ?? type.Name;
            _fullDisplayTypeName = GetDisplayName(type);
            _assemblyName = type.Assembly.GetName().Name;
            _collectionMemberTypeName = elementType == null ? null : elementType.FullName;
            Type enumCandidate = elementType ?? type;
            enumCandidate = Nullable.GetUnderlyingType(enumCandidate) ?? enumCandidate;
            _isTypeEnum = enumCandidate.IsEnum;
            _enumNames = _isTypeEnum ? Enum.GetNames(enumCandidate) : null;
        }

        /// <summary>
        /// Returns the member type of an array or of a generic enumerable (other than string),
        /// else null.
        /// </summary>
        internal static Type GetCollectionMemberType(Type type)
        {
            if (type == typeof(string))
                return null;
            if (type.IsArray)
                return type.GetElementType();
            Type enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable == null ? null : enumerable.GetGenericArguments()[0];
        }

        internal static string GetDisplayName(Type type)
        {
            if (!type.IsGenericType)
                return type.FullName ?? type.Name;

            string name = type.GetGenericTypeDefinition().FullName ?? type.Name;
            int tick = name.IndexOf('`');
            if (tick >= 0)
                name = name.Substring(0, tick);
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetDisplayName)) + ">";
        }

        private static readonly HashSet<string> _primitiveTypeNames = new HashSet<string>(new[]
        {
            typeof(string).FullName, typeof(char).FullName, typeof(bool).FullName,
            typeof(byte).FullName, typeof(sbyte).FullName, typeof(short).FullName, typeof(ushort).FullName,
            typeof(int).FullName, typeof(uint).FullName, typeof(long).FullName, typeof(ulong).FullName,
            typeof(float).FullName, typeof(double).FullName, typeof(decimal).FullName,
            typeof(DateTime).FullName, typeof(DateTimeOffset).FullName, typeof(TimeSpan).FullName,
            typeof(Guid).FullName, typeof(object).FullName, typeof(void).FullName
        });

        private static readonly HashSet<string> _valueTypeNames = new HashSet<string>(new[]
        {
            typeof(char).FullName, typeof(bool).FullName,
            typeof(byte).FullName, typeof(sbyte).FullName, typeof(short).FullName, typeof(ushort).FullName,
            typeof(int).FullName, typeof(uint).FullName, typeof(long).FullName, typeof(ulong).FullName,
            typeof(float).FullName, typeof(double).FullName, typeof(decimal).FullName,
            typeof(DateTime).FullName, typeof(DateTimeOffset).FullName, typeof(TimeSpan).FullName,
            typeof(Guid).FullName
        });

        private static bool IsPrimitiveTypeName(string fullTypeName)
        {
            // Nullable<T> is written as System.Nullable`1[[T, ...]]
            if (fullTypeName.StartsWith("System.Nullable`1", StringComparison.Ordinal))
                return true;
            return _primitiveTypeNames.Contains(fullTypeName);
        }
    }

    /// <summary>
    /// Base class of the members that can be chosen (included) for use in rules.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public abstract class StateBase : InfoWithTypeBase
    {
        private bool _include;

        /// <summary>
        /// Gets or sets whether the member is used in rules.
        /// </summary>
        [XmlAttribute]
        public bool Include
        {
            get { return _include; }
            set { _include = value; }
        }

        /// <summary>
        /// Gets or sets whether the member can be used in rules.
        /// </summary>
        [XmlIgnore]
        public bool IsUsable { get; set; } = true;
    }

    /// <summary>
    /// A list of members that can be chosen.
    /// </summary>
    public class StateCollection : List<StateBase>
    {
        public StateCollection() { }

        public StateCollection(IEnumerable<StateBase> items) : base(items) { }
    }

    /// <summary>
    /// A public field of a class.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class ClassFieldInfo : StateBase
    {
        public ClassFieldInfo() { }

        internal ClassFieldInfo(FieldInfo field)
        {
            Name = field.Name;
            SetType(field.FieldType);
            Include = ClassInfo.IncludeFieldsDefault;
            Available = XmlIgnoreAvailableDefault || !field.IsDefined(typeof(XmlIgnoreAttribute), true);
        }

        /// <summary>
        /// Gets whether the field holds a collection.
        /// </summary>
        [XmlIgnore]
        public bool IsCollection
        {
            get { return IsCollectionType(); }
        }

        /// <summary>
        /// Gets the data type the field maps to.
        /// </summary>
        [XmlIgnore]
        public DataType DataType
        {
            get { return ClassInfo.GetDataType(this); }
        }
    }

    /// <summary>
    /// A public property of a class.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class ClassPropertyInfo : StateBase
    {
        public ClassPropertyInfo() { }

        internal ClassPropertyInfo(PropertyInfo property)
        {
            Name = property.Name;
            SetType(property.PropertyType);
            Include = ClassInfo.IncludePropertiesDefault;
            Available = XmlIgnoreAvailableDefault || !property.IsDefined(typeof(XmlIgnoreAttribute), true);
            IsReadOnly = property.GetSetMethod() == null;
        }

        /// <summary>
        /// Gets or sets whether the property cannot be set.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets whether the property holds a collection.
        /// </summary>
        [XmlIgnore]
        public bool IsCollection
        {
            get { return IsCollectionType(); }
        }

        /// <summary>
        /// Gets the data type the property maps to.
        /// </summary>
        [XmlIgnore]
        public DataType DataType
        {
            get { return ClassInfo.GetDataType(this); }
        }
    }

    /// <summary>
    /// A parameter of a method.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class ClassParameterInfo : InfoWithTypeBase
    {
        public ClassParameterInfo() { }

        internal ClassParameterInfo(ParameterInfo parameter)
        {
            Name = parameter.Name;
            Type type = parameter.ParameterType;
            IsOutOrRef = type.IsByRef;
            SetType(type.IsByRef ? type.GetElementType() : type);
        }

        /// <summary>
        /// Gets or sets whether the parameter is passed by reference (ref or out).
        /// </summary>
        public bool IsOutOrRef { get; set; }
    }

    /// <summary>
    /// A public method of a class; its type is the return type.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class ClassMethodInfo : StateBase
    {
        /// <summary>
        /// Whether methods are included when an assembly is imported.
        /// </summary>
        public static bool IncludeDefault = true;

        private ClassParameterInfo[] _parameters = new ClassParameterInfo[0];
        private RuleWriteInfo[] _ruleWriteInfos = new RuleWriteInfo[0];

        public ClassMethodInfo() { }

        internal ClassMethodInfo(MethodInfo method)
        {
            Name = method.Name;
            SetType(method.ReturnType);
            IsStatic = method.IsStatic;
            Include = IncludeDefault;
            RuleWriteAll = ClassInfo.RuleWriteAllDefault;
            _parameters = method.GetParameters().Select(parameter => new ClassParameterInfo(parameter)).ToArray();
        }

        [XmlAttribute]
        public bool IsStatic { get; set; }

        /// <summary>
        /// Gets or sets whether a call of the method is taken to change any field (so all values
        /// are refreshed afterwards).
        /// </summary>
        public bool RuleWriteAll { get; set; }

        /// <summary>
        /// The fields a call of the method changes, when not <see cref="RuleWriteAll"/>.
        /// </summary>
        public RuleWriteInfo[] RuleWriteInfos
        {
            get { return _ruleWriteInfos; }
            set { _ruleWriteInfos = value ?? new RuleWriteInfo[0]; }
        }

        public ClassParameterInfo[] Parameters
        {
            get { return _parameters; }
            set { _parameters = value ?? new ClassParameterInfo[0]; }
        }

        /// <summary>
        /// Returns the full names of the entity types the method uses, in its return type and
        /// parameters.
        /// </summary>
        public string[] GetAllDataEntityTypes()
        {
            var types = new List<string>();
            if (IsDataEntityType)
                types.Add(ElementTypeName);
            foreach (ClassParameterInfo parameter in _parameters)
            {
                if (parameter.IsDataEntityType && !types.Contains(parameter.ElementTypeName))
                    types.Add(parameter.ElementTypeName);
            }
            return types.ToArray();
        }
    }

    /// <summary>
    /// A class of the assembly, with its fields, properties and methods.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class ClassInfo : InfoBase
    {
        /// <summary>
        /// Read when a class is imported: the default rule write setting of its methods.
        /// </summary>
        public static bool RuleWriteAllDefault = true;

        /// <summary>
        /// Read when a class is imported: whether its fields are included.
        /// </summary>
        public static bool IncludeFieldsDefault = true;

        /// <summary>
        /// Read when a class is imported: whether its properties are included.
        /// </summary>
        public static bool IncludePropertiesDefault = true;

        /// <summary>
        /// Read when a class is imported: whether it is imported for a schema end point.
        /// </summary>
        public static bool IsSchemaEndPoint;

        private string _fullName;
        private string _fullDisplayName;
        private string _assemblyName;
        private bool _isEntity;
        private bool _isFunctionLibrary;
        private bool _useIntrinsicType;
        private bool _isStatic;
        private ClassFieldInfo[] _fields = new ClassFieldInfo[0];
        private ClassPropertyInfo[] _properties = new ClassPropertyInfo[0];
        private ClassMethodInfo[] _methods = new ClassMethodInfo[0];

        public ClassInfo() { }

        /// <summary>
        /// Describes the public members of a type. Classes of the same assembly that the members
        /// use are described as well and added to <paramref name="classInfos"/>.
        /// </summary>
        public ClassInfo(string assemblyName, Type type, ClassInfoCollection classInfos)
        {
            Name = type.Name;
            _fullName = type.FullName;
            _fullDisplayName = InfoWithTypeBase.GetDisplayName(type);
            _assemblyName = type.Assembly.GetName().Name;
            _isStatic = type.IsAbstract && type.IsSealed;
            _isEntity = IsSchemaEndPoint && !_isStatic;

            const BindingFlags publicMembers = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            _fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Select(field => new ClassFieldInfo(field)).ToArray();
            _properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.GetIndexParameters().Length == 0 && property.CanRead)
                .Select(property => new ClassPropertyInfo(property)).ToArray();
            _methods = type.GetMethods(publicMembers)
                .Where(method => !method.IsSpecialName && !method.IsGenericMethodDefinition && method.DeclaringType != typeof(object))
                .Select(method => new ClassMethodInfo(method)).ToArray();
            _isFunctionLibrary = !IsSchemaEndPoint && HasStaticMethods();

            if (classInfos != null)
                AddReferencedClasses(assemblyName, type.Assembly, classInfos);
        }

        private void AddReferencedClasses(string assemblyName, Assembly assembly, ClassInfoCollection classInfos)
        {
            var referencedTypeNames = new List<string>();
            referencedTypeNames.AddRange(_fields.Where(field => field.IsDataEntityType).Select(field => field.ElementTypeName));
            referencedTypeNames.AddRange(_properties.Where(property => property.IsDataEntityType).Select(property => property.ElementTypeName));

            foreach (string typeName in referencedTypeNames.Distinct())
            {
                if (classInfos.ContainsFullName(typeName, true))
                    continue;

                Type referencedType = assembly.GetType(typeName, false);
                if (referencedType == null || !referencedType.IsClass || referencedType.IsGenericTypeDefinition)
                    continue;

                classInfos.PreAddContainsName(typeName);
                classInfos.Add(new ClassInfo(assemblyName, referencedType, classInfos));
            }
        }

        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        /// <summary>
        /// The class name as written in C#, e.g. "Pair&lt;Order, Customer&gt;"; only kept when it
        /// differs from the full name.
        /// </summary>
        public string FullDisplayName
        {
            get { return string.IsNullOrEmpty(_fullDisplayName) ? _fullName : _fullDisplayName; }
            set { _fullDisplayName = value; }
        }

        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
        public bool FullDisplayNameSpecified
        {
            get { return !string.IsNullOrEmpty(_fullDisplayName) && _fullDisplayName != _fullName; }
            set { }
        }

        public string AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        /// <summary>
        /// Gets or sets whether the class is used as an entity.
        /// </summary>
        [XmlAttribute]
        public bool IsEntity
        {
            get { return _isEntity; }
            set { _isEntity = value; }
        }

        /// <summary>
        /// Gets or sets whether the static methods of the class are used as functions.
        /// </summary>
        [XmlAttribute]
        public bool IsFunctionLibrary
        {
            get { return _isFunctionLibrary; }
            set { _isFunctionLibrary = value; }
        }

        /// <summary>
        /// Gets or sets whether the class is mapped to a primitive data type instead of an entity.
        /// </summary>
        [XmlAttribute]
        public bool UseIntrinsicType
        {
            get { return _useIntrinsicType; }
            set { _useIntrinsicType = value; }
        }

        /// <summary>
        /// Gets or sets whether the class is static.
        /// </summary>
        [XmlAttribute]
        public bool IsStatic
        {
            get { return _isStatic; }
            set { _isStatic = value; }
        }

        /// <summary>
        /// Gets whether the class is used at all.
        /// </summary>
        [XmlIgnore]
        public bool Include
        {
            get { return _isEntity || _isFunctionLibrary; }
        }

        /// <summary>
        /// Gets whether the class can serve as a function library.
        /// </summary>
        [XmlIgnore]
        public bool IsUsableFunctionLibrary
        {
            get { return HasStaticMethods(); }
        }

        public ClassFieldInfo[] Fields
        {
            get { return _fields; }
            set { _fields = value ?? new ClassFieldInfo[0]; }
        }

        public ClassPropertyInfo[] Properties
        {
            get { return _properties; }
            set { _properties = value ?? new ClassPropertyInfo[0]; }
        }

        public ClassMethodInfo[] Methods
        {
            get { return _methods; }
            set { _methods = value ?? new ClassMethodInfo[0]; }
        }

        public bool HasStaticMethods()
        {
            return _methods.Any(method => method.IsStatic);
        }

        /// <summary>
        /// Returns the field or property with the given name, or null.
        /// </summary>
        public StateBase GetFieldOrPropertyByMemberName(string memberName)
        {
            return (StateBase)_fields.FirstOrDefault(field => field.Name == memberName)
                ?? _properties.FirstOrDefault(property => property.Name == memberName);
        }

        /// <summary>
        /// Takes over the choices made on the same class in an earlier import: the use of the
        /// class, its alias, and the use and alias of the members that still exist.
        /// </summary>
        public void ImportMergeSettings(ClassInfo previous)
        {
            _isEntity = previous._isEntity;
            _isFunctionLibrary = previous._isFunctionLibrary;
            _useIntrinsicType = previous._useIntrinsicType;
            Alias = previous.Alias;

            MergeMembers(_fields, previous._fields);
            MergeMembers(_properties, previous._properties);
            foreach (ClassMethodInfo method in _methods)
            {
                ClassMethodInfo previousMethod = previous._methods.FirstOrDefault(other => other.Name == method.Name && other.Parameters.Length == method.Parameters.Length);
                if (previousMethod == null)
                    continue;
                method.Include = previousMethod.Include;
                method.Alias = previousMethod.Alias;
                method.RuleWriteAll = previousMethod.RuleWriteAll;
                method.RuleWriteInfos = previousMethod.RuleWriteInfos;
            }
        }

        private static void MergeMembers(IEnumerable<StateBase> members, IEnumerable<StateBase> previousMembers)
        {
            foreach (StateBase member in members)
            {
                StateBase previous = previousMembers.FirstOrDefault(other => other.Name == member.Name);
                if (previous == null)
                    continue;
                member.Include = previous.Include;
                member.Alias = previous.Alias;
            }
        }

        /// <summary>
        /// The data type of the type, or of the member type of a collection; Nullable&lt;T&gt; maps as T.
        /// </summary>
        internal static DataType GetDataType(InfoWithTypeBase member)
        {
            if (member.IsTypeEnum)
                return DataType.String;
            if (member.IsDataEntityType)
                return DataType.Entity;

            // Nullable<T> is written as System.Nullable`1[[T, ...]]
            const string nullablePrefix = "System.Nullable`1[[";
            string typeName = member.ElementTypeName ?? string.Empty;
            if (typeName.StartsWith(nullablePrefix, StringComparison.Ordinal))
                typeName = typeName.Substring(nullablePrefix.Length, typeName.IndexOf(',') - nullablePrefix.Length);
            switch (typeName)
            {
                case "System.Boolean":
                    return DataType.Boolean;
                case "System.Byte":
                case "System.SByte":
                case "System.Int16":
                case "System.UInt16":
                case "System.Int32":
                case "System.UInt32":
                case "System.Int64":
                case "System.UInt64":
                    return DataType.Integer;
                case "System.Single":
                case "System.Double":
                case "System.Decimal":
                    return DataType.Number;
                case "System.DateTime":
                case "System.DateTimeOffset":
                    return DataType.DateTime;
                default:
                    return DataType.String;
            }
        }
    }

    /// <summary>
    /// The classes of an assembly end point.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class ClassInfoCollection : Collection<ClassInfo>
    {
        [NonSerialized]
        private HashSet<string> _preAddedNames = new HashSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// Records a class name before its description is built, so classes that refer to each
        /// other are described once.
        /// </summary>
        public void PreAddContainsName(string fullName)
        {
            (_preAddedNames ?? (_preAddedNames = new HashSet<string>(StringComparer.Ordinal))).Add(fullName);
        }

        /// <summary>
        /// Tells whether a class with the given full name is in the collection, or (with
        /// <paramref name="includePreAdded"/>) is about to be added.
        /// </summary>
        public bool ContainsFullName(string fullName, bool includePreAdded)
        {
            if (includePreAdded && _preAddedNames != null && _preAddedNames.Contains(fullName))
                return true;
            return GetByFullName(fullName) != null;
        }

        public ClassInfo GetByFullName(string fullName)
        {
            return this.FirstOrDefault(classInfo => classInfo.FullName == fullName);
        }

        public ClassInfo GetByAliasName(string alias)
        {
            return this.FirstOrDefault(classInfo => classInfo.Alias == alias);
        }

        /// <summary>
        /// Sorts the classes by full name.
        /// </summary>
        public void Sort()
        {
            List<ClassInfo> sorted = this.OrderBy(classInfo => classInfo.FullName, StringComparer.Ordinal).ToList();
            Clear();
            foreach (ClassInfo classInfo in sorted)
                Add(classInfo);
        }
    }

    #endregion
}
}
