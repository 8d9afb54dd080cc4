/*
 * Immutable description of a named, typed value with an index and a rule flag, serialized to JSON
 * as id, name, type and isRule. Equality compares PropertyIndex, IsRule, DataType and Name
 * ordinally, and the hash is computed once in the constructor from the same four values, so equal
 * instances hash alike. ElementOrdinal is internal and takes no part in either equality or JSON.
 */
using System;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace IxbeLix.Runtime.Engine.State
{
    public sealed class MetricProperty : IEquatable<MetricProperty>
    {
        internal const string IdProp = "id";
        internal const string NameProp = "name";
        internal const string TypeProp = "type";
        internal const string IsRuleProp = "isRule";

        private readonly int _hashcode;

        internal MetricProperty(string name, DataType dataType, bool isRule, int elementOrdinal, int propertyIndex)
        {
            Name = name;
            DataType = dataType;
            IsRule = isRule;
            PropertyIndex = propertyIndex;
            ElementOrdinal = elementOrdinal;

            // The seed depends on IsRule; Name, DataType and PropertyIndex + 1 are then folded in
            // one at a time, so Name must be non-null.
            var hash = IsRule ? -2098469051 : -668775539;
            hash = HashCodeUtility.CombinePersistableHashCode(hash, Name.GetHashCode());
            hash = HashCodeUtility.CombinePersistableHashCode(hash, DataType.GetHashCode());
            _hashcode = HashCodeUtility.CombinePersistableHashCode(hash, PropertyIndex + 1);
        }

        /// <summary>
        /// The name is RightHandElementId without its first character, so an id of "ab" gives "b".
        /// </summary>
        internal MetricProperty(IValueInfo elementInfo, int propertyIndex)
            : this(elementInfo.RightHandElementId.Substring(1), GetDataType(elementInfo.DataType), elementInfo.IsRuleElement, elementInfo.ElementOrdinal, propertyIndex)
        { }

        private static DataType GetDataType(IDataTypeInfo dataType)
        {
            // The first matching flag wins, so a type reporting both IsDecimal and IsInteger maps
            // to Number.
            if (dataType.IsString) return DataType.String;
            if (dataType.IsDecimal) return DataType.Number;
            if (dataType.IsInteger) return DataType.Integer;
            if (dataType.IsBoolean) return DataType.Boolean;
            if (dataType.IsDateTime) return DataType.DateTime;
            if (dataType.IsDate) return DataType.Date;
            if (dataType.IsComplex) return DataType.Entity;
            // None is the result for any type not matched above.
            return DataType.None;
        }

        internal int ElementOrdinal { get; }
        
        [JsonProperty(IdProp)]
        public int PropertyIndex { get; }
        
        [JsonProperty(NameProp)]
        public string Name { get; }
        
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(TypeProp)]
        public DataType DataType { get; }
        
        [JsonProperty(IsRuleProp)]
        public bool IsRule { get; }

        public override int GetHashCode() => _hashcode;

        public override bool Equals(object obj) => obj is MetricProperty other && Equals(other);

        public bool Equals(MetricProperty other)
        {
            if (other == null)
                return false;
            // Same-instance comparison skips the field checks.
            if (ReferenceEquals(this, other))
                return true;
            return this.PropertyIndex == other.PropertyIndex
                   && this.IsRule == other.IsRule
                   && this.DataType == other.DataType
                   && string.Equals(this.Name, other.Name, StringComparison.Ordinal);
        }
    }
}
