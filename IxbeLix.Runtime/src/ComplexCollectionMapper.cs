/*
 * Provides a fluent mapper that records, for one collection-typed value, how the runtime should
 * bind to its collection. The constructor casts the value's data type to a collection info once.
 * Each method then rejects a missing argument, writes one mapping into the shared settings and
 * returns this same instance, so calls can be chained in any order. The getter and bound member
 * name are recorded against the value info, while the type, factory, equality and member functions
 * are recorded against the collection info.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// This is a fluent mapper for a complex collection. The value's data type must be an
	/// ICollectionInfo, or the constructor cast throws.
	/// </summary>
	internal class ComplexCollectionMapper
	{
		/// <summary>
		/// The owning value; only BoundMemberName and Getter record mappings against it.
		/// </summary>
		private readonly IValueInfo _valueInfo;
        /// <summary>
        /// Type, Factory, Equality and every member-function call record against this, not against
        /// the value info.
        /// </summary>
        private readonly ICollectionInfo _collectionInfo;
		/// <summary>
		/// All mappings end up in this one settings object, and Member hands the same instance on,
		/// so member mappings land beside the collection's own.
		/// </summary>
		private readonly BoundStateSettings _settings;

		internal ComplexCollectionMapper(IValueInfo valueInfo, BoundStateSettings settings)
		{
			_valueInfo = valueInfo;
		    // The cast runs once here, so an unsuitable data type fails at construction, not at
		    // the first mapping call.
		    _collectionInfo = (ICollectionInfo) valueInfo.DataType;
			_settings = settings;
		}

	    /// <summary>
	    /// Each access builds a new ComplexMapper and nothing is cached, so member mappings persist
	    /// only through the shared settings.
	    /// </summary>
	    public ComplexMapper Member
        {
            // The member mapper keeps the owning value info. The 'as' cast passes null rather than
            // throwing if the member type is not a container.
            get { return new ComplexMapper(_valueInfo, _collectionInfo.MemberDataType as IContainerInfo, _settings); }
        }

        public ComplexCollectionMapper BoundMemberName(string name)
        {
            // Whitespace-only names are rejected too; for example, "  " throws
            // ArgumentNullException even though it is not null.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException("name");
            }
            _settings.MapBoundMemberNameToValueInfo(_valueInfo, name);
            return this;
        }

        public ComplexCollectionMapper Type(string assemblyQualifiedTypeName)
		{
			if (string.IsNullOrWhiteSpace(assemblyQualifiedTypeName))
			{
				throw new ArgumentNullException("assemblyQualifiedTypeName");
			}
			// The type name is recorded against the collection info, so it describes the
			// collection type itself, not the member type.
			_settings.MapTypeToInfo(_collectionInfo, assemblyQualifiedTypeName);
			return this;
		}

		public ComplexCollectionMapper Factory(Func<IList> factory)
		{
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}
			// The factory is stored as given and is not called here.
			_settings.MapFactoryToInfo(_collectionInfo, factory);
			return this;
		}

        public ComplexCollectionMapper Getter(BoundGetterInfo getter)
		{
			if (getter == null)
			{
				throw new ArgumentNullException("getter");
			}
			// Unlike the collection functions, the getter is attached to the owning value info.
			_settings.MapGetterToValueInfo(_valueInfo, getter);
			return this;
		}

		public ComplexCollectionMapper Getter(Func<object, object> getter)
		{
			// A plain delegate is wrapped with a null second argument; the null check happens in
			// the overload it calls.
			return Getter(new BoundGetterInfo(getter, null));
		}

		public ComplexCollectionMapper CountFunction(Func<object, int> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			// Like the other function mappers, only null is rejected; the delegate is stored
			// without being called.
			_settings.MapCollectionCountFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

		public ComplexCollectionMapper AddMemberFunction(Action<object, object> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionAddMemberFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

		public ComplexCollectionMapper RemoveMemberFunction(Action<object, int> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionRemoveMemberFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

        public ComplexCollectionMapper GetMemberFunction(Func<object, int, object> function)
        {
            if (function == null)
            {
                throw new ArgumentNullException("function");
            }
            _settings.MapCollectionGetMemberFuncToContainerInfo(_collectionInfo, function);
            return this;
        }

        public ComplexCollectionMapper GetMembersFunction(Func<object, IEnumerable<object>> function)
        {
            if (function == null)
            {
                throw new ArgumentNullException("function");
            }
            _settings.MapCollectionGetMembersFuncToContainerInfo(_collectionInfo, function);
            return this;
        }

        public ComplexCollectionMapper ClearMembersFunction(Action<object> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionClearFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

		public ComplexCollectionMapper ReorderMembersFunction(Action<object, int[]> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionReorderFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

		public ComplexCollectionMapper SetMemberFunction(Action<object, int, object> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			_settings.MapCollectionSetMemberFuncToContainerInfo(_collectionInfo, function);
			return this;
		}

		public ComplexCollectionMapper Equality(Func<object, object, bool> function)
		{
			if (function == null)
			{
				throw new ArgumentNullException("function");
			}
			// Equality is keyed by info id, so the collection info must also be an Info.
			_settings.MapEqualityFuncToContainerInfo(_collectionInfo.InfoId, function);
			return this;
		}
    }
}
