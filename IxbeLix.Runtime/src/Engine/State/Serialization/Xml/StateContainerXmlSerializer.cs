/*
 * Reads and writes a rule-engine state container as XML shaped by an XSD-derived complex type.
 * WriteXml and ReadXml look up the complex type for the container's schema end point. On first use
 * for that end point they build and cache a map from container info to complex type. They then
 * recurse through the type's attributes and particle groups, dispatching each field by its value
 * class to the field, entity, complex and collection handlers. Writing brackets each entity it
 * enters with Add and Remove calls on a validator created per WriteXml call, while reading uses
 * ParticleContext to pick, or create, the model group member container that receives each child
 * element.
 */
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Xml.Schema;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Elements;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace IxbeLix.Runtime.Engine.State.Serialization.Xml
{
	/// <summary>
	/// An instance keeps its type cache for its whole lifetime and replaces _validator on each
	/// WriteXml call. The cache is keyed by schema end point, so containers from different schemas
	/// can share one instance.
	/// </summary>
	internal sealed class StateContainerXmlSerializer
	{
		/// <summary>
		/// Passed where elements are read or written without any attributes, such as members of a
		/// model group collection or the children of an indented wrapper element.
		/// </summary>
		private static readonly IDictionary<XmlQualifiedName, XsdAttribute> _emptyAttributes;

		/// <summary>
		/// Used as the particle group when writing simple content, so Serialize writes only the
		/// attributes.
		/// </summary>
		private static readonly XsdModelGroup _emptyParticleGroup;

		/// <summary>
		/// Filled lazily by GetXsdComplexType: one container-to-complex-type map per schema end
		/// point, built once and then reused.
		/// </summary>
		private readonly ConcurrentDictionary<ISchemaEndPointXmlInfo, IDictionary<IContainerInfo, XsdComplexType>> _complexTypes;

		/// <summary>
		/// Enables wrapping entity collection members in a single parent element when the field's
		/// XmlIndentCollectionMembers is set. Both the read and write paths check it.
		/// </summary>
		private readonly bool _allowCollectionIndent;

		/// <summary>
		/// Replaced at the start of each WriteXml. The entity write paths call ValidateField, then
		/// Add before writing a member and Remove after its end element.
		/// </summary>
		private StateContainerSerializationValidator _validator;

		public const string NilAttributeName = "nil";

		public const string XmlSchemaInstancePrefix = "xsi";

		static StateContainerXmlSerializer()
		{
			_emptyAttributes = new Dictionary<XmlQualifiedName, XsdAttribute>(0);

			_emptyParticleGroup = new XsdModelGroup();
		}

		/// <summary>
		/// Writes an empty element carrying xsi:nil="true" for a nillable element. For a
		/// non-nillable element it writes nothing, so a null value simply leaves the element out of
		/// the output.
		/// </summary>
		private static void WriteNilElement(XmlWriter writer, XsdElement elementInfo)
		{
			if (!elementInfo.IsNillable)
			{
				return;
			}
			else
			{
				writer.WriteStartElement(elementInfo.QualifiedName.Name, elementInfo.QualifiedName.Namespace);
				writer.WriteAttributeString(

				"xsi", 
				"nil", 
				"http://www.w3.org/2001/XMLSchema-instance", 
				"true"
			);

				writer.WriteEndElement();
				return;
			}
		}

		/// <summary>
		/// Checks xsi:nil on the reader's current element, where both "true" and "1" count as true.
		/// On true it skips the whole element, leaving the reader on the next node, and the caller
		/// must not read it further. Otherwise the reader stays where it was.
		/// </summary>
		private static bool ReadNilElement(XmlReader reader)
		{
			var text = reader.GetAttribute(
				"nil", 
				"http://www.w3.org/2001/XMLSchema-instance"
			);

			if (text != "true" && text != "1")
			{
				return false;
			}
			reader.Skip();
			return true;
		}

		/// <summary>
		/// Gets the complex type for a container through the per-end-point cache, building the map
		/// with this call's scope the first time that end point is seen. A container info that is
		/// absent from the map raises RuleException naming the container.
		/// </summary>
		private XsdComplexType GetXsdComplexType(StateContainer container, DependencyScope scope)
		{
			XsdComplexType xsdComplexType;

			if (!_complexTypes.GetOrAdd(container.ContainerInfo.SchemaEndPointXmlInfo, (schema) => CreateContainerComplexTypeCorrelations(schema, scope.Engine.RuleApplicationInfo, scope, _allowCollectionIndent))
				.TryGetValue(container.ContainerInfo, out xsdComplexType))
			{
				throw new RuleException(
				string.Format(
				"Unable to find serialization directives for Container '{0}'.", 
				container.ContainerInfo.Name
				)
			);
			}

			return xsdComplexType;
		}

		/// <summary>
		/// Builds the map from each container info to its complex type for one schema end point.
		/// Only authored entity containers bound to this end point take part, keyed by name, so two
		/// containers sharing a name make ToDictionary throw. Every container is correlated in a
		/// first pass, and containers left in reversedCorrelation get a second pass.
		/// </summary>
		private static IDictionary<IContainerInfo, XsdComplexType> CreateContainerComplexTypeCorrelations(ISchemaEndPointXmlInfo schemaEndPointXmlInfo, IRuleApplicationInfo ruleAppInfo, DependencyScope scope, bool allowCollectionIndent)
		{
			IDictionary<string, IContainerInfo> correlationLookup = (from container in ruleAppInfo.DataTypes.OfType<IContainerInfo>()

				where container.IsAuthoredEntity && container.SchemaEndPointXmlInfo == schemaEndPointXmlInfo

				select container).ToDictionary((container) => container.Name);

			XsdLoader loader;

			// XSD-bound schemas that are not database schemas load their types from the data
			// provider's validating schema set. All other schemas get an unbound loader generated
			// from the containers themselves.
			if (schemaEndPointXmlInfo.IsXsdBoundSchema && !schemaEndPointXmlInfo.IsDatabaseSchema)
			{
				var xmlSchemaValidationSettings = scope.Engine.DataProvider.GetXmlSchemaValidationSettings(schemaEndPointXmlInfo);

				loader = XsdLoader.Create(
					new XsdLoaderState(),
					new XsdLoaderSettings(schemaEndPointXmlInfo.CreateEntitiesForAnonymousComplexTypes, schemaEndPointXmlInfo.BindFieldsToValueLists, schemaEndPointXmlInfo.CreateConstraints), xmlSchemaValidationSettings.ValidatingXmlSchemaSet.Value);
			}

			else
			{
				loader = XsdLoader.CreateUnbound(
					new XsdLoaderState(),
					correlationLookup.Select(
					(pair) =>
					pair.Value
				), allowCollectionIndent);
			}

			var complexTypeCorrelations =
				new Dictionary<IContainerInfo, XsdComplexType>();

			// Both correlated and reversedCorrelation are filled across the whole loop, so the
			// sets are shared by all containers rather than kept per container.
			var correlated =
				new HashSet<IContainerInfo>();

			var reversedCorrelation = 
				new HashSet<IContainerInfo>();

			foreach (var containerInfo in correlationLookup.Select((pair) => pair.Value))
			{
				XsdComplexType.CorrelateContainerInfo(
				loader, 
				containerInfo, 
				null, 
				null, 
				complexTypeCorrelations, 
				correlationLookup, 
				reversedCorrelation, 
				correlated, 
				allowCollectionIndent
			);
			}

			// The second pass runs only when the first pass left containers in
			// reversedCorrelation.
			if (reversedCorrelation.Count > 0)
			{
				XsdComplexType.CorrelateUnmatchedContainerInfos(
				loader, 
				reversedCorrelation, 
				complexTypeCorrelations, 
				correlationLookup, 
				allowCollectionIndent
			);
			}

			return complexTypeCorrelations;
		}

		/// <summary>
		/// Sets fields from those element attributes that appear in the attribute map; unknown
		/// attributes are ignored. With an empty map it returns at once and leaves the reader where
		/// it was.
		/// </summary>
		private static void DeserializeXmlAttributes(
			XmlReader reader, 
			StateContainer container, 
			IDictionary<XmlQualifiedName, XsdAttribute> attributes, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			if (attributes.Count <= 0)
			{
				return;
			}

			while (reader.MoveToNextAttribute())
			{
				XsdAttribute xsdAttribute;

				// Attributes are matched by local name plus namespace URI, so a match does not
				// depend on which prefix the document uses.
				if (attributes.TryGetValue(new XmlQualifiedName(reader.LocalName, reader.NamespaceURI), out xsdAttribute))
				{
					var value = XsdDataTypeSerializer.DeserializeAttribute(reader, xsdAttribute.TypeDefinition.XsdDataType);
					
					container.GetElement(xsdAttribute.FieldInfo).SetValue(value, scope, frameId, stack);
				}
			}

			// Moves the reader from the last attribute back to its owning element, which the
			// content read that follows expects.
			reader.MoveToContent();
		}

		/// <summary>
		/// Reads one element's text as its XSD data type and stores the result in the given
		/// container.
		/// </summary>
		private static void DeserializeXmlElement_PrimitiveField(
			XmlReader reader, 
			ModelGroupStateContainer modelGroupContext, 
			StateContainer container, 
			XsdElement elementInfo, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			var value = XsdDataTypeSerializer.DeserializeElement(reader, elementInfo.TypeDefinition.XsdDataType);

			// For collection elements, or for members of a model group collection that is not
			// fabricated, the container passed in is a collection member and its value lives in
			// the "Value" field. Otherwise the value goes straight into the element's own field.
			if (elementInfo.IsCollection || (modelGroupContext.ModelGroup.IsModelGroupCollection && !modelGroupContext.ModelGroup.RequiresFabricatedModelGroupCollection))
			{
				var valueInfo = ((ContainerInfo)((ICollectionInfo)elementInfo.FieldInfo.DataType).MemberDataType).GetField("Value");

				container.GetElement(valueInfo).SetValue(value, scope, frameId, stack);
			}
			else
			{
				container.GetElement(elementInfo.FieldInfo).SetValue(value, scope, frameId, stack);
			}
		}

		/// <summary>
		/// Reads an element that has attributes plus text. Attributes come first because the text
		/// read moves past the element. The value is read even when no field takes it, so the
		/// reader always advances.
		/// </summary>
		private static void DeserializeSimpleContent(
			XmlReader reader, 
			StateContainer container, 
			XsdComplexType complexType, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			DeserializeXmlAttributes(reader, container, complexType.Attributes, scope, frameId, stack);

			var value = XsdDataTypeSerializer.DeserializeElement(reader, complexType.SimpleContentType.XsdDataType);

			// At most one non-temporary field may be flagged as the simple-content value;
			// SingleOrDefault throws if there are two.
			var fieldInfo = container.ContainerInfo.NonSystemFields
				.SingleOrDefault((field) => field.XmlIsSimpleContentValue && !field.IsMarkedAsTempField);

			if (fieldInfo == null)
			{
				return;
			}
			else
			{
				container.GetElement(fieldInfo).SetValue(value, scope, frameId, stack);
				return;
			}
		}

		/// <summary>
		/// Fills a complex field whose container already exists on the parent; the field value is
		/// cast to a container, not created.
		/// </summary>
		private void DeserializeXmlElement_ComplexField(
			XmlReader reader, 
			StateContainer container, 
			XsdElement elementInfo, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			var complexFieldContainer = (StateContainer)container.GetElement(elementInfo.FieldInfo).GetValue(scope, frameId, stack);

			var xsdType = (XsdComplexType)elementInfo.TypeDefinition;

			if (xsdType.HasSimpleContent)
			{
				DeserializeSimpleContent(reader, complexFieldContainer, xsdType, scope, frameId, stack);
				return;
			}
			else
			{
				Deserialize(reader, complexFieldContainer, xsdType.Attributes, xsdType.ParticleGroup, scope, frameId, stack);
				return;
			}
		}

		/// <summary>
		/// Adds a new member to the collection before checking nil, so a nil item still takes a
		/// member slot and later items keep their positions. Example: three x elements with the
		/// second marked xsi:nil yield three members, with the second left empty.
		/// </summary>
		private void DeserializeXmlElement_ComplexCollection(
			XmlReader reader, 
			ModelGroupStateContainer modelGroupContext, 
			XsdElement elementInfo, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			var fieldContainer = ((StateCollection)modelGroupContext.Container
				.GetElement(elementInfo.FieldInfo)
				.GetValue(scope, frameId, stack))
				.Add(scope, frameId, stack);
			
			if (ReadNilElement(reader))
			{
				return;
			}

			// Simple-type items store their text in the new member's Value field through the
			// primitive path.
			if (elementInfo.TypeDefinition.Type == XsdDirectiveType.SimpleType)
			{
				DeserializeXmlElement_PrimitiveField(reader, modelGroupContext, fieldContainer, elementInfo, scope, frameId, stack);
				return;
			}

			var type = (XsdComplexType)elementInfo.TypeDefinition;

			if (type.HasSimpleContent)
			{
				DeserializeSimpleContent(reader, fieldContainer, type, scope, frameId, stack);
			}
			else
			{
				Deserialize(reader, fieldContainer, type.Attributes, type.ParticleGroup, scope, frameId, stack);
			}
		}

		private void DeserializeXmlElement_EntityField(
			XmlReader reader, 
			StateContainer container, 
			XsdElement elementInfo, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			var valueInfo = elementInfo.FieldInfo;

			// With indenting on, this element is only a wrapper. Its children are read straight
			// into the parent container using the wrapper type's particle group, where they match
			// the collection particle and each becomes a member. Attributes on the wrapper are not
			// read.
			if (_allowCollectionIndent && valueInfo.XmlIndentCollectionMembers)
			{
				Deserialize(reader, container, _emptyAttributes, ((XsdComplexType)elementInfo.TypeDefinition).ParticleGroup, scope, frameId, stack);
				return;
			}

			else
			{
				// Gets the existing child entity for the field, or creates one, before filling it.
				var fieldContainer = container.GetOrCreateChildContainer(valueInfo, null, scope, frameId, stack, false);
				
				var xsdType = (XsdComplexType)elementInfo.TypeDefinition;

				if (xsdType.HasSimpleContent)
				{
					DeserializeSimpleContent(reader, fieldContainer, xsdType, scope, frameId, stack);
				}
				else
				{
					Deserialize(reader, fieldContainer, xsdType.Attributes, xsdType.ParticleGroup, scope, frameId, stack);
				}
				return;
			}
		}

		/// <summary>
		/// Follows the same member-first pattern as the complex collection: the member is added
		/// before nil is checked, so a nil element still produces a member.
		/// </summary>
		private void DeserializeXmlElement_EntityCollection(
			XmlReader reader, 
			StateContainer container, 
			XsdElement elementInfo, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			var fieldContainer = ((StateCollection)container
				.GetElement(elementInfo.FieldInfo)
				.GetValue(scope, frameId, stack))
				.Add(scope, frameId, stack);
				
			if (ReadNilElement(reader))
			{
				return;
			}

			var type = (XsdComplexType)elementInfo.TypeDefinition;

			if (type.HasSimpleContent)
			{
				DeserializeSimpleContent(reader, fieldContainer, type, scope, frameId, stack);
			}
			else
			{
				Deserialize(reader, fieldContainer, type.Attributes, type.ParticleGroup, scope, frameId, stack);
			}
		}

		/// <summary>
		/// A null field value writes no attribute. Date values are converted with ToDateTime(null)
		/// before the data type serializer sees them, and every value write below does the same.
		/// </summary>
		private static void SerializeXmlAttribute(
			XmlWriter writer, 
			StateContainer container, 
			XsdAttribute attributeInfo, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			var value = container.GetElement(attributeInfo.FieldInfo).GetValue(scope, frameId, stack);

			if (value == null)
			{
				return;
			}

			var simpleType = attributeInfo.TypeDefinition;

			XsdDataTypeSerializer.SerializeAttribute(
			writer, 
			simpleType.XsdDataType, 
			attributeInfo.QualifiedName.Name, 
			attributeInfo.QualifiedName.Namespace, 
			value is Date ? ((Date)value).ToDateTime(null) : value
		);
		}

		/// <summary>
		/// Null values go through WriteNilElement, so a null field whose element is not nillable is
		/// left out.
		/// </summary>
		private static void SerializeXmlElement_PrimitiveField(
			XmlWriter writer, 
			StateContainer container, 
			XsdElement elementInfo, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			var value = container.GetElement(elementInfo.FieldInfo).GetValue(scope, frameId, stack);

			if (value == null)
			{
				WriteNilElement(writer, elementInfo);
				return;
			}
			else
			{
				XsdDataTypeSerializer.SerializeElement(
					writer, 
					elementInfo.TypeDefinition.XsdDataType, 
					elementInfo.QualifiedName.Name, 
					elementInfo.QualifiedName.Namespace, 
					value is Date ? ((Date)value).ToDateTime(null) : value
				);

				return;
			}
		}

		/// <summary>
		/// Writes the attributes through Serialize with the empty particle group, then the value
		/// field as element text. The caller opens the element before this call and closes it
		/// afterwards. The text must follow the attributes because XmlWriter cannot add attributes
		/// once content has been written.
		/// </summary>
		private void SerializeSimpleContent(
			XmlWriter writer, 
			StateContainer container, 
			XsdComplexType complexType, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			Serialize(writer, container, complexType.Attributes, _emptyParticleGroup, scope, frameId, stack);

			var valueInfo = container.ContainerInfo.NonSystemFields
				.SingleOrDefault((field) => field.XmlIsSimpleContentValue && !field.IsMarkedAsTempField);

			if (valueInfo == null)
			{
				return;
			}

			var value = container.GetElement(valueInfo).GetValue(scope, frameId, stack);

			XsdDataTypeSerializer.SerializeValue(
				writer, 
				complexType.SimpleContentType.XsdDataType, 
				value is Date ? ((Date)value).ToDateTime(null) : value
			);
		}

		/// <summary>
		/// A missing field container becomes an xsi:nil element or nothing at all. Otherwise the
		/// type comes from the field container's own info, not from elementInfo.
		/// </summary>
		private void SerializeXmlElement_ComplexField(
			XmlWriter writer, 
			StateContainer container, 
			XsdElement elementInfo, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			var fieldContainer = container.GetElement(elementInfo.FieldInfo).GetValue(scope, frameId, stack) as StateContainer;

			if (fieldContainer == null)
			{
				WriteNilElement(writer, elementInfo);
				return;
			}
			else
			{
				writer.WriteStartElement(elementInfo.QualifiedName.Name, elementInfo.QualifiedName.Namespace);
				var complexType = GetXsdComplexType(fieldContainer, scope);
			
				if (complexType.HasSimpleContent)
				{
					SerializeSimpleContent(writer, fieldContainer, complexType, scope, frameId, stack);
				}
				else
				{
					Serialize(writer, fieldContainer, complexType.Attributes, complexType.ParticleGroup, scope, frameId, stack);
				}
				writer.WriteEndElement();
				return;
			}
		}

		/// <summary>
		/// Writes non-entity collections in two shapes: a model group particle, whose members are
		/// written inline, and an element particle, which is written once per item.
		/// </summary>
		private void SerializeXmlElement_ComplexCollection(
			XmlWriter writer, 
			StateContainer container, 
			XsdParticle particleInfo, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			if (particleInfo.Type == XsdDirectiveType.ModelGroup)
			{
				var modelGroupInfo = (XsdModelGroup)particleInfo;

				var collection = (StateCollection)container
					.GetElement(modelGroupInfo.FieldInfo)
					.GetValue(scope, frameId, stack);

				var count = collection.Count;

				// Collections are indexed from 1 to Count inclusive.
				for (var index = 1; index <= count; index++)
				{
					var member = collection.GetMember(index);

					// Each member of a repeated model group writes its particles with no wrapping
					// element and no attributes.
					Serialize(writer, member, _emptyAttributes, modelGroupInfo, scope, frameId, stack);
				}
			}
			else
			{
				var elementInfo = (XsdElement)particleInfo;
				var element = container.GetElement(elementInfo.FieldInfo);
				var listElement = element as CollectionElement;

				// An element that is not a collection, or a collection backed by a null array, is
				// written as nil rather than as zero items.
				if (listElement == null || listElement.IsBackedByNullArray())
				{
					WriteNilElement(writer, elementInfo);
					return;
				}
				else
				{
					var arrayElementValue = listElement.GetValue(scope, frameId, stack);

					var collection = (StateCollection)arrayElementValue;

					if (elementInfo.TypeDefinition.Type == XsdDirectiveType.SimpleType && collection != null)
					{
						var count = collection.Count;

						IValueInfo valueInfo = null;

						for (var index = 1; index <= count; index++)
						{
							var member = collection.GetMember(index);

							// The Value field info is resolved from the first member and reused
							// for every later member.
							if (valueInfo == null)
							{
								valueInfo = member.ContainerInfo.GetField("Value");
							}

							var value = member.GetElement(valueInfo).GetValue(scope, frameId, stack);

							// A null item is written as an empty element, with xsi:nil only if the
							// element is nillable. Unlike WriteNilElement it is never left out, so
							// the item count and order survive.
							if (value == null)
							{
								writer.WriteStartElement(elementInfo.QualifiedName.Name, elementInfo.QualifiedName.Namespace);

								if (elementInfo.IsNillable)
								{
									writer.WriteAttributeString("xsi", "nil", "http://www.w3.org/2001/XMLSchema-instance", "true");
								}
								writer.WriteEndElement();
								continue;
							}
							else
							{
								XsdDataTypeSerializer.SerializeElement(
									writer,
									elementInfo.TypeDefinition.XsdDataType,
									elementInfo.QualifiedName.Name,
									elementInfo.QualifiedName.Namespace,
									(value is Date ? ((Date)value).ToDateTime(null) : value));
							}
						}
						return;
					}
					else
					{
						if (collection == null)
						{
							WriteNilElement(writer, elementInfo);
							return;
						}
						else
						{
							var count = collection.Count;

							for (var index = 1; index <= count; index++)
							{
								var member = collection.GetMember(index);

								// Each complex item gets its own element named by the particle,
								// and its type comes from the particle rather than from the
								// member's container info.
								writer.WriteStartElement(elementInfo.QualifiedName.Name, elementInfo.QualifiedName.Namespace);

								var complexType = (XsdComplexType)elementInfo.TypeDefinition;

								if (complexType.HasSimpleContent)
								{
									SerializeSimpleContent(writer, member, complexType, scope, frameId, stack);
								}
								else
								{
									Serialize(writer, member, complexType.Attributes, complexType.ParticleGroup, scope, frameId, stack);
								}
								
								writer.WriteEndElement();
							}
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes a single entity. The validator checks the field against the child container and
		/// holds that container between Add and Remove while the nested write runs.
		/// </summary>
		private void SerializeXmlElement_EntityField(
			XmlWriter writer, 
			StateContainer container, 
			XsdElement elementInfo, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			var fieldContainer = container.GetElement(elementInfo.FieldInfo).GetValue(scope, frameId, stack) as StateContainer;

			if (fieldContainer == null)
			{
				WriteNilElement(writer, elementInfo);
				return;
			}
			else
			{
				_validator.ValidateField(elementInfo.FieldInfo, fieldContainer);

				_validator.Add(fieldContainer);

				writer.WriteStartElement(elementInfo.QualifiedName.Name, elementInfo.QualifiedName.Namespace);

				var complexType = GetXsdComplexType(fieldContainer, scope);

				if (complexType.HasSimpleContent)
				{
					SerializeSimpleContent(writer, fieldContainer, complexType, scope, frameId, stack);
				}
				else
				{
					Serialize(writer, fieldContainer, complexType.Attributes, complexType.ParticleGroup, scope, frameId, stack);
				}
				writer.WriteEndElement();

				// Remove runs after the nested write and its end element, matching the Add above.
				_validator.Remove(fieldContainer);

				return;
			}
		}

		/// <summary>
		/// Writes an entity collection either as one wrapper element holding member elements
		/// (indent mode) or as one element per member, named after the field's particle.
		/// </summary>
		private void SerializeXmlElement_EntityCollection(

			XmlWriter writer, 
			StateContainer container, 
			XsdElement element, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			var collectionElement = container.GetElement(element.FieldInfo) as CollectionElement;

			if (collectionElement == null || collectionElement.IsBackedByNullArray())
			{
				WriteNilElement(writer, element);
				return;
			}
			else
			{
				var collection = (StateCollection)collectionElement.GetValue(scope, frameId, stack);

				if (collection == null)
				{
					WriteNilElement(writer, element);
					return;
				}
				else
				{
					var count = collection.Count;

					if (_allowCollectionIndent && element.FieldInfo.XmlIndentCollectionMembers)
					{
						// In indent mode an empty collection writes nothing, neither an empty
						// wrapper nor nil.
						if (count <= 0)
						{
							return;
						}
						else
						{
							writer.WriteStartElement(element.QualifiedName.Name, element.QualifiedName.Namespace);

							// The member element's name and type come from the first particle of
							// the wrapper type, and every member uses them.
							var memberInfo = (XsdElement)((XsdComplexType)element.TypeDefinition)
								.ParticleGroup.Particles
								.First();

							for (var index = 1; index <= count; index++)
							{
								var member = collection.GetMember(index);

								_validator.ValidateField(element.FieldInfo, member);

								_validator.Add(member);

								writer.WriteStartElement(memberInfo.QualifiedName.Name, memberInfo.QualifiedName.Namespace);

								var memberComplexType = (XsdComplexType)memberInfo.TypeDefinition;

								Serialize(writer, member, memberComplexType.Attributes, memberComplexType.ParticleGroup, scope, frameId, stack);

								writer.WriteEndElement();

								_validator.Remove(member);
							}

							writer.WriteEndElement();
							return;
						}
					}
					else
					{
						for (var index = 1; index <= count; index++)
						{
							var member = collection.GetMember(index);

							_validator.ValidateField(element.FieldInfo, member);

							_validator.Add(member);

							writer.WriteStartElement(element.QualifiedName.Name, element.QualifiedName.Namespace);

							// Outside indent mode each member's type is looked up from its own
							// container info, so members of different entity types in one
							// collection get their own content models.
							var complexType = GetXsdComplexType(member, scope);
							
							if (complexType.HasSimpleContent)
							{
								SerializeSimpleContent(writer, member, complexType, scope, frameId, stack);
							}
							else
							{
								Serialize(writer, member, complexType.Attributes, complexType.ParticleGroup, scope, frameId, stack);
							}
							writer.WriteEndElement();

							_validator.Remove(member);
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// Reads an element's content. It reads the attributes, then walks the child elements that
		/// sit below the start depth, matches each to a particle through ParticleContext and
		/// dispatches on the field's value class. Unknown elements, particles without a field and
		/// non-element nodes are skipped. On return the reader has moved past the element's end
		/// tag.
		/// </summary>
		private void Deserialize(
			XmlReader reader, 
			StateContainer container, 
			IDictionary<XmlQualifiedName, XsdAttribute> attributes, 
			XsdModelGroup modelGroup, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			reader.MoveToContent();

			DeserializeXmlAttributes(reader, container, attributes, scope, frameId, stack);

			// An empty element, or a type with no particles, is skipped whole, so any child
			// content of a particle-less type is dropped.
			if (reader.IsEmptyElement || modelGroup.Particles.Count == 0)
			{
				reader.Skip();
				return;
			}
			else
			{
				// The start depth bounds the loop: children sit deeper, and the end tag returns to
				// this depth.
				var depth = reader.Depth;
				reader.Read();
				reader.MoveToContent();

				ModelGroupStateContainer modelGroupContext;

				// An entity whose model group is a fabricated collection reads into a new member
				// of that group collection, created once for this element.
				if (container.ContainerInfo.ValueClass == ValueClass.EntityContainer && modelGroup.RequiresFabricatedModelGroupCollection)
				{
					var particleContainer = (StateCollection)container.GetElement(modelGroup.FieldInfo).GetValue(scope, frameId, stack);

					modelGroupContext = new ModelGroupStateContainer(modelGroup, particleContainer.Add(scope, frameId, stack));
				}
				else
				{
					modelGroupContext = new ModelGroupStateContainer(modelGroup, container);
				}

				var particleContext = new ParticleContext(container, modelGroupContext, scope, frameId, stack);
			
				// Each branch leaves the reader past the node it handled, and the depth check
				// relies on this to end the loop.
				while (!reader.EOF && reader.Depth > depth)
				{
					if (reader.NodeType != XmlNodeType.Element)
					{
						reader.Read();
						reader.MoveToContent();
					}
					else
					{
						XsdElement particle;
					
						if (!particleContext.TryGetNextElement(reader, out particle))
						{
							reader.Skip();
							reader.MoveToContent();
						}
						else
						{
							if (particle.FieldInfo == null || particle.FieldInfo.DataType == null)
							{
								reader.Skip();
							}
							else if (particle.FieldInfo.DataType != null)
							{
								switch (particle.FieldInfo.DataType.ValueClass)
								{
									case ValueClass.Primitive:
									{
										// ReadNilElement has already skipped a nil element, so
										// continue goes straight on to the next node.
										if (ReadNilElement(reader))
										{
											continue;
										}

										DeserializeXmlElement_PrimitiveField(reader, particleContext.Current, particleContext.Current.Container, particle, scope, frameId, stack);
										break;
									}
									case ValueClass.EntityContainer:
									{
										if (ReadNilElement(reader))
										{
											continue;
										}
										DeserializeXmlElement_EntityField(reader, particleContext.Current.Container, particle, scope, frameId, stack);
										break;
									}
									case ValueClass.Collection:
									{
										if (particle.FieldInfo.IsEntityCollection)
										{
											// An indented entity collection that occurs once is a
											// wrapper element and is read through the entity field
											// path. A repeating particle means one member per
											// element.
											if (_allowCollectionIndent && particle.FieldInfo.XmlIndentCollectionMembers && particle.MaxOccurs == 1)
											{
												DeserializeXmlElement_EntityField(reader, particleContext.Current.Container, particle, scope, frameId, stack);
											}
											else
											{
												DeserializeXmlElement_EntityCollection(reader, particleContext.Current.Container, particle, scope, frameId, stack);
											}
										}
										else
										{
											// Non-entity collections receive the current model
											// group context, whose container may be a group member
											// rather than the parent.
											DeserializeXmlElement_ComplexCollection(reader, particleContext.Current, particle, scope, frameId, stack);

										}
										break;
									}
									case ValueClass.ComplexFieldContainer:
									{
										if (ReadNilElement(reader))
										{
											continue;
										}
										DeserializeXmlElement_ComplexField(reader, particleContext.Current.Container, particle, scope, frameId, stack);
										break;
									}
									default:
									{
										// Value classes with no handler stop the read with an
										// exception that names the field and its class.
										throw IntegrationExceptionFactory.StateUnableToXMLDeserializeUnhandledFieldOfType(particle.FieldInfo.FullName, particle.FieldInfo.DataType.ValueClass.ToString());
									}
								}
							}
						
							reader.MoveToContent();
							continue;
						}
					}
				}

				// Consumes the end tag so the caller sees the node after this element.
				if (!reader.EOF && reader.NodeType == XmlNodeType.EndElement)
				{
					reader.Read();
					reader.MoveToContent();
				}
				return;
			}
		}

		/// <summary>
		/// Declares the xsi prefix once on the root element, so nested xsi:nil attributes reuse it
		/// instead of declaring the namespace again.
		/// </summary>
		public static void WriteXmlSchemaInstanceNamespaceDeclaration(XmlWriter writer)
		{
			writer.WriteAttributeString("xmlns", "xsi", string.Empty, "http://www.w3.org/2001/XMLSchema-instance");
		}

		/// <summary>
		/// Writes attributes, then particles in schema order. Attributes and particles without a
		/// field are skipped, so schema items with no bound field produce no output. Non-entity
		/// collections receive the raw particle because it may be a model group rather than an
		/// element.
		/// </summary>
		private void Serialize(
			XmlWriter writer, 
			StateContainer container, 
			IEnumerable<KeyValuePair<XmlQualifiedName, XsdAttribute>> attributes, 
			XsdModelGroup modelGroup, 
			DependencyScope scope, 
			long frameId, 
			IValueStack stack)
		{
			foreach (var item in attributes)
			{
				if (item.Value.FieldInfo != null) 
				{
					SerializeXmlAttribute(writer, container, item.Value, scope, frameId, stack);
				}
			}

			foreach (XsdParticle particle in modelGroup.Particles)
			{
				if (particle.FieldInfo != null)
				{
					switch (particle.FieldInfo.DataType.ValueClass)
					{
						case ValueClass.Primitive:
						{
							SerializeXmlElement_PrimitiveField(writer, container, (XsdElement)particle, scope, frameId, stack);
							break;
						}
						case ValueClass.ComplexFieldContainer:
						{
							SerializeXmlElement_ComplexField(writer, container, (XsdElement)particle, scope, frameId, stack);
							break;
						}
						case ValueClass.Collection:
						{
							// A collection whose members are entity containers takes the entity
							// path, which runs the validator. Any other member type goes to the
							// complex collection path.
							if (((ICollectionInfo)particle.FieldInfo.DataType).MemberDataType.ValueClass == ValueClass.EntityContainer)
							{
								SerializeXmlElement_EntityCollection(writer, container, (XsdElement)particle, scope, frameId, stack);
								break;
							}
							else
							{
								SerializeXmlElement_ComplexCollection(writer, container, particle, scope, frameId, stack);

								break;
							}
						}
						case ValueClass.EntityContainer:
						{
							SerializeXmlElement_EntityField(writer, container, (XsdElement)particle, scope, frameId, stack);
							break;
						}
						default:
						{
							throw IntegrationExceptionFactory.StateUnableToXMLSerializeUnhandledFieldOfType(particle.FieldInfo.FullName, particle.FieldInfo.DataType.ValueClass.ToString());
						}
					}
				}
			}
		}

		public StateContainerXmlSerializer(bool allowCollectionIndent)
		{
			_allowCollectionIndent = allowCollectionIndent;

			_complexTypes = new ConcurrentDictionary<ISchemaEndPointXmlInfo, IDictionary<IContainerInfo, XsdComplexType>>();
		}

		/// <summary>
		/// Reads the root element into an existing container; a nil root leaves the container
		/// unchanged.
		/// </summary>
		public void ReadXml(XmlReader reader, StateContainer container, DependencyScope scope, long frameId, IValueStack stack)
		{
			reader.MoveToContent();

			if (ReadNilElement(reader))
			{
				return;
			}

			var complexType = GetXsdComplexType(container, scope);

			Deserialize(reader, container, complexType.Attributes, complexType.ParticleGroup, scope, frameId, stack);
		}

		/// <summary>
		/// Writes the container as a root element. The element name is the given qname if there is
		/// one, then the type's first global element name, then a name generated from the container
		/// name for anonymous types, and otherwise the type's qualified name.
		/// </summary>
		public void WriteXml(XmlWriter writer, StateContainer container, XmlQualifiedName qname, DependencyScope scope, long frameId, IValueStack stack)
		{
			var complexType = GetXsdComplexType(container, scope);

			qname = qname
				?? complexType.GlobalElementNames.FirstOrDefault()
				?? (complexType.IsAnonymous ? complexType.CreateAnonymousQualifiedName(container.ContainerInfo.Name) : complexType.QualifiedName);

			// Each call creates a new validator and adds the root container first; the root is
			// never removed.
			_validator = new StateContainerSerializationValidator(container);

			_validator.Add(container);

			writer.WriteStartElement(qname.Name, qname.Namespace);

			WriteXmlSchemaInstanceNamespaceDeclaration(writer);

			if (complexType.HasSimpleContent)
			{
				SerializeSimpleContent(writer, container, complexType, scope, frameId, stack);
			}
			else if (complexType.ParticleGroup.RequiresFabricatedModelGroupCollection)
			{
				// When the root's particle group is a fabricated collection, its attributes are
				// written here, then each group member is written inline through the model group
				// branch of SerializeXmlElement_ComplexCollection.
				foreach (var attributeInfo in complexType.Attributes.Select((pair) => pair.Value))
				{
					SerializeXmlAttribute(writer, container, attributeInfo, scope, frameId, stack);
				}
				SerializeXmlElement_ComplexCollection(writer, container, complexType.ParticleGroup, scope, frameId, stack);
			}
			else
			{
				Serialize(writer, container, complexType.Attributes, complexType.ParticleGroup, scope, frameId, stack);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Maps each incoming child element to its particle and to the model group member container
		/// it belongs in. Without tracking, elements are found by name in the root group and all go
		/// to the root context. With tracking, a stack of open group contexts is popped and pushed
		/// as elements move between nested groups or start a new repetition.
		/// </summary>
		private sealed class ParticleContext
		{
			/// <summary>
			/// The open group contexts, innermost on top, with the root context pushed first.
			/// </summary>
			private readonly Stack<ModelGroupStateContainer> _modelGroupContext;

			/// <summary>
			/// For each element name, every place that name occurs in the group tree, in
			/// depth-first order.
			/// </summary>
			private readonly Dictionary<XmlQualifiedName, DuplicateXmlElementTracker> _elementTrackers;

			/// <summary>
			/// For each group, the chain of groups from that group up to the root.
			/// </summary>
			private readonly Dictionary<XsdModelGroup, XsdModelGroup[]> _modelGroupHierarchy;

			private readonly StateContainer _rootContainer;

			private readonly ModelGroupStateContainer _rootContext;

			private readonly XsdModelGroup[] _rootModelGroupHierarchy;

			private readonly DependencyScope _scope;

			private readonly long _frameId;

			private readonly IValueStack _stack;

			/// <summary>
			/// The occurrence matched by the previous element; it is null until the first match.
			/// </summary>
			private DuplicateXmlElementOccurrence _lastElement;

			private ModelGroupStateContainer _currentContext;

			/// <summary>
			/// Bound once in the constructor to either the tracking or the non-tracking lookup.
			/// </summary>
			public readonly TryGetNextElementFunc<XmlReader, XsdElement, bool> TryGetNextElement;

			/// <summary>
			/// Numbers element particles depth-first across nested groups and records each nested
			/// group's parent. Example: sequence(A, choice(B, A)) gives A positions 0 and 2 and B
			/// position 1, and sets the choice's parent to the sequence.
			/// </summary>
			private void MapDuplicateElements(XsdModelGroup modelGroup, ref int position, IDictionary<XsdModelGroup, XsdModelGroup> modelGroups)
			{
				foreach (var particle in modelGroup.Particles)
				{
					if (particle.Type == XsdDirectiveType.ModelGroup)
					{
						var nestedModelGroup = (XsdModelGroup)particle;

						MapDuplicateElements(nestedModelGroup, ref position, modelGroups);

						modelGroups[nestedModelGroup] = modelGroup;

						continue;
					}

					DuplicateXmlElementTracker elementTracker;

					if (!_elementTrackers.TryGetValue(particle.QualifiedName, out elementTracker))
					{
						_elementTrackers[particle.QualifiedName] = elementTracker = new DuplicateXmlElementTracker();
					}

					elementTracker.DuplicateElements.Add(new DuplicateXmlElementOccurrence((XsdElement)particle, modelGroup, position++));
				}
			}

			/// <summary>
			/// Builds each group's chain by following parent links up to the root; in the example
			/// above the choice gets [choice, sequence]. The root has no parent entry, so its chain
			/// is set to [root] separately.
			/// </summary>
			private void CreateModelGroupHierarchy(IDictionary<XsdModelGroup, XsdModelGroup> modelGroups)
			{
				foreach (var modelGroup in modelGroups.Keys)
				{
					var currentModelGroup = modelGroup;

					var currentModelGroupHierarchy = new List<XsdModelGroup> { currentModelGroup };

					XsdModelGroup parentModelGroup;

					while (modelGroups.TryGetValue(currentModelGroup, out parentModelGroup))
					{
						currentModelGroupHierarchy.Add(parentModelGroup);

						currentModelGroup = parentModelGroup;
					}

					_modelGroupHierarchy[modelGroup] = currentModelGroupHierarchy.ToArray();
				}

				_modelGroupHierarchy[_rootContext.ModelGroup] = _rootModelGroupHierarchy;
			}

			/// <summary>
			/// Picks the occurrence for an element name and works out how many open contexts to pop
			/// before it. A lower position than the previous element means the document has started
			/// a new repetition of a group.
			/// </summary>
			private bool TryGetElementFromDuplicateElementOccurrence(XmlQualifiedName qname, out int unwindDepth, out XsdElement element, out XsdModelGroup[] modelGroupHierarchy)
			{
				DuplicateXmlElementTracker elementTracker;

				if (!_elementTrackers.TryGetValue(qname, out elementTracker))
				{
					element = null;
					modelGroupHierarchy = null;
					unwindDepth = 0;
					return false;
				}

				var currentElementOccurrence = elementTracker.GetCurrentElementOccurrence(_lastElement);
			
				element = currentElementOccurrence.Element;
			
				modelGroupHierarchy = _modelGroupHierarchy[currentElementOccurrence.ModelGroup];

				if (_lastElement == null)
				{
					_lastElement = currentElementOccurrence;
				
					unwindDepth = 0;

					return true;
				}

				if (currentElementOccurrence.ModelGroup == _lastElement.ModelGroup)
				{
					if (currentElementOccurrence.ModelGroup.GroupType == XsdGroupType.Sequence)
					{
						// Inside a sequence, moving back in position starts a new member, so one
						// context is popped.
						unwindDepth = currentElementOccurrence.Position < _lastElement.Position ? 1 : 0;
					}
					else if (currentElementOccurrence.ModelGroup.GroupType == XsdGroupType.Choice && !currentElementOccurrence.ModelGroup.IsModelGroupCollection)
					{
						// In a single choice, only a repeat of the same occurrence with MaxOccurs
						// above 1 stays in the current member; any other element ends this choice
						// member.
						unwindDepth = currentElementOccurrence == _lastElement && currentElementOccurrence.Element.MaxOccurs > 1 ? 0 : 1;
					}
					else
					{
						unwindDepth = 0;
					}
					_lastElement = currentElementOccurrence;

					return true;
				}
				else
				{
					// Both chains are reversed to start at the root, and matches counts their
					// shared prefix. Example: previous element in the choice [sequence, choice],
					// current element in the sequence gives matches 1, so unwindDepth is 1, or 2
					// if the current position is lower.
					var newHierarchy = _modelGroupHierarchy[_lastElement.ModelGroup].Reverse().ToArray();

					var currentHierarchy = modelGroupHierarchy.Reverse().ToArray();

					var matches = 0;

					for (var index = 0; index < newHierarchy.Length; index++)
					{
						matches++;

						if (index == currentHierarchy.Length || currentHierarchy[index] != newHierarchy[index])
						{
							matches--;
							break;
						}
					}

					unwindDepth = currentElementOccurrence.Position < _lastElement.Position ? newHierarchy.Length - matches + 1 : newHierarchy.Length - matches;

					_lastElement = currentElementOccurrence;

					return true;
				}
			}

			/// <summary>
			/// The non-tracking lookup keeps no state, and Current stays the root context.
			/// </summary>
			private bool TryGetNextElement_WithoutParticleContextTracking(XmlReader reader, out XsdElement element)
			{
				return _rootContext.ModelGroup.TryGetElementByQualifiedName(new XmlQualifiedName(reader.LocalName, reader.NamespaceURI), out element);
			}

			/// <summary>
			/// Matches the element and pops unwindDepth contexts. It then pushes a new member
			/// container for each group on the element's chain that is not already open.
			/// </summary>
			private bool TryGetNextElement_WithParticleContextTracking(XmlReader reader, out XsdElement element)
			{
				var qname = new XmlQualifiedName(reader.LocalName, reader.NamespaceURI);

				int unwindDepth;
				XsdModelGroup[] modelGroupHierarchy;

				var success = TryGetElementFromDuplicateElementOccurrence(qname, out unwindDepth, out element, out modelGroupHierarchy);

				if (success)
				{
					for (var index = unwindDepth; index > 0; index--)
					{
						// When the root group does not repeat, the root context is never popped.
						if (_rootContext.ModelGroup.MaxOccurs <= 1 && _modelGroupContext.Count == 1)
						{
							break;
						}
						_modelGroupContext.Pop();
					}

					// If the root context itself was popped, the root group repeats: a new member
					// is added to its collection on the root container and becomes the base
					// context.
					if (_modelGroupContext.Count == 0)
					{
						var particleContainer = (StateCollection)_rootContainer
							.GetElement(_rootContext.ModelGroup.FieldInfo)
							.GetValue(_scope, _frameId, _stack);

						_currentContext = new ModelGroupStateContainer(_rootContext.ModelGroup, particleContainer.Add(_scope, _frameId, _stack));

						_modelGroupContext.Push(_currentContext);
					}
					else
					{
						_currentContext = _modelGroupContext.Peek();
					}

					if (modelGroupHierarchy[0] != _currentContext.ModelGroup)
					{
						// Walks the chain from the outermost group inward, so each new member is
						// created inside the container of the context pushed just before it.
						for (var index = modelGroupHierarchy.Length - 1; index >= 0; index--)
						{
							var nestedModelGroup = modelGroupHierarchy[index];

							if (!_modelGroupContext.Any((pair) => pair.ModelGroup == nestedModelGroup))
							{
								var particleContainer = (StateCollection)_currentContext.Container
									.GetElement(nestedModelGroup.FieldInfo)
									.GetValue(_scope, _frameId, _stack);

								_currentContext = new ModelGroupStateContainer(nestedModelGroup, particleContainer.Add(_scope, _frameId, _stack));

								_modelGroupContext.Push(_currentContext);
							}
						}
					}
				}
				return success;
			}

			/// <summary>
			/// Starts with only the root context on the stack. The duplicate-tracking tables are
			/// built only when the root group requires particle context tracking.
			/// </summary>
			public ParticleContext(StateContainer rootContainer, ModelGroupStateContainer rootContext, DependencyScope scope, long frameId, IValueStack stack)
			{
				_rootContainer = rootContainer;

				_rootContext = rootContext;

				_scope = scope;

				_frameId = frameId;

				_stack = stack;

				_currentContext = _rootContext;

				_modelGroupContext = new Stack<ModelGroupStateContainer>();
				_modelGroupContext.Push(_currentContext);

				_rootModelGroupHierarchy = new[] { _rootContext.ModelGroup };

				if (!_rootContext.ModelGroup.RequiresParticleContextTracking)
				{
					TryGetNextElement = TryGetNextElement_WithoutParticleContextTracking;
					return;
				}
				else
				{
					_elementTrackers = new Dictionary<XmlQualifiedName, DuplicateXmlElementTracker>();

					_modelGroupHierarchy = new Dictionary<XsdModelGroup, XsdModelGroup[]>();

					var modelGroups = new Dictionary<XsdModelGroup, XsdModelGroup>();

					var position = 0;

					MapDuplicateElements(_rootContext.ModelGroup, ref position, modelGroups);

					CreateModelGroupHierarchy(modelGroups);

					TryGetNextElement = TryGetNextElement_WithParticleContextTracking;
				}
			}

			public ModelGroupStateContainer Current
			{
				get
				{
					return _currentContext;
				}
			}

			public delegate TResult TryGetNextElementFunc<in TReader, TXsdElement, out TResult>(TReader reader, out TXsdElement element);

			/// <summary>
			/// Steps through one name's occurrences as matching elements arrive, keeping the index
			/// of the occurrence expected next.
			/// </summary>
			private sealed class DuplicateXmlElementTracker
			{
				public readonly List<DuplicateXmlElementOccurrence> DuplicateElements;

				private int CurrentElementIndex;

				public DuplicateXmlElementTracker()
				{
					DuplicateElements = new List<DuplicateXmlElementOccurrence>();
				}

				/// <summary>
				/// Moves past the current occurrence when the previous element sat at a later
				/// position, clamped to the last occurrence. Each call counts one use, and once the
				/// count reaches the element's MaxOccurs the next call moves on. Example: for A at
				/// positions 0 (MaxOccurs 1) and 2, the first A returns position 0 and the second
				/// returns position 2.
				/// </summary>
				public DuplicateXmlElementOccurrence GetCurrentElementOccurrence(DuplicateXmlElementOccurrence lastElementOccurrence)
				{
					DuplicateXmlElementOccurrence currentElementOccurrence;

					if (CurrentElementIndex < DuplicateElements.Count)
					{
						currentElementOccurrence = DuplicateElements[CurrentElementIndex];

						if (lastElementOccurrence != null && lastElementOccurrence.Position > currentElementOccurrence.Position)
						{
							CurrentElementIndex++;

							if (CurrentElementIndex >= DuplicateElements.Count)
							{
								CurrentElementIndex = DuplicateElements.Count - 1;
							}
							currentElementOccurrence = DuplicateElements[CurrentElementIndex];
						}
					}
					else
					{
						currentElementOccurrence = DuplicateElements[DuplicateElements.Count - 1];
					}

					currentElementOccurrence.CurrentElementOccurrence++;

					if (currentElementOccurrence.CurrentElementOccurrence >= currentElementOccurrence.Element.MaxOccurs && CurrentElementIndex < DuplicateElements.Count - 1)
					{
						CurrentElementIndex++;
					}
					return currentElementOccurrence;
				}
			}

			/// <summary>
			/// One place where an element name appears: the element particle, its enclosing group
			/// and its depth-first position.
			/// </summary>
			private sealed class DuplicateXmlElementOccurrence
			{
				public readonly XsdElement Element;

				public readonly XsdModelGroup ModelGroup;

				public readonly int Position;

				/// <summary>
				/// Counts how many times this occurrence has been matched; the tracker compares it
				/// with Element.MaxOccurs.
				/// </summary>
				public int CurrentElementOccurrence;

				public DuplicateXmlElementOccurrence(XsdElement element, XsdModelGroup modelGroup, int position)
				{
					Element = element;

					ModelGroup = modelGroup;

					Position = position;
				}
			}
		}
	}
}
