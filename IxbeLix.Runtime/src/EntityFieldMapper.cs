/*
 * Configures an entity-typed field. It wraps an EntityMapper built over the field's container type
 * and forwards navigation, type, factory, equality and delegate-flag calls to it. Bound member
 * name, getter and setter calls are recorded against the field itself in the shared
 * BoundStateSettings. The configuring methods return this wrapper, so the chain keeps addressing
 * the field, but the navigation methods return whatever the EntityMapper returns, so the chain
 * continues on the child.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Providers;
using Newtonsoft.Json.Linq;

namespace IxbeLix.Runtime
{
	internal class EntityFieldMapper
	{
		readonly IValueInfo _valueInfo;
		readonly BoundStateSettings _settings;
		EntityMapper _entity;

		internal EntityFieldMapper(IValueInfo valueInfo, BoundStateSettings settings)
		{
			_valueInfo = valueInfo;
			_settings = settings;
			// The cast throws InvalidCastException if the field's DataType is not a container. The
			// EntityMapper shares the same settings.
			_entity = new EntityMapper((IContainerInfo)valueInfo.DataType, settings);
		}

		// Duplicated signatures to Entity Mapper
		public EntityFieldMapper EntityField(string fieldName) => _entity.EntityField(fieldName);
		public ComplexMapper ComplexField(string fieldName) => _entity.ComplexField(fieldName);
		public PrimitiveFieldMapper PrimitiveField(string fieldName) => _entity.PrimitiveField(fieldName);
		public ComplexCollectionMapper ComplexCollection(string collectionName) => _entity.ComplexCollection(collectionName);
		public EntityCollectionMapper EntityCollection(string collectionName) => _entity.EntityCollection(collectionName);
		/// <summary>
		/// Unlike BoundMemberName, this goes to the entity mapper, which was built over the field's
		/// type rather than the field.
		/// </summary>
		public EntityFieldMapper Type(string assemblyQualifiedTypeName)
		{
			_entity.Type(assemblyQualifiedTypeName);
			return this;
		}

		public EntityFieldMapper Factory(Func<object> factory)
		{
			_entity.Factory(factory);
			return this;
		}

		internal EntityFieldMapper UseOnlyDelegates(bool onlyDelegates)
		{
			_entity.UseOnlyDelegates(onlyDelegates);
			return this;
		}

		internal EntityFieldMapper ResetUsOnlyDelegatesFlag()
		{
			_entity.ResetUsOnlyDelegatesFlag();
			return this;
		}

		/// <summary>
		/// Unlike ComplexMapper.BoundMemberName, this method does not check whether the type is a
		/// collection.
		/// </summary>
		public EntityFieldMapper BoundMemberName(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentNullException(nameof(name));

			_settings.MapBoundMemberNameToValueInfo(_valueInfo, name);
			return this;
		}

		public EntityFieldMapper Getter(BoundGetterInfo getter)
		{
			if (getter == null)
				throw new ArgumentNullException(nameof(getter));

			_settings.MapGetterToValueInfo(_valueInfo, getter);
			return this;
		}

		public EntityFieldMapper Setter(Action<object, object> setter)
		{
			if (setter == null)
				throw new ArgumentNullException(nameof(setter));

			_settings.MapSetterToValueInfo(_valueInfo, setter);
			return this;
		}

		public EntityFieldMapper Equality(Func<object, object, bool> function)
		{
			if (function == null)
				throw new ArgumentNullException(nameof(function));

			// Goes through the entity mapper, like Type and Factory, rather than to the settings
			// directly.
			_entity.Equality(function);
			return this;
		}
	}
}
