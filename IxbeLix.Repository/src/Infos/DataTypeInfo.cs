/*
 * Abstract base for every data type: an info tied to a provider, with an id, a name and a
 * ValueClass, plus a set of virtual kind flags and conversions for subclasses to override.
 * SetInfoProvider stores the provider and then calls Initialize, so subclass setup can read
 * Provider. Equality and hashing depend only on InfoId, and each instance builds one
 * DataTypeResultContext the first time it is asked for. Composite checks such as
 * IsComplexCollection and IsEntityCollection combine IsCollection with the ValueClass of the
 * collection's member type.
 */
using System;
using IxbeLix.Common.Xml.Schema;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Utilities.ProtocolBuffers;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Base of all data types. Equality and hashing use only InfoId, so ids must be assigned before
    /// the info goes into a hash collection.
    /// </summary>
    internal abstract class DataTypeInfo : IRequiresInfoProvider, IInfo, IDataTypeInfo
    {
        protected IRuleAppInfoProvider _provider;
        /// <summary>
        /// Each subclass decides which source data types may be assigned to it.
        /// </summary>
        public abstract bool SupportsAssignmentFrom(DataTypeInfo info);

        protected virtual void Initialize()
        {
        }

        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
        }

        /// <summary>
        /// The provider must be set before Initialize runs, because subclasses such as
        /// XPathQueryInfo build members from it.
        /// </summary>
        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            _provider = provider;
            // Initialize runs on every SetInfoProvider call, so assigning a provider twice repeats
            // the subclass setup.
            Initialize();
        }

        public IRuleAppInfoProvider Provider
        {
            get
            {
                return _provider;
            }
        }

        public int InfoId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// IsComplex, IsEntity and the collection checks below read this value rather than a
        /// virtual flag.
        /// </summary>
        public ValueClass ValueClass { get; set; }

        /// <summary>
        /// Stays null until the first GetDataTypeResultContext call.
        /// </summary>
        private DataTypeResultContext _cachedDataTypeResultContext;

        /// <summary>
        /// The context is created once and reused. It is built from this instance and not refreshed
        /// after later changes.
        /// </summary>
        public DataTypeResultContext GetDataTypeResultContext()
        {
            if (_cachedDataTypeResultContext == null)
                _cachedDataTypeResultContext = new DataTypeResultContext(this);

            return _cachedDataTypeResultContext;
        }

        IRuleApplicationInfo IDataTypeInfo.RuleApplicationInfo
        {
            // Reads the provider directly, so it throws NullReferenceException if SetInfoProvider
            // has not run yet.
            get { return _provider.RuleApplicationInfo; }
        }

        /// <summary>
        /// Defaults to Name; subclasses may override it to return a qualified name.
        /// </summary>
        public virtual string FullName
        {
            get { return this.Name; }
        }

        public virtual bool IsPrimitive
        {
            get { return false; }
        }

        public virtual bool IsCollection
        {
            get { return false; }
        }

        public virtual bool IsUnknownDataType
        {
            get { return false; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        /// <summary>
        /// Every Is... flag here returns false by default. A subclass overrides only the flags that
        /// describe it, so a new type reports false for all the others.
        /// </summary>
        public virtual bool IsContainer
        {
            get { return false; }
        }

        public virtual bool IsString
        {
            get { return false; }
        }

        public virtual bool IsBoolean
        {
            get { return false; }
        }

        public virtual bool IsDecimal
        {
            get { return false; }
        }

        public virtual bool IsInteger
        {
            get { return false; }
        }

        public virtual bool IsGuid
        {
            get { return false; }
        }

        public virtual bool IsElementReference
        {
            get { return false; }
        }

        public virtual bool IsDate
        {
            get { return false; }
        }

        public virtual bool IsDateTime
        {
            get { return false; }
        }

        public virtual bool IsValueList
        {
            get { return false; }
        }

        public virtual bool IsQuery
        {
            get { return false; }
        }

        public virtual bool IsTable
        {
            get { return false; }
        }

        public virtual bool IsXmlDocument
        {
            get { return false; }
        }

        /// <summary>
        /// True when a subclass makes either IsNull or IsUnknownDataType return true.
        /// </summary>
        public bool IsNullOrUnknown
        {
            get { return IsNull || IsUnknownDataType; }
        }

        public override string ToString()
        {
            // Returns Name, which is null until it is set.
            return this.Name;
        }

        public override int GetHashCode()
        {
            return this.InfoId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;

            var info = obj as DataTypeInfo;
            // Any object that is not a DataTypeInfo, null included, is unequal.
            if (info == null)
                return false;

            // Distinct instances with the same id are equal; for example, two infos with InfoId 7
            // compare equal whatever their names or subclasses.
            return this.InfoId == info.InfoId;
        }

        public virtual bool SupportsEqualityComparisonWith(DataTypeInfo info)
        {
            // Supports no comparisons by default; a subclass must override this to allow them.
            return false;
        }

        public virtual bool SupportsScalarComparisonWith(DataTypeInfo info)
        {
            return false;
        }

        public bool IsComplex
        {
            // Depends on ValueClass being assigned. An unset value fails this test and the
            // IsEntity test below.
            get { return ValueClass == ValueClass.ComplexFieldContainer; }
        }

        public bool IsComplexCollection
        {
            // Assumes a collection's MemberDataType is set. A null member throws here.
            get { return IsCollection && this.ToCollectionInfo().MemberDataType.ValueClass == ValueClass.ComplexCollectionMemberContainer; }
        }

        public bool IsEntity
        {
            get { return ValueClass == ValueClass.EntityContainer; }
        }

        public bool IsEntityCollection
        {
            // The && stops ToCollectionInfo from running on a non-collection. The result depends
            // on the member type's ValueClass, not on the collection's own value.
            get { return IsCollection && this.ToCollectionInfo().MemberDataType.ValueClass == ValueClass.EntityContainer; }
        }

        bool IDataTypeInfo.TryGetXsdDataType(out XsdDataType xsdDataType)
        {
            // Each explicit interface member forwards to a protected virtual method, so subclasses
            // override only the protected version.
            return this.TryGetXsdDataType(out xsdDataType);
        }

        /// <summary>
        /// Defaults return false. The out values are placeholders only, and callers must check the
        /// result.
        /// </summary>
        protected virtual bool TryGetXsdDataType(out XsdDataType xsdDataType)
        {
            xsdDataType = XsdDataType.String;
            return false;
        }

        bool IDataTypeInfo.TryGetScalerValueType(out ScalarValueType scalarValueType)
        {
            return this.TryGetScalerValueType(out scalarValueType);
        }

        protected virtual bool TryGetScalerValueType(out ScalarValueType scalarValueType)
        {
            scalarValueType = ScalarValueType.DOUBLE;
            // DOUBLE only fills the out parameter; the false result means there is no scalar type.
            return false;
        }

        bool IDataTypeInfo.TryGetIxbeLixDataType(out IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType ixbeLixDataType)
        {
            return this.TryGetIxbeLixDataType(out ixbeLixDataType);
        }

        protected virtual bool TryGetIxbeLixDataType(out IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType ixbeLixDataType)
        {
            ixbeLixDataType = IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType.STRING;
            // STRING is likewise only a filler for the false result and must not be read as the
            // type.
            return false;
        }

    }
}
