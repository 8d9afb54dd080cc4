/*
 * Configures how a container-typed value is bound, through a fluent chain over one shared
 * BoundStateSettings. The field and collection methods look up a child value of the container by
 * exact name and return a new mapper for it, so the chain moves down into that child. The
 * configuration methods record a type name, factory, member name, getter, setter or equality
 * function in the settings and return this mapper, so calls can be chained. Type, factory and
 * equality mappings are keyed by the container info, while member name, getter and setter mappings
 * are keyed by the value info.
 */
using System;
using System.Linq;
using System.Timers;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime
{
	internal class ComplexMapper
	{
		/// <summary>
		/// The member being configured; getter, setter and bound-name mappings are recorded against
		/// it.
		/// </summary>
		readonly IValueInfo _valueInfo;
		/// <summary>
		/// The member's type, whose Values are searched by name and against which type, factory and
		/// equality mappings are recorded.
		/// </summary>
		readonly IContainerInfo _containerInfo;
		readonly BoundStateSettings _settings;

		#region Construction & Initialization

		internal ComplexMapper(IValueInfo valueInfo, BoundStateSettings settings)
		{
			_valueInfo = valueInfo;
			// The cast throws InvalidCastException when the value's DataType is not a container,
			// so ComplexField only works on container-typed fields.
			_containerInfo = (IContainerInfo)valueInfo.DataType;
			_settings = settings;
		}

		/// <summary>
		/// Lets the caller supply the container directly instead of taking it from
		/// valueInfo.DataType.
		/// </summary>
		internal ComplexMapper(IValueInfo valueInfo, IContainerInfo containerInfo, BoundStateSettings settings)
		{
			_valueInfo = valueInfo;
			_containerInfo = containerInfo;
			_settings = settings;
		}

		#endregion

		#region methods to support mapping of members


		public EntityFieldMapper EntityField(string fieldName)
		{
			if (string.IsNullOrWhiteSpace(fieldName))
				throw new ArgumentNullException(nameof(fieldName));

			// Names are compared with ordinal, case-sensitive equality. SingleOrDefault yields
			// null when nothing matches but throws InvalidOperationException if two values share
			// the name. The other lookups below follow the same rule and differ only in the mapper
			// they return and the exception thrown on a miss.
			var field = _containerInfo.Values.SingleOrDefault(v => v.Name == fieldName);
			if (field == null)
				throw IntegrationExceptionFactory.SDKUnableToFindEntityField(fieldName);

			return new EntityFieldMapper(field, _settings);
		}

		public ComplexMapper ComplexField(string fieldName)
		{
			if (string.IsNullOrWhiteSpace(fieldName))
				throw new ArgumentNullException(nameof(fieldName));

			var field = _containerInfo.Values.SingleOrDefault(v => v.Name == fieldName);
			if (field == null)
				throw IntegrationExceptionFactory.SDKUnableToFindComplexField(fieldName);

			// The child mapper gets the same settings instance, so configuration made through it
			// lands in the same store.
			return new ComplexMapper(field, _settings);
		}

		public PrimitiveFieldMapper PrimitiveField(string fieldName)
		{
			if (string.IsNullOrWhiteSpace(fieldName))
				throw new ArgumentNullException(nameof(fieldName));

			var field = _containerInfo.Values.SingleOrDefault(v => v.Name == fieldName);
			if (field == null)
				throw IntegrationExceptionFactory.SDKUnableToFindPrimitiveField(fieldName);

			return new PrimitiveFieldMapper(field, _settings);
		}

		public ComplexCollectionMapper ComplexCollection(string collectionName)
		{
			if (string.IsNullOrWhiteSpace(collectionName))
				throw new ArgumentNullException(nameof(collectionName));

			var field = _containerInfo.Values.SingleOrDefault(v => v.Name == collectionName);
			if (field == null)
				throw IntegrationExceptionFactory.SDKUnableToFindComplexCollection(collectionName);

			return new ComplexCollectionMapper(field, _settings);
		}

		public EntityCollectionMapper EntityCollection(string collectionName)
		{
			if (string.IsNullOrWhiteSpace(collectionName))
				throw new ArgumentNullException(nameof(collectionName));

			var field = _containerInfo.Values.SingleOrDefault(v => v.Name == collectionName);
			if (field == null)
				throw IntegrationExceptionFactory.SDKUnableToFindEntityCollection(collectionName);

			return new EntityCollectionMapper(field, _settings);
		}

		public ComplexMapper Type(string assemblyQualifiedTypeName)
		{
			if (string.IsNullOrWhiteSpace(assemblyQualifiedTypeName))
				throw new ArgumentNullException(nameof(assemblyQualifiedTypeName));

			_settings.MapTypeToInfo(_containerInfo, assemblyQualifiedTypeName);
			return this;
		}

		public ComplexMapper Factory(Func<object> factory)
		{
			if (factory == null)
				throw new ArgumentNullException(nameof(factory));

			_settings.MapFactoryToInfo(_containerInfo, factory);
			return this;
		}

		public ComplexMapper BoundMemberName(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentNullException(nameof(name));

			// A member whose type is a collection cannot be given a bound member name.
			if (_containerInfo.ValueClass == ValueClass.Collection)
				throw IntegrationExceptionFactory.SDKCannotConfigureMemberNameMappingForACollectionMember();

			_settings.MapBoundMemberNameToValueInfo(_valueInfo, name);
			return this;
		}

		public ComplexMapper Getter(BoundGetterInfo getter)
		{
			if (getter == null)
				throw new ArgumentNullException(nameof(getter));

			_settings.MapGetterToValueInfo(_valueInfo, getter);
			return this;
		}

		public ComplexMapper Setter(Action<object, object> setter)
		{
			if (setter == null)
				throw new ArgumentNullException(nameof(setter));

			_settings.MapSetterToValueInfo(_valueInfo, setter);
			return this;
		}

		public ComplexMapper Equality(Func<object, object, bool> function)
		{
			if (function == null)
				throw new ArgumentNullException(nameof(function));

			// The container info must also be an Info, because the equality function is keyed by
			// its InfoId; otherwise the cast throws.
			_settings.MapEqualityFuncToContainerInfo(((Info)_containerInfo).InfoId, function);
			return this;
		}
		#endregion
	}
}
