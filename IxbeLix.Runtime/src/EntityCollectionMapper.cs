/*
 * Fluent configuration for one collection-valued field. Each call rejects null or blank input with
 * ArgumentNullException, stores its setting in the shared BoundStateSettings keyed by the field or
 * by its collection data type, and returns the same mapper so calls can chain. Member hands out an
 * entity mapper for the collection's member type against the same settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	internal class EntityCollectionMapper
	{
		private readonly IValueInfo _valueInfo;
        private readonly ICollectionInfo _collectionInfo;
		private readonly BoundStateSettings _settings;

	    /// <summary>
	    /// The data type is cast to ICollectionInfo here, so a value whose type is not a collection
	    /// throws InvalidCastException before any setting is stored.
	    /// </summary>
	    internal EntityCollectionMapper(IValueInfo valueInfo, BoundStateSettings settings)
		{
			_valueInfo = valueInfo;
		    _collectionInfo = (ICollectionInfo) valueInfo.DataType;
			_settings = settings;
		}

        /// <summary>
        /// Builds a new EntityMapper on every access; settings made through any of them land in the
        /// shared settings. The cast throws if the member type is not a container.
        /// </summary>
        public EntityMapper Member
        {
          get { return new EntityMapper((IContainerInfo)_collectionInfo.MemberDataType, _settings); }
        }

        /// <summary>
        /// Keyed by the field's value info rather than by the collection data type.
        /// </summary>
        public EntityCollectionMapper BoundMemberName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException("name");
            }
            _settings.MapBoundMemberNameToValueInfo(_valueInfo, name);
            return this;
        }

        public EntityCollectionMapper Type(string assemblyQualifiedTypeName)
		{
			if (string.IsNullOrWhiteSpace(assemblyQualifiedTypeName))
			{
				throw new ArgumentNullException("assemblyQualifiedTypeName");
			}
			_settings.MapTypeToInfo(_collectionInfo, assemblyQualifiedTypeName);
			return this;
		}

		public EntityCollectionMapper Factory(Func<IList> factory)
		{
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}
			_settings.MapFactoryToInfo(_collectionInfo, factory);
			return this;
		}

        public EntityCollectionMapper Getter(BoundGetterInfo getter)
		{
			if (getter == null)
			{
				throw new ArgumentNullException("getter");
			}
			// Like BoundMemberName, the getter is stored against the field, not against its
			// collection type.
			_settings.MapGetterToValueInfo(_valueInfo, getter);
			return this;
		}

		/// <summary>
		/// Wraps the delegate in a BoundGetterInfo with null as its second argument and defers to
		/// the overload above.
		/// </summary>
		public EntityCollectionMapper Getter(Func<object, object> getter)
		{
			return Getter(new BoundGetterInfo(getter, null));
		}

		/// <summary>
		/// This and the following member-function setters are keyed by the collection data type
		/// rather than by the field.
		/// </summary>
		public EntityCollectionMapper CountFunction(Func<object, int> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionCountFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

		public EntityCollectionMapper AddMemberFunction(Action<object, object> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionAddMemberFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

		public EntityCollectionMapper RemoveMemberFunction(Action<object, int> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionRemoveMemberFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

        public EntityCollectionMapper GetMemberFunction(Func<object, int, object> function)
        {
            if (function == null)
            {
                throw new ArgumentNullException("function");
            }
            _settings.MapCollectionGetMemberFuncToContainerInfo(_collectionInfo, function);
            return this;
        }

        public EntityCollectionMapper GetMembersFunction(Func<object, IEnumerable<object>> function)
        {
            if (function == null)
            {
                throw new ArgumentNullException("function");
            }
            _settings.MapCollectionGetMembersFuncToContainerInfo(_collectionInfo, function);
            return this;
        }

        public EntityCollectionMapper ClearMembersFunction(Action<object> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionClearFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

		public EntityCollectionMapper ReorderMembersFunction(Action<object, int[]> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionReorderFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

		public EntityCollectionMapper SetMemberFunction(Action<object, int, object> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionSetMemberFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

		/// <summary>
		/// Keyed by the collection info's InfoId rather than by the info object that the other
		/// settings use.
		/// </summary>
		public EntityCollectionMapper Equality(Func<object, object, bool> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapEqualityFuncToContainerInfo(_collectionInfo.InfoId, function);
			return this;
		}
	}
}
