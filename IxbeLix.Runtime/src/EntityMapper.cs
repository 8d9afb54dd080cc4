/*
 * Fluent configuration for one container type. The field lookups find a value by exact name among
 * the container's values and return a mapper of the requested kind, bound to the same
 * BoundStateSettings. Type, Factory, Equality and the delegate flag methods store settings against
 * the container itself and return this for chaining.
 */
using System;
using System.Linq;

using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	internal class EntityMapper
    {
        private readonly IContainerInfo _containerInfo;
        private readonly BoundStateSettings _settings;

	    internal EntityMapper(IContainerInfo containerInfo, BoundStateSettings settings)
	    {
	        _containerInfo = containerInfo;
	        _settings = settings;
	    }

        #region Value Mappings

        /// <summary>
        /// Name matching uses ordinal, case-sensitive string equality. SingleOrDefault throws
        /// InvalidOperationException if two values share the name, and a missing field throws the
        /// factory exception.
        /// </summary>
        public EntityFieldMapper EntityField(string fieldName)
        {
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }
            IValueInfo valueInfo = _containerInfo.Values.SingleOrDefault(v => v.Name == fieldName);
            if (valueInfo == null)
            {
                throw IntegrationExceptionFactory.SDKUnableToFindEntityField(fieldName);
            }
            return new EntityFieldMapper(valueInfo, _settings);
        }

        /// <summary>
        /// Uses the same lookup as EntityField; only the exception raised for a missing name and
        /// the returned mapper differ.
        /// </summary>
        public ComplexMapper ComplexField(string fieldName)
        {
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }
            IValueInfo valueInfo = _containerInfo.Values.SingleOrDefault(v => v.Name == fieldName);
            if (valueInfo == null)
            {
                throw IntegrationExceptionFactory.SDKUnableToFindComplexField(fieldName);
            }
            return new ComplexMapper(valueInfo, _settings);
		}

		public PrimitiveFieldMapper PrimitiveField(string fieldName)
		{
			if (string.IsNullOrWhiteSpace(fieldName))
			{
				throw new ArgumentNullException("fieldName");
			}
			IValueInfo valueInfo = _containerInfo.Values.SingleOrDefault(v => v.Name == fieldName);
			if (valueInfo == null)
			{
				throw IntegrationExceptionFactory.SDKUnableToFindPrimitiveField(fieldName);
			}
			return new PrimitiveFieldMapper(valueInfo, _settings);
		}

        /// <summary>
        /// Collections are looked up in the same Values list as fields, so a given name resolves to
        /// the same value whichever lookup method is called.
        /// </summary>
        public ComplexCollectionMapper ComplexCollection(string collectionName)
        {
            if (string.IsNullOrWhiteSpace(collectionName))
            {
                throw new ArgumentNullException("collectionName");
            }
            IValueInfo valueInfo = _containerInfo.Values.SingleOrDefault(v => v.Name == collectionName);
			if (valueInfo == null)
			{
				throw IntegrationExceptionFactory.SDKUnableToFindComplexCollection(collectionName);
			}
			return new ComplexCollectionMapper(valueInfo, _settings);
        }

        /// <summary>
        /// The returned mapper casts the value's data type to a collection info, so a field that is
        /// not a collection fails there with InvalidCastException.
        /// </summary>
        public EntityCollectionMapper EntityCollection(string collectionName)
        {
            if (string.IsNullOrWhiteSpace(collectionName))
            {
                throw new ArgumentNullException("collectionName");
            }
            IValueInfo valueInfo = _containerInfo.Values.SingleOrDefault(v => v.Name == collectionName);
			if (valueInfo == null)
			{
				throw IntegrationExceptionFactory.SDKUnableToFindEntityCollection(collectionName);
			}
			return new EntityCollectionMapper(valueInfo, _settings);
		}
        #endregion

		public EntityMapper Type(string assemblyQualifiedTypeName)
		{
			if (string.IsNullOrWhiteSpace(assemblyQualifiedTypeName))
			{
				throw new ArgumentNullException("assemblyQualifiedTypeName");
			}
		    _settings.MapTypeToInfo(_containerInfo, assemblyQualifiedTypeName);
		    return this;
		}

		public EntityMapper Factory(Func<object> factory)
		{
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}
			_settings.MapFactoryToInfo(_containerInfo, factory);
			return this;
		}

        #region Extended Properties
        /// <summary>
        /// Stores a per-type flag. ResetUsOnlyDelegatesFlag below calls a separate reset on the
        /// settings instead of storing false.
        /// </summary>
        internal EntityMapper UseOnlyDelegates(bool onlyDelegates)
        {
            _settings.MapDelegatesOnlyFlagToDataType(_containerInfo, onlyDelegates);
            return this;
        }

        internal EntityMapper ResetUsOnlyDelegatesFlag()
        {
            _settings.ResetDelegateOnlyFlagForDataType(_containerInfo);
            return this;
        }
        #endregion


		/// <summary>
		/// The container info is cast to Info to read its InfoId, so an info that does not derive
		/// from Info throws InvalidCastException. The collection mapper reads InfoId without this
		/// cast.
		/// </summary>
		public EntityMapper Equality(Func<object, object, bool> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapEqualityFuncToContainerInfo(((Info)_containerInfo).InfoId, function);
			return this;
		}
	}
}
