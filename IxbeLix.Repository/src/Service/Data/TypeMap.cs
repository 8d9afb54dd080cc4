namespace IxbeLix.Repository.Service.Data
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.Serialization;

    using IxbeLix.Repository.RuleElements;
    
    /// <summary>
    /// Encapsulates type information for faster plug in resolution by GUID
    /// </summary>
    [DataContract(Namespace = "http://schemas.example/XmlSchema/Schema")]
    public class TypeMap
    {
        /// <summary>
        /// Create type map for a given RuleApplicationDef
        /// </summary>
        [Obfuscation]
        static internal TypeMap Create(RuleApplicationDef ruleapp)
        {
            if (null == ruleapp)
                throw new ArgumentNullException("ruleapp");

            // Builds a fresh map for one rule application; only this class can construct one,
            // since the constructor is private.
            TypeMap map = new TypeMap();

            // Populate name and guid maps
            Action<RuleRepositoryDefBase> action = (def) =>
            {
                // The map records the runtime type of each def, so one def class always maps to
                // the same stored type name whatever the def holds.
                Type defType = def.GetType();

                // Entity rule sets and function defs are represented internally using different types
                // than are exposed via public API and DefInfo. Internal plugins will work directly with
                // EntityDefInfo and will register data that may be loaded with DefInfo; in these cases
                // we want to map to the corresponding public type, EntityDef and FieldDef, which client
                // plugins will be looking for.
                if (defType == typeof(EntityDefInfo))
                {
                    defType = typeof(EntityDef);
                }
                else if (defType == typeof(FieldDefInfo))
                {
                    defType = typeof(FieldDef);
                }

                // Add name mapping
                if (!map._nameMap.ContainsKey(def.Name))
                    map._nameMap.Add(def.Name, VersionNeutralTypeName.Create(defType));

                // Add guid mapping
                if (!map._guidMap.ContainsKey(def.Guid))
                    map._guidMap.Add(def.Guid, VersionNeutralTypeName.Create(defType));

                // Register entity rule sets
                if (def is RuleSetDef && !(((RuleSetDef)def).GetExecutionContext() is RuleApplicationDef))
                {
                    if (!map._entityRulesets.Contains(def.Guid))
                        map._entityRulesets.Add(def.Guid);
                }

                return;
            };
            // Every def reached by VisitDefs passes through the action above before the schema
            // entries are added.
            ruleapp.VisitDefs(action);

            // Explicitly add mapping for RuleApplicationSchemaDef
            map._nameMap.Add("___schema", VersionNeutralTypeName.Create(typeof(RuleApplicationSchemaDef)));
            map._guidMap.Add(ruleapp.SchemaGuid, VersionNeutralTypeName.Create(typeof(RuleApplicationSchemaDef)));

            return map;
        }

        /// <summary>
        /// Create type map from given guid and name mappings
        /// </summary>
        [Obfuscation]
        static internal TypeMap Create(IEnumerable<KeyValuePair<Guid, Type>> guids, IEnumerable<KeyValuePair<string, Type>> names)
        {
            if (null == guids)
                throw new ArgumentNullException("guids");

            if (null == names)
                throw new ArgumentNullException("names");

            TypeMap map = new TypeMap();

            // Add throws on a duplicate key, so duplicate guids in the input fail the whole call
            // rather than keeping the first.
            foreach (var item in guids)
                map._guidMap.Add(item.Key, VersionNeutralTypeName.Create(item.Value));

            // Duplicate names throw here the same way.
            foreach (var item in names)
                map._nameMap.Add(item.Key, VersionNeutralTypeName.Create(item.Value));

            return map;
        }

        /// <summary>
        /// Update type map with new name
        /// </summary>
        [Obfuscation]
        internal void UpdateName(string oldName, string newName)
        {
            // The old name must exist; if newName is already present, Add throws after oldName has
            // been removed, leaving the map without either entry for that type.
            if (!_nameMap.ContainsKey(oldName))
                throw new InvalidOperationException(string.Format("{0} does not exist in this TypeMap.", oldName));

            VersionNeutralTypeName typename = _nameMap[oldName];
            _nameMap.Remove(oldName);
            _nameMap.Add(newName, typename);
            return;
        }

        /// <summary>
        /// Update type map when it involves a different GUID (fork scenario)
        /// </summary>
        [Obfuscation]
        internal void UpdateGuidReferences(Guid oldGuid, Guid newGuid)
        {
            // Used when a def takes a new guid; the type and the entity rule set flag both move to
            // the new guid.
            if (!_guidMap.ContainsKey(oldGuid))
                throw new InvalidOperationException(string.Format("{0} does not exist in this TypeMap.", ServiceUtil.GuidToString(oldGuid)));

            VersionNeutralTypeName typename = _guidMap[oldGuid];
            _guidMap.Remove(oldGuid);
            // If newGuid already exists, Add throws after oldGuid was removed, so the old mapping
            // is lost.
            _guidMap.Add(newGuid, typename);

            if (_entityRulesets.Contains(oldGuid))
            {
                // Entity rule set membership is moved only when the old guid had it, keeping the
                // set in step with the guid map.
                _entityRulesets.Remove(oldGuid);
                _entityRulesets.Add(newGuid);
            }

            return;
        }

        /// <summary>
        /// Not intended for use outside of Repository.Service and UpgradeHelper assemblies.
        /// </summary>
        [Obfuscation]
        [DataMember]
        SortedDictionary<string, VersionNeutralTypeName> _nameMap = new SortedDictionary<string, VersionNeutralTypeName>();

        /// <summary>
        /// Not intended for use outside of Repository.Service and UpgradeHelper assemblies.
        /// </summary>
        [Obfuscation]
        [DataMember]
        SortedDictionary<Guid, VersionNeutralTypeName> _guidMap = new SortedDictionary<Guid, VersionNeutralTypeName>();

        /// <summary>
        /// Not intended for use outside of Repository.Service and UpgradeHelper assemblies.
        /// </summary>
        [Obfuscation]
        [DataMember]
        HashSet<Guid> _entityRulesets = new HashSet<Guid>();

        /// <summary>
        /// Private so that maps come only from the Create factories or from deserialization.
        /// </summary>
        private TypeMap()
        {
        }

        /// <summary>
        /// Determine whether there is def type information for a given name.
        /// </summary>
        public bool ContainsName(string name)
        {
            return _nameMap.ContainsKey(name);
        }

        /// <summary>
        /// Resolve a type name given a name
        /// </summary>
        /// <returns>Type matching the given name.</returns>
        public Type this[string name]
        {
            // Throws KeyNotFoundException for an unknown name; call ContainsName first. May return
            // null if the stored type can no longer be resolved.
            get { return _nameMap[name].Type; }
        }

        /// <summary>
        /// Determine whether there is def type information for a given guid.
        /// </summary>
        public bool ContainsGuid(Guid guid)
        {
            return _guidMap.ContainsKey(guid);
        }

        /// <summary>
        /// Resolve a def type given a guid
        /// </summary>
        /// <returns>Type matching the given guid.</returns>
        public Type this[Guid guid]
        {
            // Throws KeyNotFoundException for an unknown guid; call ContainsGuid first.
            get { return _guidMap[guid].Type; }
        }

        /// <summary>
        /// Determine whether a GUID is an entity-scope rule set.
        /// </summary>
        public bool IsEntityRuleSet(Guid guid)
        {
            return _entityRulesets.Contains(guid);
        }
    }

    /// <summary>
    /// To help reduce serialized message size, type information in a TypeMap will be encoded as a VersionNeutralTypeName.
    /// </summary>
    [DataContract(Namespace = "http://schemas.example/XmlSchema/Schema")]
    public class VersionNeutralTypeName : IEquatable<VersionNeutralTypeName>, IComparable<VersionNeutralTypeName>, IComparable
    {
        #region Data Members

        /// <summary>
        /// Not intended for use outside of Repository.Service.
        /// </summary>
        [Obfuscation]
        [DataMember]
        string _assemblyName;

        /// <summary>
        /// Not intended for use outside of Repository.Service.
        /// </summary>
        [Obfuscation]
        [DataMember]
        string _typeName;

        #endregion

        private VersionNeutralTypeName() { }

        /// <summary>
        /// Instantiate a VersionNeutralTypeName from a given System.Type.
        /// </summary>
        public static VersionNeutralTypeName Create(Type t)
        {
            if (t == null)
                throw new ArgumentNullException("t");

            VersionNeutralTypeName typename = new VersionNeutralTypeName();
            // Keeps only the simple assembly name, dropping version, culture and key, so a type
            // still resolves after the assembly is rebuilt with a new version.
            typename._assemblyName = t.GetTypeInfo().Assembly.GetName().Name;
            typename._typeName = t.FullName;
            return typename;
        }

        /// <summary>
        /// Instantiate a VersionNeutralTypeName from a canonical form string of the form "{namespace qualified type name}, {assembly simple name}".
        /// </summary>
        public static VersionNeutralTypeName Create(string canonicalForm)
        {
            if (string.IsNullOrEmpty(canonicalForm))
                throw new ArgumentNullException("canonicalForm");

            // The comma separates type name from assembly name, e.g. "A.B.Foo, A.B" gives type
            // "A.B.Foo" and assembly "A.B".
            if (!canonicalForm.Contains(","))
                throw new ArgumentException("Invalid format for canonical typename form.");

            VersionNeutralTypeName typename = new VersionNeutralTypeName();
            // Only the first two tokens are used, so any text after a second comma is ignored.
            string[] tokens = canonicalForm.Split(new char[] { ',' });
            typename._assemblyName = tokens[1].Trim();
            typename._typeName = tokens[0].Trim();
            return typename;
        }

        /// <summary>
        /// Return the fully qualified type name for this VersionNeutralTypeName. Uses partial assembly name binding.
        /// </summary>
        public Type Type
        {
            // Partial name binding loads whatever version of the assembly is found; GetType
            // returns null if the type is missing.
            get { return Assembly.LoadWithPartialName(_assemblyName).GetType(_typeName); }
        }

        /// <summary>
        /// Returns hashcode for this type name.
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes the same text that Equals compares field by field, so equal names always give
            // equal hash codes.
            return this.ToString().GetHashCode();
        }

        /// <summary>
        /// Equality comparison for VersionNeutralTypeNames.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Comparing with any other type throws instead of returning false.
            if (!(obj is VersionNeutralTypeName))
                throw new InvalidOperationException("Cannot compare object to VersionNeutralTypeName object.");

            return _assemblyName == (obj as VersionNeutralTypeName)._assemblyName
                && _typeName == (obj as VersionNeutralTypeName)._typeName;
        }

        /// <summary>
        /// IEquatable interface member. Equality comparison for VersionNeutralTypeNames.
        /// </summary>
        public bool Equals(VersionNeutralTypeName other)
        {
            if (other == null)
                return false;

            return _assemblyName == other._assemblyName && _typeName == other._typeName;
        }

        /// <summary>
        /// IComparable interface member. Comparison for VersionNeutralTypeNames.
        /// </summary>
        public int CompareTo(VersionNeutralTypeName other)
        {
            // Ordinal comparison orders by assembly name first, then type name, independent of
            // culture.
            int result = string.CompareOrdinal(_assemblyName, other._assemblyName);

            if (result <= -1) return -1;
            if (result >= +1) return +1;

            result = string.CompareOrdinal(_typeName, other._typeName);
            
            if (result <= -1) return -1;
            if (result >= +1) return +1;
            
            return 0;
        }

        /// <summary>
        /// IComparable interface member. Comparison for VersionNeutralTypeNames.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null argument makes this instance sort first.
            if (obj == null)
                return -1;

            if (!(obj is VersionNeutralTypeName))
                throw new ArgumentException("Argument must be of type VersionNeutralTypeName.");

            VersionNeutralTypeName other = (VersionNeutralTypeName)obj;

            int result = string.CompareOrdinal(_assemblyName, other._assemblyName);

            if (result <= -1) return -1;
            if (result >= +1) return +1;

            result = string.CompareOrdinal(_typeName, other._typeName);

            if (result <= -1) return -1;
            if (result >= +1) return +1;

            return 0;
        }

        /// <summary>
        /// Returns string representation of this VersionNeutralTypeName in the form "{namespace qualified type name}, {assembly simple name}".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}, {1}", _typeName, _assemblyName);
        }
    }

    /// <summary>
    /// Exception type thrown when any schema helper encounters an error while generating metadata
    /// </summary>
    [Serializable]
    public class RuleAppSchemaGenerationException : Common.Exceptions.RuleException
    {
        private const string _ErrorMessage = "An error occurred during RuleApplicationDef schema metadata generation";

        /// <summary>
        /// Only the inner exception's message is kept; the exception itself is not passed on as
        /// inner exception.
        /// </summary>
        internal RuleAppSchemaGenerationException(Exception ex)
            : base(FormatErrorMessage(ex.Message))
        {
        }

        protected RuleAppSchemaGenerationException(String message, Exception innerException) 
            : base(FormatErrorMessage(message), innerException)
        {
        }

        private static string FormatErrorMessage(string description)
        {
           return String.Format("{0}: {1}", _ErrorMessage, description);
        }
    }
}
