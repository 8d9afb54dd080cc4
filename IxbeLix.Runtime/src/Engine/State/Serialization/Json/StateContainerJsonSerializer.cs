/*
 * Writes a state container as a JSON object through a Newtonsoft JsonWriter, recursing into nested
 * containers and collections. WriteJson sets a default field selector and a fresh validator, then
 * calls WriteJsonImpl. WriteJsonImpl writes primitive fields as properties, single-container
 * fields as nested objects and collection fields as arrays of objects. The validator is told when
 * each container is entered and left, and each nested value is passed to ValidateField before it
 * is written.
 */
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Logic.Actions;
using IxbeLix.Runtime.Engine.State.Elements;
using Newtonsoft.Json;
using System;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Runtime.Engine.State.Serialization.Json
{
	internal sealed class StateContainerJsonSerializer
	{
		public const string RelationalMetricFieldPrefix = "$ID:";
		private StateContainerSerializationValidator _validator;

		public void WriteJson(JsonWriter writer, StateContainer container, DependencyScope scope, long frameId, IValueStack stack, Predicate<IFieldInfo, int> selector)
		{
			// By default every field not marked as a temp field is written. The selector also
			// receives the nesting depth.
			selector ??= ((fieldInfo, stackDepth) => !fieldInfo.IsMarkedAsTempField);

			// The validator is kept in a field, so calls on one instance share it, and each
			// WriteJson call replaces it.
			_validator = new StateContainerSerializationValidator(container);

			// Starting at -1 lets the increment in WriteJsonImpl put the root at depth 0.
			WriteJsonImpl(writer, container, scope, frameId, stack, selector, -1);
		}

		private void WriteJsonImpl(JsonWriter writer, StateContainer container, DependencyScope scope, long frameId, IValueStack stack, Predicate<IFieldInfo, int> selector, int stackDepth)
		{
			_validator.Add(container);

			// The root is written at depth 0 and each nested level one deeper. For example, a
			// member of a collection on the root is written at depth 1.
			stackDepth++;

			var containerInfo = container.ContainerInfo;

			writer.WriteStartObject();

			foreach (IFieldInfo fieldInfo in containerInfo.NonSystemFields)
			{
				if (!selector(fieldInfo, stackDepth)) continue;

				var element = container.GetElement(fieldInfo);

				// A non-primitive field is either a collection of containers or a single
				// container.
				if (!fieldInfo.DataType.IsPrimitive)
				{
					if (fieldInfo.IsCollection)
						SerializeCollection(writer, (CollectionElement)element, fieldInfo, scope, frameId, stack, selector, stackDepth);
					else
						SerializeContainer(writer, element, fieldInfo, scope, frameId, stack, selector, stackDepth);
				}
				else
				{
					SerializePrimitive(writer, element, fieldInfo, scope, frameId, stack);
				}
			}

			writer.WriteEndObject();
			_validator.Remove(container);

			stackDepth--;
		}

		public static void SerializePrimitive(JsonWriter writer, IStateElement element, IFieldInfo info, DependencyScope scope, long frameId, IValueStack stack)
		{
			var value = element.GetValue(scope, frameId, stack);
			// A null value omits the property entirely, so no name is written without a value.
			if (value == null) return;

			writer.WritePropertyName(info.Name);

			// Each cast assumes the stored value matches the declared data type. Integers are
			// written as long, and Date is converted to DateTime first.
			if (info.DataType.IsString)
				writer.WriteValue((string)value);
			else if (info.DataType.IsInteger)
				writer.WriteValue((long)value);
			else if (info.DataType.IsDate)
				writer.WriteValue(((Date)value).ToDateTime());
			else if (info.DataType.IsDateTime)
				writer.WriteValue((DateTime)value);
			else if (info.DataType.IsBoolean)
				writer.WriteValue((bool)value);
			else if (info.DataType.IsDecimal)
				writer.WriteValue((decimal)value);
			else
				throw EngineExceptionFactory.UnknownDataType(info.DataType.Name);
		}

		private void SerializeContainer(JsonWriter writer, IStateElement element, IFieldInfo fieldInfo, DependencyScope scope, long frameId, IValueStack stack, Predicate<IFieldInfo, int> selector, int stackDepth)
		{
			// A value that is null or not a StateContainer skips the field, name included.
			if (!(element.GetValue(scope, frameId, stack) is StateContainer value)) return;

			_validator.ValidateField(fieldInfo, value);

			writer.WritePropertyName(fieldInfo.Name);

			WriteJsonImpl(writer, value, scope, frameId, stack, selector, stackDepth);
		}

		private void SerializeCollection(JsonWriter writer, CollectionElement collectionElement, IFieldInfo fieldInfo, DependencyScope scope, long frameId, IValueStack stack, Predicate<IFieldInfo, int> selector, int stackDepth)
		{
			var collection = StateContainerHelpers.GetContainerCollectionForCollectionElement(collectionElement, scope, frameId, stack);
			var count = collection.Count;

			// An empty collection writes no property at all, rather than an empty array.
			if (count == 0) return;

			writer.WritePropertyName(fieldInfo.Name);
			writer.WriteStartArray();

			// Collection members are fetched with 1-based indexes, from 1 through count.
			for (int i = 1; i <= count; i++)
			{
				var item = collection.GetMember(i);

				_validator.ValidateField(fieldInfo, item);

				// Each member is written as an unnamed object inside the array, with the same
				// depth and selector as its siblings.
				WriteJsonImpl(writer, item, scope, frameId, stack, selector, stackDepth);
			}

			writer.WriteEndArray();
		}
	}
}
