/*
 * Turns a compiled XML Schema set into an in-memory model of global types, elements and
 * attributes, then turns that model into entity and field definitions; it can also build the same
 * model from existing entity definitions with no schema at all. Create compiles the set and
 * registers empty shells for the global types and elements. It then fills simple types,
 * simple-typed elements, global attributes, complex types and complex-typed elements, in that
 * order, and at the end retries complex types whose extension base was not yet filled. The three
 * global dictionaries are the shared state: later steps resolve names through them, and built-in
 * XML Schema types are added to them the first time they are met. GetEntityDefsInfo walks the
 * finished model once, gives every entity and field a unique valid name, and caches the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Common.Xml.Schema.Xsd;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives;
using XmlQualifiedName = System.Xml.XmlQualifiedName;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.SchemaOperations
{
	internal sealed class XsdLoader
	{
		#region Class Fields

		/// <summary>
		/// Global types keyed by qualified name. Holds the schema's own simple and complex types
		/// plus built-in types added by CacheBuiltInXsdTypeAsGlobalType, so every lookup by name
		/// during loading finds the same shared instance.
		/// </summary>
		private readonly Dictionary<XmlQualifiedName, XsdType> _globalXsdTypes;
		/// <summary>
		/// Global elements, registered before any type is loaded so that ref elements built later
		/// by CreateXsdElement can copy their settings from the registered instance.
		/// </summary>
		private readonly Dictionary<XmlQualifiedName, XsdElement> _globalXsdElements;
		/// <summary>
		/// Global attributes, filled by CreateGlobalXsdAttributes before complex types load,
		/// because CreateXsdAttribute resolves attribute refs against this table and throws when a
		/// name is missing.
		/// </summary>
		private readonly Dictionary<XmlQualifiedName, XsdAttribute> _globalXsdAttributes;
		/// <summary>
		/// Supplies cached built-in simple and complex types, plus the empty qualified name and
		/// empty model group used as placeholders.
		/// </summary>
		private readonly XsdLoaderState _state;
		/// <summary>
		/// Loader options. This is null for loaders from CreateUnbound and CreateTempState, and
		/// those loaders never reach the methods that read it, because GetEntityDefsInfo stops
		/// early without a schema set.
		/// </summary>
		private readonly XsdLoaderSettings _settings;
		/// <summary>
		/// Compiled schema set. It stays null for loaders built without a schema, which makes
		/// GetEntityDefsInfo return null for them.
		/// </summary>
		private readonly XmlSchemaSet _set;
		/// <summary>
		/// Filled by the first GetEntityDefsInfo call and returned unchanged afterwards.
		/// </summary>
		private EntityDefsInfo _entityDefsInfo;

		private static readonly string[] _emptyStringArray;
		private static readonly XmlQualifiedNameInfo[] _emptyQNameArray;
		/// <summary>
		/// Names of the facet classes that may become field restrictions. The set is keyed by class
		/// name because LoadXsdSimpleType records each facet under facet.GetType().Name.
		/// </summary>
		private static readonly HashSet<string> _handledFacetTypes;
		/// <summary>
		/// Shared empty qualified name given to the anonymous complex types that
		/// CreateUnboundFields builds for complex fields.
		/// </summary>
		private static readonly XmlQualifiedName anonQName;
		#endregion

		#region Class Methods

		static XsdLoader()
		{
			anonQName = new XmlQualifiedName(null, null);
			_emptyStringArray = new string[0];
			_emptyQNameArray = new XmlQualifiedNameInfo[0];
			// Only these nine facet kinds pass CreateConstraints; any other facet recorded on a
			// simple type, such as totalDigits, is dropped.
			_handledFacetTypes = new HashSet<string>(new string[] {
				typeof(XmlSchemaEnumerationFacet).Name,
				typeof(XmlSchemaPatternFacet).Name,
				typeof(XmlSchemaMaxLengthFacet).Name,
				typeof(XmlSchemaMinLengthFacet).Name,
				typeof(XmlSchemaLengthFacet).Name,
				typeof(XmlSchemaMinInclusiveFacet).Name,
				typeof(XmlSchemaMaxInclusiveFacet).Name,
				typeof(XmlSchemaMinExclusiveFacet).Name,
				typeof(XmlSchemaMaxExclusiveFacet).Name
			});
		}

		private XsdLoader(XsdLoaderState state, XsdLoaderSettings settings, XmlSchemaSet set) : this(state, settings)
		{
			_set = set;
			// Compilation has to happen before any loading, because properties read later
			// (ElementSchemaType, AttributeUses, QualifiedName, BaseXmlSchemaType) are only filled
			// in by compiling. Schema errors therefore show up here as exceptions.
			_set.Compile();
		}

		private XsdLoader(XsdLoaderState state, XsdLoaderSettings settings)
		{
			_state = state;
			_settings = settings;
			_globalXsdTypes = new Dictionary<XmlQualifiedName, XsdType>();
			_globalXsdElements = new Dictionary<XmlQualifiedName, XsdElement>();
			_globalXsdAttributes = new Dictionary<XmlQualifiedName, XsdAttribute>();
		}

		/// <summary>
		/// Runs in three stages. First it names every entity candidate, reserving each name in
		/// uniqueNames. Next it builds one entity per candidate; this also collects the anonymous
		/// entities found along the way. Finally it inserts those anonymous entities directly after
		/// the entity that refers to them.
		/// </summary>
		private EntityDefsInfo GenerateEntityDefsInfo(RuleApplicationDef ruleAppDef)
		{
			string ruleAppName = string.Empty;
			if (ruleAppDef != null)
				ruleAppName = ruleAppDef.Name;

			EntityDefsInfo retValue = new EntityDefsInfo();
			// Starts from the root definition names that the rule application returns for the
			// given predicates, so generated entity names avoid them. With no rule application the
			// set starts empty.
			HashSet<string> uniqueNames = ruleAppDef == null ? new HashSet<string>() : ruleAppDef.GetUniqueRootDefNames(collection => !(collection is EntityDefCollection), def => true);
			Dictionary<XsdComplexType, string> validNameLookup = new Dictionary<XsdComplexType, string>();

			// A global element whose complex type is anonymous, or lies in the XML Schema
			// namespace, becomes an entity named after the element. The lookup is keyed by the
			// type, and the name is reserved at once so the next candidate cannot reuse it; for
			// example, a second "Order" becomes "Order_2".
			foreach (XsdElement element in _globalXsdElements.Where(pair => pair.Value.TypeDefinition.Type == XsdDirectiveType.ComplexType).Select(pair => pair.Value))
			{
				if (element.TypeDefinition.QualifiedName.IsEmpty || XsdDirectiveNames.IsXmlSchemaNamespace(element.TypeDefinition.QualifiedName))
				{
					string validName = GetValidName(element.QualifiedName.Name, ruleAppName, uniqueNames);

					validNameLookup[(XsdComplexType)element.TypeDefinition] = validName;
					uniqueNames.Add(validName);
				}
			}

			// Named complex types outside the XML Schema namespace become entities named after the
			// type, uniqued against everything already reserved.
			foreach (XsdComplexType complexType in _globalXsdTypes.Where(pair => pair.Value.Type == XsdDirectiveType.ComplexType).Select(pair => pair.Value).Cast<XsdComplexType>())
			{
				if (!XsdDirectiveNames.IsXmlSchemaNamespace(complexType.QualifiedName))
				{
					string validName = GetValidName(complexType.QualifiedName.Name, ruleAppName, uniqueNames);

					validNameLookup[complexType] = validName;
					uniqueNames.Add(validName);
				}
			}

			Stack<string> anonymousNameStack = new Stack<string>();
			List<EntityDefInfo> childAnonEntityList = new List<EntityDefInfo>();

			// ToArray takes a snapshot because building an entity can add anonymous complex types
			// to validNameLookup, and changing a dictionary while enumerating it throws.
			foreach (var pair in validNameLookup.ToArray())
			{
				anonymousNameStack.Push(pair.Value);

				// An anonymous type has no namespace of its own, so the first global element that
				// uses it supplies one; any other type uses its own namespace.
				string containerNamespace = pair.Key.QualifiedName.IsEmpty ?
						pair.Key.GlobalElementNames.First().Namespace :
						pair.Key.QualifiedName.Namespace;

				EntityDefInfo entityDefInfo = GenerateEntityDefInfo(pair.Value, pair.Key, containerNamespace, ruleAppName,childAnonEntityList,
					validNameLookup, uniqueNames, anonymousNameStack);

				retValue.EntityDefInfos.Add(entityDefInfo);

				anonymousNameStack.Pop();
			}

			// Anonymous entities created during field generation are keyed by name here. Their
			// names come from GetValidName against uniqueNames, so ToDictionary meets no duplicate
			// keys.
			Dictionary<string, EntityDefInfo> allAnonEntityDefInfos = childAnonEntityList.ToDictionary(entity => entity.Name);
			List<EntityDefInfo> anonParentEntities = retValue.EntityDefInfos.Cast<EntityDefInfo>().ToList();

			// Breadth-first placement. Each pass moves the anonymous entities referenced by the
			// current parents to just after their parent, and those children become the parents
			// for the next pass. An entity is removed from the lookup once placed, so it is placed
			// only once.
			while (anonParentEntities.Count > 0)
			{
				var nodes = new List<EntityDefInfo>();

				foreach (var anonParentEntity in anonParentEntities)
				{
					var childAnonEntities = new List<EntityDefInfo>();
					OrderAnonymousEntityDefInfosByParent(anonParentEntity, anonParentEntity, childAnonEntities, allAnonEntityDefInfos);

					int index = retValue.EntityDefInfos.IndexOf(anonParentEntity);

					// The child list arrives in reverse field order, and inserting each child at
					// index + 1 reverses it again. For example, fields A then B give the list [B,
					// A]; inserting B and then A leaves the order parent, A, B.
					foreach (EntityDefInfo childEntityInfo in childAnonEntities)
						retValue.EntityDefInfos.Insert(index + 1, childEntityInfo);

					nodes.AddRange(childAnonEntities);
				}

				anonParentEntities.Clear();
				anonParentEntities.AddRange(nodes);
			}

			retValue.Notes = _emptyStringArray;
			retValue.LastImportDateTime = DateTime.Now;

			return retValue;
		}

		/// <summary>
		/// Collects, into childAnonEntities, the anonymous entities that parent's fields refer to,
		/// recursing into Complex fields so that entities nested inside inline groups are found
		/// too. importedEntity is passed through unchanged.
		/// </summary>
		private static void OrderAnonymousEntityDefInfosByParent(EntityDefInfo importedEntity, IContainsFields parent, List<EntityDefInfo> childAnonEntities, Dictionary<string, EntityDefInfo> anonymousEntityLookup)
		{
			// Fields are walked backwards so that the later inserts in GenerateEntityDefsInfo
			// restore field order.
			foreach (FieldDefInfo fieldInfo in parent.Fields.Cast<FieldDefInfo>().Reverse())
			{
				EntityDefInfo entity;

				if (fieldInfo.DataType == DataType.Entity && anonymousEntityLookup.TryGetValue(fieldInfo.DataTypeEntityName, out entity))
				{
					childAnonEntities.Add(entity);
					anonymousEntityLookup.Remove(entity.Name);
				}
				else if (fieldInfo.DataType == DataType.Complex)
					OrderAnonymousEntityDefInfosByParent(importedEntity, fieldInfo, childAnonEntities, anonymousEntityLookup);
			}
		}

		/// <summary>
		/// Builds one entity and its fields. A type that is anonymous or in the XML Schema
		/// namespace takes its XML name and namespace from the first global element using it, or
		/// falls back to the entity name with no namespace when no global element uses it. A named
		/// type uses its own name and namespace.
		/// </summary>
		private EntityDefInfo GenerateEntityDefInfo(string entityName, XsdDirective xsdInfo, string containerNamespace, string ruleAppName,
			List<EntityDefInfo> collection, Dictionary<XsdComplexType, string> entityTypeInfos, HashSet<string> uniqueElementNames,
			Stack<string> anonymousNameStack)
		{
			XsdComplexType entityXsdComplexType = (XsdComplexType)(xsdInfo.Type == XsdDirectiveType.Element ? ((XsdElement)xsdInfo).TypeDefinition : xsdInfo);
			EntityDefInfo retValue;

			if (entityXsdComplexType.QualifiedName.IsEmpty || XsdDirectiveNames.IsXmlSchemaNamespace(entityXsdComplexType.QualifiedName))
			{
				if (entityXsdComplexType.GlobalElementNames.Count == 0)
				{
					retValue = new EntityDefInfo(entityName, entityName, null, false);
				}
				else
				{
					containerNamespace = entityXsdComplexType.GlobalElementNames.First().Namespace;
					retValue = new EntityDefInfo(entityName, entityXsdComplexType.GlobalElementNames.First().Name,
								 containerNamespace, false);
				}
			}
			else
			{
				retValue = new EntityDefInfo(entityName, entityXsdComplexType.QualifiedName.Name,
						 entityXsdComplexType.QualifiedName.Namespace, false);
			}

			retValue.SchemaSupportsDateAndDateTime = true;
			// Lists every global element that uses this type; the shared empty array is used when
			// there are none.
			retValue.XsdElements = entityXsdComplexType.GlobalElementNames.Count == 0 ? _emptyQNameArray :
				entityXsdComplexType.GlobalElementNames.Select(qname => new XmlQualifiedNameInfo(qname)).ToArray();

			// Field names only need to be unique within this entity, so a fresh peer set starts
			// here.
			HashSet<string> peerNames = new HashSet<string>();
			GenerateFieldDefInfos(collection, retValue, containerNamespace, ruleAppName, entityXsdComplexType, 
				entityTypeInfos, uniqueElementNames,  anonymousNameStack, peerNames);

			return retValue;
		}

		/// <summary>
		/// Attributes become fields first. After them comes either a single simple-content value
		/// field or the fields of the model group. peerNames covers both, so an element cannot take
		/// a field name already given to an attribute.
		/// </summary>
		private void GenerateFieldDefInfos(List<EntityDefInfo> collection, IContainsFields container, string containerNamespace,
			string ruleAppName, XsdComplexType entityXsdComplexTypeInfo,
			Dictionary<XsdComplexType, string> entityTypeInfos, HashSet<string> uniqueElementNames, Stack<string> anonymousNameStack,
			HashSet<string> peerNames)
		{
			foreach (XsdAttribute attribute in entityXsdComplexTypeInfo.Attributes.Select(pair => pair.Value))
			{
				var attributeTypeDefinition = attribute.TypeDefinition;
				// The field name is made unique against its peers and the container's own name,
				// while the raw attribute name is kept as the XML name. For example, attribute
				// "Id" with "Id" already taken gives field "Id_2" mapped to "Id".
				var field = new FieldDefInfo(container.Name, GetValidName(attribute.QualifiedName.Name, container.Name, peerNames), attributeTypeDefinition.DataType, attribute.QualifiedName.Name);

				if(!attributeTypeDefinition.QualifiedName.IsEmpty)
					field.SimpleTypeFullName = attributeTypeDefinition.QualifiedName.ToString();

				field.IsAttribute = true;
				peerNames.Add(field.Name);
				container.Fields.Add(field);

				// A namespace is recorded only when it differs from the container's, so fields in
				// the same namespace leave it unset.
				if (attribute.QualifiedName.Namespace != containerNamespace)
					field.Namespace = attribute.QualifiedName.Namespace;

				CreateConstraints(field, attributeTypeDefinition);
			}

			if (entityXsdComplexTypeInfo.HasSimpleContent)
				GenerateFieldDefInfosFromSimpleContent(entityXsdComplexTypeInfo, container, peerNames);
			else
				GenerateFieldDefInfosFromModelGroup(entityXsdComplexTypeInfo.ParticleGroup, collection, container,
					containerNamespace, ruleAppName, entityTypeInfos, uniqueElementNames, anonymousNameStack, peerNames);
		}

		/// <summary>
		/// Simple content yields a single field named "Value" (or "Value_2" and so on if that name
		/// is taken), typed by the content's simple type. Nothing is added when SimpleContentType
		/// is null.
		/// </summary>
		private void GenerateFieldDefInfosFromSimpleContent(XsdComplexType entityXsdComplexType,
			IContainsFields container, HashSet<string> peerNames)
		{
			XsdSimpleType simpleContent = entityXsdComplexType.SimpleContentType;

			if (simpleContent == null)
				return;

			FieldDefInfo field = new FieldDefInfo(container.Name, GetValidName("Value", container.Name, peerNames), simpleContent.DataType, null);

			if(!simpleContent.QualifiedName.IsEmpty)
				field.SimpleTypeFullName = simpleContent.QualifiedName.ToString();

			peerNames.Add(field.Name);
			container.Fields.Add(field);
			CreateConstraints(field, simpleContent);
		}

		private void GenerateFieldDefInfosFromGroupParticles(XsdModelGroup modelGroup, List<EntityDefInfo> collection,
			IContainsFields container, string containerNamespace, string ruleAppName,
			Dictionary<XsdComplexType, string> entityTypeInfos, HashSet<string> uniqueElementNames, Stack<string> anonymousNameStack, HashSet<string> peerNames)
		{
			// Nested model groups recurse into the same container. Every other particle is taken
			// to be an element and becomes one field.
			foreach (XsdParticle particle in modelGroup.Particles)
			{
				if (particle.Type == XsdDirectiveType.ModelGroup)
				{
					GenerateFieldDefInfosFromModelGroup((XsdModelGroup)particle, collection, container, containerNamespace,
						ruleAppName, entityTypeInfos, uniqueElementNames, anonymousNameStack, peerNames);

					continue;
				}

				var element = (XsdElement)particle;
				var simpleType = element.TypeDefinition.Type == XsdDirectiveType.SimpleType ? (XsdSimpleType)element.TypeDefinition : null;
				var complexType = element.TypeDefinition.Type == XsdDirectiveType.ComplexType ?
						(XsdComplexType)element.TypeDefinition : null;
				// Any element that is not simple-typed starts as an Entity field; the branches
				// below change this where needed.
				var fieldDataType = simpleType == null ? DataType.Entity : simpleType.DataType;
				var field = new FieldDefInfo(container.Name, GetValidName(element.QualifiedName.Name, container.Name, peerNames), fieldDataType, element.QualifiedName.Name);

				if(simpleType != null && !simpleType.QualifiedName.IsEmpty)
					field.SimpleTypeFullName = simpleType.QualifiedName.ToString();

				// An element is a collection if it repeats itself, or if its group repeats. The
				// exception is a group that gets its own fabricated collection field, because
				// there the repetition belongs to that wrapper.
				field.IsCollection = element.IsCollection || (modelGroup.IsModelGroupCollection &&
					!modelGroup.RequiresFabricatedModelGroupCollection);
				peerNames.Add(field.Name);
				container.Fields.Add(field);

				FieldDefInfo constraintTarget;

				// A repeating simple value becomes a Complex collection holding one "Value" field
				// with the reserved XML name, and constraints go onto that inner field.
				// CreateUnboundFields recognizes this shape and writes it back as a repeating
				// simple element.
				if (simpleType != null && field.IsCollection)
				{
					FieldDefInfo valueFieldDefInfo = new FieldDefInfo(container.Name, "Value", field.DataType, "ValueFieldReservedMappedName");
					
					field.DataType = DataType.Complex;
					field.Fields.Add(valueFieldDefInfo);
					constraintTarget = valueFieldDefInfo;
				}
				else
				    constraintTarget = field;

				CreateConstraints(constraintTarget, simpleType);

				if (element.QualifiedName.Namespace != containerNamespace)
					field.Namespace = element.QualifiedName.Namespace;

				// Simple-typed elements are complete at this point.
				if (complexType == null)
					continue;

				// A ref element only links to the referenced type's entity name, if that type was
				// given one. No nested fields or entities are generated for it.
				if (element.IsRefElement)
				{
					string entityName;

					if (entityTypeInfos.TryGetValue((XsdComplexType)element.TypeDefinition, out entityName))
						field.DataTypeEntityName = entityName;

					continue;
				}

				// An anonymous complex type becomes either a separate entity or an inline Complex
				// field with its own peer set, depending on AnonymousComplexTypesAsEntities. A
				// separate entity is added to collection and later placed after its parent by
				// GenerateEntityDefsInfo.
				if (complexType.IsAnonymous)
				{
					anonymousNameStack.Push(element.QualifiedName.Name);

					if (_settings.AnonymousComplexTypesAsEntities)
					{
						// Entity names are uniqued against the names shared across the whole
						// import, not against this container's field names.
						string validName = GetValidName(element.QualifiedName.Name, ruleAppName, uniqueElementNames);

						entityTypeInfos[complexType] = validName;
						uniqueElementNames.Add(validName);

						EntityDefInfo entityDefInfo = GenerateEntityDefInfo(validName, complexType, containerNamespace, ruleAppName, collection,
							 entityTypeInfos, uniqueElementNames,  anonymousNameStack);

						collection.Add(entityDefInfo);
						field.DataTypeEntityName = validName;
					}
					else
					{
						field.DataType = DataType.Complex;

						HashSet<string> subPeerNames = new HashSet<string>();
						GenerateFieldDefInfos(collection, field, containerNamespace, ruleAppName, complexType,
							  entityTypeInfos, uniqueElementNames,  anonymousNameStack, subPeerNames);
					}

					anonymousNameStack.Pop();
					continue;
				}

				// Content typed as anyType is kept as a String field.
				if (((XsdComplexType)element.TypeDefinition).IsAnyType)
				{
					field.DataType = DataType.String;
					continue;
				}

				string subEntityName;

				// A named complex type links to its entity when it was given a name; otherwise the
				// field stays Entity with no entity name.
				if (entityTypeInfos.TryGetValue(complexType, out subEntityName))
					field.DataTypeEntityName = subEntityName;
			}
		}

		/// <summary>
		/// When the group reports that it needs a fabricated collection, a Complex collection field
		/// wraps its particles and starts a fresh peer set. Otherwise the particles are added
		/// straight to the container with the existing peers.
		/// </summary>
		private void GenerateFieldDefInfosFromModelGroup(XsdModelGroup modelGroup, List<EntityDefInfo> collection, IContainsFields container,
			string containerNamespace, string ruleAppName, Dictionary<XsdComplexType, string> entityTypeInfos,
			HashSet<string> uniqueElementNames, Stack<string> anonymousNameStack, HashSet<string> peerNames)
		{
			if(modelGroup.RequiresFabricatedModelGroupCollection)
			{
				string fieldName;

				// When SchemaUtils recognizes a fabricated name, the field is named after the
				// group type, for example "Sequence". Otherwise the name is taken from the text
				// after the ten-character "[xs:group:" prefix up to the next colon, so
				// "[xs:group:Address:1]" gives "Address".
				if (SchemaUtils.IsFabricatedModelGroupCollectionName(modelGroup.QualifiedName.Name))
					fieldName = GetValidName(modelGroup.GroupType.ToString(), container.Name, peerNames);
				else
				    fieldName = GetValidName(modelGroup.QualifiedName.Name.Substring(10, modelGroup.QualifiedName.Name.IndexOf(':', 10) - 10), container.Name, peerNames);

				FieldDefInfo field = new FieldDefInfo(container.Name, fieldName, DataType.Complex, modelGroup.QualifiedName.Name)
				{
					IsCollection = true,
				};

				peerNames.Add(field.Name);
				container.Fields.Add(field);
				GenerateFieldDefInfosFromGroupParticles(modelGroup, collection, field, containerNamespace, ruleAppName,
					entityTypeInfos, uniqueElementNames, anonymousNameStack, new HashSet<string>());
				return;
			}

			GenerateFieldDefInfosFromGroupParticles(modelGroup, collection, container, containerNamespace, ruleAppName,
				 entityTypeInfos, uniqueElementNames, anonymousNameStack, peerNames);
		}

		/// <summary>
		/// Copies the handled facets onto field.Restrictions. Enumeration facets are kept only when
		/// value-list binding or constraint creation is turned on. Restrictions is left untouched
		/// when there is no simple type or no facet list.
		/// </summary>
		private void CreateConstraints(FieldDefInfo field, XsdSimpleType simpleType)
		{
			if (simpleType != null && simpleType.Facets != null)
				field.Restrictions = simpleType.Facets
					.Where(facet => _handledFacetTypes.Contains(facet.FacetTypeName))
					.Where(facet => facet.FacetTypeName != typeof(XmlSchemaEnumerationFacet).Name
						|| (_settings.BindFieldsToValueLists || _settings.CreateConstraints))
					.Select(facet => new RestrictionInfo(facet.FacetTypeName, facet.Value))
					.ToArray();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Builds a model from existing entity definitions without a schema. The first pass gives
		/// every entity a named complex type and a global element of the same name with no
		/// namespace. The second pass builds fields, so entity references resolve whatever order
		/// the entities come in.
		/// </summary>
		public static XsdLoader CreateUnbound(XsdLoaderState state, IEnumerable<IContainerInfo> entities, bool allowCollectionIndent)
		{
			XsdLoader retValue = new XsdLoader(state, null);
			Dictionary<string, XsdComplexType> entityXsdComplexTypeLookup = new Dictionary<string, XsdComplexType>();

			foreach (IContainerInfo entity in entities)
			{
				XmlQualifiedName name = new XmlQualifiedName(entity.Name, string.Empty);
				XsdComplexType complexType = new XsdComplexType
				{
					DerivationMethod = XsdDerivationMethod.None,
					QualifiedName = new XmlQualifiedName(entity.Name, string.Empty)
				};

				entityXsdComplexTypeLookup[entity.Name] = complexType;
				retValue._globalXsdTypes[name] = complexType;
				retValue._globalXsdElements[name] = new XsdElement
				{
					Form = XsdForm.Qualified,
					MinOccurs = 0,
					MaxOccurs = 1,
					QualifiedName = complexType.QualifiedName,
					TypeDefinition = complexType
				};
				// Links the type back to its global element, as Create does for schema elements.
				complexType.GlobalElementNames.Add(retValue._globalXsdElements[name].QualifiedName);
			}

			foreach (IContainerInfo entity in entities)
			{
				XsdComplexType complexType;

				if (entityXsdComplexTypeLookup.TryGetValue(entity.Name, out complexType))
					retValue.CreateUnboundFields(entity, complexType, entityXsdComplexTypeLookup, allowCollectionIndent);
			}

			return retValue;
		}

		/// <summary>
		/// Replaces the parent's particle group with one sequence whose particles follow the order
		/// of NonSystemFields; temp fields are skipped.
		/// </summary>
		private void CreateUnboundFields(IContainerInfo parent, XsdComplexType parentComplexType, Dictionary<string, XsdComplexType> entityXsdComplexTypeLookup, bool allowCollectionIndent)
		{
			parentComplexType.ParticleGroup = new XsdModelGroup
			{
				GroupType = XsdGroupType.Sequence,
				MinOccurs = 1,
				MaxOccurs = 1
			};

			foreach (IFieldInfo field in parent.NonSystemFields)
			{
				if(field.IsMarkedAsTempField)
					continue;

				// A complex field or complex collection becomes an optional element with a nested
				// anonymous type; it is unbounded when the field is a collection.
				if (field.IsComplexField || field.IsComplexCollection)
				{
					XsdElement fieldElement = new XsdElement
						{
							Form = XsdForm.Qualified,
							IsNillable = false,
							MaxOccurs = field.IsCollection ? int.MaxValue : 1,
							MinOccurs = 0,
							QualifiedName = new XmlQualifiedName(field.Name, string.Empty),
						};
					parentComplexType.ParticleGroup.Particles.Add(fieldElement);

					// Describes the field's members: the collection's member type for a
					// collection, otherwise the field's own type.
					IContainerInfo volatileContainerInfo = field.IsCollection ? (IContainerInfo)((ICollectionInfo)field.DataType).MemberDataType : (IContainerInfo)field.DataType;

					// Reverses the wrapper made by GenerateFieldDefInfosFromGroupParticles. A
					// collection whose only non-temp field is "Value", with the reserved XML name,
					// is written as a repeating simple-typed element. This applies only when the
					// parent has BoundClassInfo.
					if (field.IsCollection && parent.BoundClassInfo != null)
					{
						if (volatileContainerInfo.NonSystemFields.Where(field1 => !field1.IsMarkedAsTempField).Count() == 1)
						{
							IFieldInfo firstNonSystemField = volatileContainerInfo.NonSystemFields.FirstOrDefault(field2 => field2.Name == "Value");

							if (firstNonSystemField != null && firstNonSystemField.XmlName == "ValueFieldReservedMappedName")
							{
								fieldElement.TypeDefinition = _state.GetCachedXsdSimpleType(firstNonSystemField.DataType);
								continue;
							}
						}
					}

					var subComplexType = new XsdComplexType
					{
						DerivationMethod = XsdDerivationMethod.None,
						QualifiedName = anonQName
					};
					fieldElement.TypeDefinition = subComplexType;

					CreateUnboundFields(volatileContainerInfo, subComplexType, entityXsdComplexTypeLookup, allowCollectionIndent);
					continue;
				}

				// With indenting allowed and requested, an entity field becomes a wrapper element
				// that appears exactly once, holding a sequence with one entity element named
				// after the entity type. Without it, the field becomes a single element named
				// after the field.
				if (field.IsEntityField || field.IsEntityCollection)
				{
					if (allowCollectionIndent && field.XmlIndentCollectionMembers)
					{
						XsdElement collectionElement = new XsdElement
						{
							Form = XsdForm.Qualified,
							IsNillable = false,
							MinOccurs = 1,
							MaxOccurs = 1,
							QualifiedName = new XmlQualifiedName(field.Name, string.Empty)
						};
						parentComplexType.ParticleGroup.Particles.Add(collectionElement);
						XsdComplexType collectionComplexType = new XsdComplexType
						{
							ParticleGroup = new XsdModelGroup
							{
								GroupType = XsdGroupType.Sequence,
							}
						};
						collectionElement.TypeDefinition = collectionComplexType;
						XsdElement entityElement = new XsdElement
						{
							Form = XsdForm.Qualified,
							IsNillable = false,
							MinOccurs = 0,
							MaxOccurs = field.IsCollection ? int.MaxValue : 1
						};
						collectionComplexType.ParticleGroup.Particles.Add(entityElement);
						XsdComplexType subComplexType;
						var memberContainer = field.IsCollection
										 ? (ContainerInfo)((CollectionInfo)field.DataType).MemberDataType
										 : (ContainerInfo)field.DataType;

						if (entityXsdComplexTypeLookup.TryGetValue(memberContainer.Name, out subComplexType))
						{
							entityElement.TypeDefinition = subComplexType;
							entityElement.QualifiedName = subComplexType.QualifiedName;
						}
					}
					else
					{
						XsdElement entityElement = new XsdElement
						{
							Form = XsdForm.Qualified,
							IsNillable = false,
							MinOccurs = 0,
							MaxOccurs = field.IsCollection ? int.MaxValue : 1,
							QualifiedName = new XmlQualifiedName(field.Name, string.Empty)
						};
						XsdComplexType subComplexType;
						var memberContainer = field.IsCollection
										 ? (ContainerInfo)((CollectionInfo)field.DataType).MemberDataType
										 : (ContainerInfo)field.DataType;

						if (entityXsdComplexTypeLookup.TryGetValue(memberContainer.Name, out subComplexType))
							entityElement.TypeDefinition = subComplexType;

						parentComplexType.ParticleGroup.Particles.Add(entityElement);
					}

					continue;
				}

				// Plain values become optional unqualified attributes when XmlIsAttribute is set,
				// and otherwise optional single elements; both are typed from the state's cached
				// simple types.
				if (field.XmlIsAttribute)
				{
					XsdAttribute attrElement = new XsdAttribute
					{
						Form = XsdForm.Unqualified,
						Use = XsdAttributeUse.Optional,
						QualifiedName = new XmlQualifiedName(field.Name, string.Empty),
						TypeDefinition = _state.GetCachedXsdSimpleType(field.DataType),
					};
					parentComplexType.Attributes[attrElement.QualifiedName] = attrElement;
				}
				else
				{
					XsdElement valueElement = new XsdElement
					{
						Form = XsdForm.Qualified,
						IsNillable = false,
						MaxOccurs = 1,
						MinOccurs = 0,
						QualifiedName = new XmlQualifiedName(field.Name, string.Empty),
						TypeDefinition = _state.GetCachedXsdSimpleType(field.DataType)
					};
					parentComplexType.ParticleGroup.Particles.Add(valueElement);
				}
			}
		}

		public static XsdLoader Create(XsdLoaderState state, XsdLoaderSettings settings, string xsdUri)
		{
			return Create(state, settings, LoadXmlSchemaFromUri(xsdUri));
		}

		/// <summary>
		/// Reads one schema document into a new set. With a null validation handler, XmlSchema.Read
		/// throws on malformed schema content. The set is compiled later, by the loader
		/// constructor.
		/// </summary>
		internal static XmlSchemaSet LoadXmlSchemaFromUri(string xsdUri)
		{
			XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();
			using (XmlReader reader = XmlReader.Create(xsdUri))
				xmlSchemaSet.Add(XmlSchema.Read(reader, null));

			return xmlSchemaSet;
		}

		public static XsdLoader Create(XsdLoaderState state, XsdLoaderSettings settings, XmlSchemaSet set)
		{
			XsdLoader retValue = new XsdLoader(state, settings, set);

			// Shells are created first so that every later lookup by name finds an instance, even
			// for types that have not been loaded yet.
			retValue.CreateGlobalXsdTypes();
			retValue.CreateGlobalXsdElements();

			// ToArray takes a snapshot because loading a simple type can add built-in base types
			// to _globalXsdTypes during the loop.
			foreach (XsdSimpleType simpleType in retValue._globalXsdTypes
				.Where(pair => pair.Value.Type == XsdDirectiveType.SimpleType)
				.Select(pair => pair.Value)
				.ToArray()
				.Cast<XsdSimpleType>()
			)
			{
				retValue.LoadXsdSimpleType(simpleType, (XmlSchemaSimpleType)retValue._set.GlobalTypes[simpleType.QualifiedName]);
			}

			// Simple-typed global elements load their type from the element's compiled schema type
			// and record the element name on that type.
			foreach (XsdElement element in retValue._globalXsdElements
				.Where(pair => pair.Value.TypeDefinition.Type == XsdDirectiveType.SimpleType)
				.Select(pair => pair.Value)
			)
			{
				retValue.LoadXsdElement(element, (XmlSchemaElement)retValue._set.GlobalElements[element.QualifiedName], null);
				((XsdSimpleType)element.TypeDefinition).GlobalElementNames.Add(element.QualifiedName);
			}

			// Global attributes are created after simple types, whose instances they reuse, and
			// before complex types, whose attribute refs are resolved against
			// _globalXsdAttributes.
			retValue.CreateGlobalXsdAttributes();

			var deferrals = new DeferredExtensionComplexTypes();

			// A complex type that extends a base not yet populated is queued in deferrals rather
			// than filled.
			foreach (XsdComplexType complexType in retValue._globalXsdTypes
				.Where(pair => pair.Value.Type == XsdDirectiveType.ComplexType)
				.Select(pair => pair.Value)
				.ToArray()
				.Cast<XsdComplexType>()
			)
			{
				retValue.LoadXsdComplexType(complexType, (XmlSchemaComplexType)retValue._set.GlobalTypes[complexType.QualifiedName], deferrals);
			}

			// GlobalElementNames recorded here are what GenerateEntityDefsInfo and
			// GenerateEntityDefInfo use to name and place entities.
			foreach (XsdElement element in retValue._globalXsdElements
				.Where(pair => pair.Value.TypeDefinition.Type == XsdDirectiveType.ComplexType)
				.Select(pair => pair.Value)
			)
			{
				retValue.LoadXsdElement(element, (XmlSchemaElement)retValue._set.GlobalElements[element.QualifiedName], deferrals);
				((XsdComplexType)element.TypeDefinition).GlobalElementNames.Add(element.QualifiedName);
			}

			// Retries the queued extensions now that their bases may be populated.
			deferrals.ResolveDependencies(retValue);
			return retValue;
		}

		/// <summary>
		/// With embedded schemas, EmbeddedXmlSchema builds one schema whose includes come from the
		/// embedded list; otherwise the schema is read from the definition's path. Neither path
		/// compiles the set.
		/// </summary>
		public static XmlSchemaSet GetXmlSchemaSet(XmlSchemaDef xmlSchemaDef)
		{
			if (xmlSchemaDef.UseEmbeddedXsd)
			{
				XmlSchema xmlSchema = EmbeddedXmlSchema.AssignXmlSchemaIncludesFromEmbeddedXmlSchemaList(xmlSchemaDef.EmbeddedSchemas);
				XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();

				xmlSchemaSet.Add(xmlSchema);
				return xmlSchemaSet;
			}

			return LoadXmlSchemaFromUri(xmlSchemaDef.GetXsdPath());
		}

		/// <summary>
		/// Parses the schema text stored with the connection's entity definitions into a new,
		/// uncompiled set.
		/// </summary>
		public static XmlSchemaSet GetXmlSchemaSet(DatabaseConnection databaseConnectionSchemaDef)
		{
			XmlSchema xmlSchemaObject;
			StringReader stringReader = new StringReader(databaseConnectionSchemaDef.EntityDefsInfo.XmlSchemaString);
			using (XmlReader xmlReader = XmlReader.Create(stringReader))
				xmlSchemaObject = XmlSchema.Read(xmlReader, null);
			XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();

			xmlSchemaSet.Add(xmlSchemaObject);
			return xmlSchemaSet;
		}

		/// <summary>
		/// Queue of complex types that extend a base not yet populated, keyed by the base's
		/// qualified name, each kept with its schema definition so that it can be reloaded later.
		/// </summary>
		private sealed class DeferredExtensionComplexTypes
		{
			private readonly Dictionary<XmlQualifiedName, List<Tuple<XsdComplexType, XmlSchemaComplexType>>> _extensionDependents;

			public DeferredExtensionComplexTypes()
			{
				_extensionDependents = new Dictionary<XmlQualifiedName, List<Tuple<XsdComplexType, XmlSchemaComplexType>>>();
			}

			public void Add(XmlQualifiedName baseTypeQName, XsdComplexType complexType, XmlSchemaComplexType schemaComplexType)
			{
				List<Tuple<XsdComplexType, XmlSchemaComplexType>> extensionTypes;

				if (!_extensionDependents.TryGetValue(baseTypeQName, out extensionTypes))
					_extensionDependents[baseTypeQName] = extensionTypes = new List<Tuple<XsdComplexType, XmlSchemaComplexType>>();

				extensionTypes.Add(new Tuple<XsdComplexType, XmlSchemaComplexType>(complexType, schemaComplexType));
			}

			/// <summary>
			/// Repeats passes while the total queued count keeps shrinking. For example, with A
			/// populated, B extends A and C extends B: a pass that reaches key B before B is loaded
			/// skips C, loads B under key A, and the next pass loads C. Entries whose base never
			/// gets populated are left in place.
			/// </summary>
			public void ResolveDependencies(XsdLoader loader)
			{
				// Starting at int.MaxValue makes the first pass always run; with nothing queued,
				// that pass finds 0 and the loop ends.
				int currSize = int.MaxValue;
				int newSize = _extensionDependents.Sum(pair => pair.Value.Count);

				while (newSize < currSize)
				{
					currSize = newSize;
					// ToArray takes a snapshot because entries are removed during the pass and
					// reloading can queue new ones.
					foreach (var pair in _extensionDependents.ToArray())
					{
						XsdType baseType;

						if (loader._globalXsdTypes.TryGetValue(pair.Key, out baseType) && baseType.IsPopulated)
						{
							foreach (var tuple in pair.Value.ToArray())
							{
								// A dependent that some other path already populated is dropped
								// without being loaded again.
								if (tuple.Item1.IsPopulated)
								{
									_extensionDependents[pair.Key].Remove(tuple);
									continue;
								}

								loader.LoadXsdComplexType(tuple.Item1, tuple.Item2, this);

								if (tuple.Item1.IsPopulated)
									_extensionDependents[pair.Key].Remove(tuple);
							}

							if (pair.Value.Count == 0)
								_extensionDependents.Remove(pair.Key);
						}
					}

					newSize = _extensionDependents.Sum(pair => pair.Value.Count);
				}
			}
		}

		public bool TryGetGlobalXsdType(XmlQualifiedName qname, out XsdType xsdType)
		{
			return _globalXsdTypes.TryGetValue(qname, out xsdType);
		}

		public bool TryGetGlobalXsdElement(XmlQualifiedName qname, out XsdElement element)
		{
			return _globalXsdElements.TryGetValue(qname, out element);
		}

		/// <summary>
		/// The string overloads look up names with no namespace.
		/// </summary>
		public bool TryGetGlobalXsdType(string entityName, out XsdType type)
		{
			return _globalXsdTypes.TryGetValue(new XmlQualifiedName(entityName), out type);
		}

		public bool TryGetGlobalXsdElement(string entityName, out XsdElement element)
		{
			return _globalXsdElements.TryGetValue(new XmlQualifiedName(entityName), out element);
		}

		public static XsdLoader CreateTempState(XsdLoaderState state, IEnumerable<EntityDef> entities)
		{
			return new XsdLoader(state, null);
		}

		/// <summary>
		/// Groups complex types by the local name of the element particles that use them. Only
		/// elements with a complex type and no FieldInfo count, and both global elements and global
		/// types are used as starting points.
		/// </summary>
		public IDictionary<string, List<XsdComplexType>> FindUncorrelatedParentParticleCandidates()
		{
			var retValue = new Dictionary<string, List<XsdComplexType>>();
			var checkedComplexTypes = new HashSet<XsdComplexType>();

			foreach (var complexType in _globalXsdElements.Where(pair => pair.Value.TypeDefinition.Type == XsdDirectiveType.ComplexType).Select(pair => (XsdComplexType)pair.Value.TypeDefinition))
				FindUncorrelatedParentParticleCandidates(retValue, complexType, checkedComplexTypes);

			foreach (var complexType in _globalXsdTypes.Where(pair => pair.Value.Type == XsdDirectiveType.ComplexType).Select(pair => pair.Value).Cast<XsdComplexType>())
				FindUncorrelatedParentParticleCandidates(retValue, complexType, checkedComplexTypes);

			return retValue;
		}

		private static void FindUncorrelatedParentParticleCandidates(Dictionary<string, List<XsdComplexType>> candidates, XsdComplexType complexType, HashSet<XsdComplexType> checkedComplexTypes)
		{
			// Each complex type is visited once, which also stops recursion on types that contain
			// themselves.
			if (checkedComplexTypes.Contains(complexType))
				return;

			checkedComplexTypes.Add(complexType);

			foreach (XsdElement element in complexType.ParticleGroup.Particles
					.Where(particle => particle.FieldInfo == null && particle.Type == XsdDirectiveType.Element
						&& ((XsdElement)particle).TypeDefinition != null
						&& ((XsdElement)particle).TypeDefinition.Type == XsdDirectiveType.ComplexType)
					.Cast<XsdElement>())
			{
				List<XsdComplexType> types;

				if (!candidates.TryGetValue(element.QualifiedName.Name, out types))
					candidates[element.QualifiedName.Name] = types = new List<XsdComplexType>();

				types.Add((XsdComplexType)element.TypeDefinition);
				FindUncorrelatedParentParticleCandidates(candidates, (XsdComplexType)element.TypeDefinition, checkedComplexTypes);
			}
		}

		/// <summary>
		/// Only the first call generates, so later calls return that result whatever ruleAppDef
		/// they pass. Loaders without a schema set always return null.
		/// </summary>
		public EntityDefsInfo GetEntityDefsInfo(RuleApplicationDef ruleAppDef)
		{
			if (_entityDefsInfo == null && _set != null)
				_entityDefsInfo = GenerateEntityDefsInfo(ruleAppDef);

			return _entityDefsInfo;
		}

		#endregion

		#region Global Schema Loading

		/// <summary>
		/// Adds a built-in XML Schema type to the global table the first time it is seen, so later
		/// lookups reuse the same instance. Other types, and names already present, are ignored.
		/// </summary>
		private void CacheBuiltInXsdTypeAsGlobalType(XsdType xsdType)
		{
			if (XsdDirectiveNames.IsXmlSchemaNamespace(xsdType.QualifiedName) && !_globalXsdTypes.ContainsKey(xsdType.QualifiedName))
				_globalXsdTypes[xsdType.QualifiedName] = xsdType;
		}

		private void CreateGlobalXsdTypes()
		{
			foreach (XmlSchemaType schemaType in _set.GlobalTypes.Values.OfType<XmlSchemaType>())
			{
				if (schemaType is XmlSchemaSimpleType)
				{
					XmlSchemaSimpleType schemaSimpleType = (XmlSchemaSimpleType)schemaType;

					_globalXsdTypes[schemaSimpleType.QualifiedName] = CreateXsdSimpleType(schemaSimpleType);
				}
				else if (schemaType is XmlSchemaComplexType)
				{
					XmlSchemaComplexType schemaComplexType = (XmlSchemaComplexType)schemaType;

					// Complex types from the XML Schema namespace are not registered here; they
					// come from the state's cache when needed.
					if (schemaComplexType.QualifiedName.Namespace == "http://www.w3.org/2001/XMLSchema")
						continue;

					_globalXsdTypes[schemaComplexType.QualifiedName] = CreateXsdComplexType(schemaComplexType);
				}
			}
		}

		private void CreateGlobalXsdElements()
		{
			foreach (XmlSchemaElement schemaElement in _set.GlobalElements.Values.OfType<XmlSchemaElement>())
			{
				XsdElement xsdElement;

				// An element typed as anyType gets a placeholder complex type with the state's
				// empty name. LoadXsdElement later swaps any type reporting IsAnyType for the
				// state's cached type.
				if (schemaElement.ElementSchemaType != null && schemaElement.ElementSchemaType.QualifiedName == XsdDirectiveNames.AnyType)
				{
					xsdElement = new XsdElement
					{
						Form = GetCompiledElementForm(schemaElement),
						QualifiedName = schemaElement.QualifiedName,
						MinOccurs = GetParticleOccurrance(schemaElement.MinOccurs),
						MaxOccurs = GetParticleOccurrance(schemaElement.MaxOccurs),
						TypeDefinition = new XsdComplexType
						{
							QualifiedName = _state.EmptyXsdQualifiedName,
							DerivationMethod = XsdDerivationMethod.Restriction
						}
					};
				}
				else
					xsdElement = CreateXsdElement(schemaElement);

				_globalXsdElements[schemaElement.QualifiedName] = xsdElement;
				CacheBuiltInXsdTypeAsGlobalType(xsdElement.TypeDefinition);
			}
		}

		private void CreateGlobalXsdAttributes()
		{
			foreach (XmlSchemaAttribute schemaAttribute in _set.GlobalAttributes.Values.Cast<XmlSchemaAttribute>())
			{
				XsdAttribute xsdAttribute = CreateXsdAttribute(schemaAttribute);
				LoadXsdSimpleType(xsdAttribute.TypeDefinition, schemaAttribute.AttributeSchemaType);

				CacheBuiltInXsdTypeAsGlobalType(xsdAttribute.TypeDefinition);
				_globalXsdAttributes[schemaAttribute.QualifiedName] = xsdAttribute;
			}
		}

		/// <summary>
		/// Built-in types come from the state's cache. Any other type gets a new, unpopulated
		/// shell, and an anonymous one takes the namespace of its nearest enclosing element. The
		/// derivation cast relies on the two enums having matching values.
		/// </summary>
		private XsdComplexType CreateXsdComplexType(XmlSchemaComplexType schemaComplexType)
		{
			if (schemaComplexType.QualifiedName.Namespace == "http://www.w3.org/2001/XMLSchema")
				return _state.GetCachedXsdComplexType(schemaComplexType.QualifiedName);

			XsdComplexType retValue = new XsdComplexType
			{
				QualifiedName = schemaComplexType.QualifiedName
			};
			string parentNamespace;

			if (schemaComplexType.QualifiedName.IsEmpty && FindAnonymousComplexTypeParentNamespace(schemaComplexType, out parentNamespace))
				retValue.AnonymousParentNamespace = parentNamespace;

			retValue.IsAbstract = schemaComplexType.IsAbstract;
			retValue.IsMixed = schemaComplexType.IsMixed;
			retValue.DerivationMethod = (XsdDerivationMethod)schemaComplexType.DerivedBy;
			return retValue;
		}

		private XsdSimpleType CreateXsdSimpleType(XmlSchemaSimpleType schemaSimpleType)
		{
			if (schemaSimpleType.QualifiedName.Namespace == "http://www.w3.org/2001/XMLSchema")
				return _state.GetCachedXsdSimpleType(schemaSimpleType.QualifiedName);

			return new XsdSimpleType
			{
				QualifiedName = schemaSimpleType.QualifiedName,
				DerivationMethod = (XsdDerivationMethod)schemaSimpleType.DerivedBy,
			};
		}

		private XsdAttribute CreateXsdAttribute(XmlSchemaAttribute schemaAttribute)
		{
			// Returns null when the attribute has no compiled schema type;
			// LoadXsdComplexTypeAttributes skips such attributes.
			if (schemaAttribute.AttributeSchemaType == null)
				return null;

			XsdAttribute retValue = new XsdAttribute();

			// A ref attribute copies its default and type from the registered global attribute,
			// and throws when that global is not registered.
			if (!schemaAttribute.RefName.IsEmpty)
			{
				XsdAttribute referencedAttribute;

				if (_globalXsdAttributes.TryGetValue(schemaAttribute.RefName, out referencedAttribute))
				{
					retValue.DefaultValue = referencedAttribute.DefaultValue;
					retValue.TypeDefinition = referencedAttribute.TypeDefinition;
				}
				else
				    throw new Exception(string.Format("Unable to find referenced global attribute: {0}", schemaAttribute.RefName));
			}
			else
			{
				XsdType referencedType;

				// A named simple type reuses the global instance; an anonymous or unregistered
				// type gets a new shell.
				if (_globalXsdTypes.TryGetValue(schemaAttribute.AttributeSchemaType.QualifiedName, out referencedType) &&
					referencedType.Type == XsdDirectiveType.SimpleType)
					retValue.TypeDefinition = (XsdSimpleType)referencedType;
				else
					retValue.TypeDefinition = CreateXsdSimpleType(schemaAttribute.AttributeSchemaType);

				retValue.DefaultValue = schemaAttribute.DefaultValue;
			}

			retValue.QualifiedName = schemaAttribute.QualifiedName;
			retValue.Form = GetCompliledAttributeForm(schemaAttribute);
			// An attribute with no use setting is treated as optional, which is the XML Schema
			// default.
			retValue.Use = (XsdAttributeUse)(schemaAttribute.Use == XmlSchemaUse.None ? XmlSchemaUse.Optional : schemaAttribute.Use);

			return retValue;
		}

		/// <summary>
		/// Returns null when the element has no compiled type. For a ref element whose global is
		/// not registered, only the name and occurrences are set.
		/// </summary>
		private XsdElement CreateXsdElement(XmlSchemaElement schemaElement)
		{
			if (schemaElement.ElementSchemaType == null)
				return null;

			XsdElement retValue = new XsdElement();

			if (!schemaElement.RefName.IsEmpty)
			{
				XsdElement referencedElement;

				if (_globalXsdElements.TryGetValue(schemaElement.RefName, out referencedElement))
				{
					retValue.DefaultValue = referencedElement.DefaultValue;
					retValue.IsAbstract = referencedElement.IsAbstract;
					retValue.IsNillable = referencedElement.IsNillable;
					retValue.TypeDefinition = referencedElement.TypeDefinition;
					retValue.Ref = referencedElement;
					retValue.Form = referencedElement.Form;
				}
			}
			else
			{
				XsdType type;

				// A type not in the global table gets a new shell that is not added to the table.
				if (!_globalXsdTypes.TryGetValue(schemaElement.ElementSchemaType.QualifiedName, out type))
				{
					if (schemaElement.ElementSchemaType is XmlSchemaSimpleType)
						type = CreateXsdSimpleType((XmlSchemaSimpleType)schemaElement.ElementSchemaType);
					else
					    type = CreateXsdComplexType((XmlSchemaComplexType)schemaElement.ElementSchemaType);
				}

				retValue.DefaultValue = schemaElement.DefaultValue;
				retValue.IsAbstract = schemaElement.IsAbstract;
				retValue.IsNillable = schemaElement.IsNillable;
				retValue.TypeDefinition = type;
				retValue.Form = GetCompiledElementForm(schemaElement);
			}

			retValue.QualifiedName = schemaElement.QualifiedName;
			// Occurrences are clamped to int; see GetParticleOccurrance.
			retValue.MinOccurs = GetParticleOccurrance(schemaElement.MinOccurs);
			retValue.MaxOccurs = GetParticleOccurrance(schemaElement.MaxOccurs);

			return retValue;
		}

		/// <summary>
		/// Takes the element's own form first, then the schema's elementFormDefault, and otherwise
		/// Unqualified.
		/// </summary>
		private static XsdForm GetCompiledElementForm(XmlSchemaElement schemaElement)
		{
			if (schemaElement.Form != XmlSchemaForm.None)
				return (XsdForm)schemaElement.Form;

			XsdForm retValue = (XsdForm)GetParentSchema(schemaElement.Parent).ElementFormDefault;

			if (retValue != XsdForm.None)
				return retValue;

			return XsdForm.Unqualified;
		}

		private static XsdForm GetCompliledAttributeForm(XmlSchemaAttribute schemaAttribute)
		{
			if (schemaAttribute.Form != XmlSchemaForm.None)
				return (XsdForm)schemaAttribute.Form;

			XsdForm retValue = (XsdForm)GetParentSchema(schemaAttribute.Parent).AttributeFormDefault;

			if (retValue != XsdForm.None)
				return retValue;

			return XsdForm.Unqualified;
		}

		/// <summary>
		/// Walks Parent links up to the root, which is then cast to XmlSchema.
		/// </summary>
		private static XmlSchema GetParentSchema(XmlSchemaObject schemaObject)
		{
			if (schemaObject.Parent != null)
				return GetParentSchema(schemaObject.Parent);

			return (XmlSchema)schemaObject;
		}

		/// <summary>
		/// Builds an unpopulated group with a synthetic name. Every call here passes a list holding
		/// only the particle, so the index part is always 1: a sequence gives "[xs:sequence:1]",
		/// and a group ref named Address gives "[xs:group:Address:1]" in the ref's namespace, while
		/// the referenced group's own particle decides the group type.
		/// </summary>
		private static XsdModelGroup CreateXsdModelGroup(XmlSchemaParticle schemaParticle, List<XmlSchemaParticle> similarGroups)
		{
			XsdModelGroup retValue = new XsdModelGroup();

			if (schemaParticle is XmlSchemaGroupRef)
			{
				XmlSchemaGroupRef groupRef = (XmlSchemaGroupRef)schemaParticle;
				schemaParticle = groupRef.Particle;

				retValue.QualifiedName = new XmlQualifiedName(string.Format(@"[xs:group:{0}:{1}]", groupRef.RefName.Name,
						similarGroups.IndexOf(groupRef) + 1), groupRef.RefName.Namespace);
			}

			if (schemaParticle is XmlSchemaSequence)
			{
				retValue.GroupType = XsdGroupType.Sequence;

				// The null check keeps a name already set for a group ref.
				if (retValue.QualifiedName == null)
					retValue.QualifiedName = new XmlQualifiedName(string.Format(@"[xs:sequence:{0}]",
						 similarGroups.IndexOf(schemaParticle) + 1), null);
			}
			else if (schemaParticle is XmlSchemaChoice)
			{
				retValue.GroupType = XsdGroupType.Choice;

				if (retValue.QualifiedName == null)
					retValue.QualifiedName = new XmlQualifiedName(string.Format(@"[xs:choice:{0}]",
						 similarGroups.IndexOf(schemaParticle) + 1), null);
			}
			else if (schemaParticle is XmlSchemaAll)
			{
				retValue.GroupType = XsdGroupType.All;

				if (retValue.QualifiedName == null)
					retValue.QualifiedName = new XmlQualifiedName(string.Format(@"[xs:all:{0}]",
						 similarGroups.IndexOf(schemaParticle) + 1), null);
			}
			else
				throw new RuleException("XSD particle is neither a model group nor a model group definition.");

			// Occurrences are taken from the group itself, or from the referenced group's particle
			// for a group ref.
			retValue.MinOccurs = GetParticleOccurrance(schemaParticle.MinOccurs);
			retValue.MaxOccurs = GetParticleOccurrance(schemaParticle.MaxOccurs);

			return retValue;
		}

		#endregion

		#region Local Schema Loading

		/// <summary>
		/// Simple types load in place. An anyType placeholder is replaced by the state's cached
		/// type. Any other complex type is loaded, and may be queued in deferrals.
		/// </summary>
		private void LoadXsdElement(XsdElement element, XmlSchemaElement schemaElement, DeferredExtensionComplexTypes deferrals)
		{
			if (element.TypeDefinition.Type == XsdDirectiveType.SimpleType)
			{
				LoadXsdSimpleType((XsdSimpleType)element.TypeDefinition, (XmlSchemaSimpleType)schemaElement.ElementSchemaType);
				return;
			}

			if (((XsdComplexType)element.TypeDefinition).IsAnyType)
			{
				element.TypeDefinition = _state.GetCachedXsdComplexType(schemaElement.ElementSchemaType.QualifiedName);
				return;
			}

			LoadXsdComplexType((XsdComplexType)element.TypeDefinition, (XmlSchemaComplexType)schemaElement.ElementSchemaType, deferrals);
		}

		/// <summary>
		/// Returns at once if the type is already populated. Otherwise it walks the derivation
		/// chain down to the first built-in type, then sets that type as the base.
		/// </summary>
		private void LoadXsdSimpleType(XsdSimpleType simpleType, XmlSchemaSimpleType schemaSimpleType)
		{
			if (simpleType.IsPopulated)
				return;

			// Each restriction step appends its own facets, so a derived type's facets come before
			// its base's. For example, B restricts A with a pattern and A restricts the built-in
			// string type with maxLength, giving facets [pattern, maxLength] and a string base.
			// Each list step also sets IsList.
			while (schemaSimpleType.QualifiedName.Namespace != "http://www.w3.org/2001/XMLSchema")
			{
				switch (schemaSimpleType.DerivedBy)
				{
					case XmlSchemaDerivationMethod.List:
						simpleType.IsList = true;
						schemaSimpleType = (XmlSchemaSimpleType)schemaSimpleType.BaseXmlSchemaType;
						break;
					case XmlSchemaDerivationMethod.Union:
						schemaSimpleType = (XmlSchemaSimpleType)schemaSimpleType.BaseXmlSchemaType;
						break;
					case XmlSchemaDerivationMethod.Restriction:
						foreach (XmlSchemaFacet facet in ((XmlSchemaSimpleTypeRestriction)schemaSimpleType.Content).Facets.Cast<XmlSchemaFacet>())
						{
							simpleType.Facets.Add(new XsdFacet(facet.GetType().Name, facet.Value));
						}
						schemaSimpleType = (XmlSchemaSimpleType)schemaSimpleType.BaseXmlSchemaType;
						break;
				}
			}

			XsdType xsdType;

			// The built-in base is reused from the global table when present; otherwise it is
			// created from the state's cache and added to the table.
			if (_globalXsdTypes.TryGetValue(schemaSimpleType.QualifiedName, out xsdType) && xsdType.Type == XsdDirectiveType.SimpleType)
			{
				simpleType.BaseSimpleType = (XsdSimpleType)xsdType;
				return;
			}

			simpleType.BaseSimpleType = CreateXsdSimpleType(schemaSimpleType);
			CacheBuiltInXsdTypeAsGlobalType(simpleType.BaseSimpleType);
		}

		private void LoadXsdComplexType(XsdComplexType complexType, XmlSchemaComplexType schemaComplexType, DeferredExtensionComplexTypes deferrals)
		{
			// Returning early for populated types makes repeated loads through shared types or
			// deferrals harmless.
			if (complexType.IsPopulated)
				return;

			if (schemaComplexType.Particle is XmlSchemaGroupBase)
			{
				LoadXsdComplexTypeAttributes(complexType, schemaComplexType.AttributeUses.Values);
				complexType.ParticleGroup = CreateXsdModelGroup(schemaComplexType.Particle, new List<XmlSchemaParticle> { schemaComplexType.Particle });

				// A top-level group that reports needing a fabricated collection is rejected, with
				// the location of the particle in the message.
				if (complexType.ParticleGroup.RequiresFabricatedModelGroupCollection)
					throw GetModelGroupCollectionNotSupportedException(schemaComplexType.Particle);

				LoadXsdModelGroup(complexType.ParticleGroup, (XmlSchemaGroupBase)schemaComplexType.Particle, deferrals);
			}
			else if (schemaComplexType.Particle is XmlSchemaGroupRef)
			{
				LoadXsdComplexTypeAttributes(complexType, schemaComplexType.AttributeUses.Values);
				complexType.ParticleGroup = CreateXsdModelGroup(schemaComplexType.Particle, new List<XmlSchemaParticle> { schemaComplexType.Particle });
				LoadXsdModelGroup(complexType.ParticleGroup, ((XmlSchemaGroupRef)schemaComplexType.Particle).Particle, deferrals);
			}
			else if (schemaComplexType.ContentModel is XmlSchemaSimpleContent)
				LoadXsdComplexTypeSimpleContent(complexType, schemaComplexType);

			else if (schemaComplexType.ContentModel is XmlSchemaComplexContent)
				LoadXsdComplexTypeComplexContent(complexType, schemaComplexType, deferrals);

			else
			{
				// With no particle and no content model, the type gets the shared empty group and
				// only its attributes.
				complexType.ParticleGroup = _state.EmptyXsdModelGroup;
				LoadXsdComplexTypeAttributes(complexType, schemaComplexType.AttributeUses.Values);
			}
		}

		/// <summary>
		/// For simple content, the base simple type comes from the global table; when the base
		/// there is complex, that type's own BaseSimpleType is used. An extension whose base is not
		/// registered builds and loads the base from the compiled schema. In both cases only
		/// attributes declared in the content itself are loaded.
		/// </summary>
		private void LoadXsdComplexTypeSimpleContent(XsdComplexType complexType, XmlSchemaComplexType schemaComplexType)
		{
			List<XmlSchemaAttribute> simpleContentAttributes;

			if (schemaComplexType.DerivedBy == XmlSchemaDerivationMethod.Extension)
			{
				XmlSchemaSimpleContentExtension simpleContent =
					(XmlSchemaSimpleContentExtension)schemaComplexType.ContentModel.Content;
				XsdType xsdType;

				if (_globalXsdTypes.TryGetValue(simpleContent.BaseTypeName, out xsdType))
				{
					if (xsdType.Type == XsdDirectiveType.SimpleType)
						complexType.BaseSimpleType = (XsdSimpleType)xsdType;
					else
					    complexType.BaseSimpleType = xsdType.BaseSimpleType;
				}
				else
				{
					XmlSchemaSimpleType baseXsdType = (XmlSchemaSimpleType)schemaComplexType.BaseXmlSchemaType;
					XsdSimpleType baseSimpleType = CreateXsdSimpleType(baseXsdType);

					LoadXsdSimpleType(baseSimpleType, baseXsdType);
					CacheBuiltInXsdTypeAsGlobalType(baseSimpleType);
					complexType.BaseSimpleType = baseSimpleType;
				}

				GetComplexTypeAttributes(schemaComplexType, simpleContent, simpleContent.Attributes, out simpleContentAttributes);
			}
			else
			{
				XmlSchemaSimpleContentRestriction simpleContent = (XmlSchemaSimpleContentRestriction)schemaComplexType.ContentModel.Content;
				XsdType xsdType;

				if (_globalXsdTypes.TryGetValue(simpleContent.BaseTypeName, out xsdType))
				{
					if (xsdType.Type == XsdDirectiveType.SimpleType)
						complexType.BaseSimpleType = (XsdSimpleType)xsdType;
					else
					    complexType.BaseSimpleType = xsdType.BaseSimpleType;
				}

				GetComplexTypeAttributes(schemaComplexType, simpleContent, simpleContent.Attributes, out simpleContentAttributes);
			}

			LoadXsdComplexTypeAttributes(complexType, simpleContentAttributes);
		}

		private void LoadXsdComplexTypeComplexContent(XsdComplexType complexType, XmlSchemaComplexType schemaComplexType,
			DeferredExtensionComplexTypes deferrals)
		{
			XmlSchemaObject containerSchemaObject;
			XmlSchemaObjectCollection containerSchemaAttributes;
			XmlSchemaParticle containerSchemaParticle;
			List<XmlSchemaAttribute> complexContentAttributes;

			if (schemaComplexType.DerivedBy == XmlSchemaDerivationMethod.Extension)
			{
				XmlSchemaComplexContentExtension complexContent =
					(XmlSchemaComplexContentExtension)schemaComplexType.ContentModel.Content;
				XsdType xsdType;

				if (_globalXsdTypes.TryGetValue(complexContent.BaseTypeName, out xsdType) && xsdType.Type == XsdDirectiveType.ComplexType)
				{
					// The extension waits until its base is populated, so that it can copy the
					// base's finished particles and attributes.
					if (!xsdType.IsPopulated)
					{
						deferrals.Add(complexContent.BaseTypeName, complexType, schemaComplexType);
						return;
					}
					
					XsdComplexType baseType = (XsdComplexType)xsdType;
					
					// The base group and attributes are copied, so that appending this type's
					// particles and attributes leaves the base unchanged.
					complexType.ParticleGroup = (XsdModelGroup)baseType.ParticleGroup.Copy();
					complexType.Attributes = baseType.Attributes.Copy();
				}

				containerSchemaParticle = complexContent.Particle;
				containerSchemaAttributes = complexContent.Attributes;
				containerSchemaObject = complexContent;
			}
			else
			{
				XmlSchemaComplexContentRestriction complexContent =
					(XmlSchemaComplexContentRestriction)schemaComplexType.ContentModel.Content;
				complexType.ParticleGroup = CreateXsdModelGroup(complexContent.Particle, new List<XmlSchemaParticle> { complexContent.Particle } );
				containerSchemaParticle = complexContent.Particle;
				containerSchemaAttributes = complexContent.Attributes;
				containerSchemaObject = complexContent;
			}

			// Only attributes declared in this content node or its referenced attribute groups are
			// added, because inherited ones were already copied from the base.
			GetComplexTypeAttributes(schemaComplexType, containerSchemaObject, containerSchemaAttributes, out complexContentAttributes);
			LoadXsdComplexTypeAttributes(complexType, complexContentAttributes);

			if (containerSchemaParticle is XmlSchemaGroupBase)
			{
				LoadXsdModelGroup(complexType.ParticleGroup, (XmlSchemaGroupBase)containerSchemaParticle, deferrals);
			}
			else if (containerSchemaParticle is XmlSchemaGroupRef)
			{
				LoadXsdModelGroup(complexType.ParticleGroup, ((XmlSchemaGroupRef)containerSchemaParticle).Particle, deferrals);
			}
			else if (schemaComplexType.DerivedBy != XmlSchemaDerivationMethod.Extension || complexType.ParticleGroup == null)
				complexType.ParticleGroup = _state.EmptyXsdModelGroup;
		}

		private void LoadXsdComplexTypeAttributes(XsdComplexType complexType, ICollection schemaAttributes)
		{
			foreach (XmlSchemaAttribute schemaAttribute in schemaAttributes)
			{
				var xsdAttribute = CreateXsdAttribute(schemaAttribute);

				if (xsdAttribute != null)
				{
					LoadXsdSimpleType(xsdAttribute.TypeDefinition, schemaAttribute.AttributeSchemaType);
					CacheBuiltInXsdTypeAsGlobalType(xsdAttribute.TypeDefinition);
					complexType.Attributes.Add(xsdAttribute.QualifiedName, xsdAttribute);
				}
			}
		}

		/// <summary>
		/// Flattens nested sequences, choices and group refs into the one modelGroup, appending
		/// element particles in document order. Returns at once when there is no schema group, for
		/// example a group ref whose particle is missing.
		/// </summary>
		private void LoadXsdModelGroup(XsdModelGroup modelGroup, XmlSchemaGroupBase schemaModelGroup, DeferredExtensionComplexTypes deferrals)
		{
			bool containsNestedModelGroup = false;
			bool containsDuplicateElementNames = false;
			HashSet<XmlQualifiedName> elementQualifiers = new HashSet<XmlQualifiedName>();

			if (schemaModelGroup == null)
				return;

			foreach (XmlSchemaObject schemaObject in schemaModelGroup.Items)
			{
				if (schemaObject is XmlSchemaElement)
				{
					var schemaElement = (XmlSchemaElement)schemaObject;
					var element = CreateXsdElement(schemaElement);

					if (element != null)
					{
						LoadXsdElement(element, schemaElement, deferrals);
						CacheBuiltInXsdTypeAsGlobalType(element.TypeDefinition);

						modelGroup.Particles.Add(element);

						// Elements with the same qualified name within this group's direct items
						// set the duplicate flag.
						if (elementQualifiers.Contains(element.QualifiedName))
							containsDuplicateElementNames = true;
						else
						    elementQualifiers.Add(element.QualifiedName);
					}
				}
				else if (schemaObject is XmlSchemaGroupBase)
				{
					// A repeating choice may not contain other groups, and a nested group may not
					// repeat itself. Both cases throw instead of being flattened.
					if (modelGroup.GroupType == XsdGroupType.Choice && modelGroup.MaxOccurs > 1)
						throw new RuleException("xs:choice model group collections (maxOccurs > 1) containing other model groups not supported.");

					containsNestedModelGroup = true;

					var schemaGroupBase = (XmlSchemaGroupBase)schemaObject;
					
					if (schemaGroupBase.MaxOccurs > 1)
						throw GetModelGroupCollectionNotSupportedException(schemaGroupBase);

					LoadXsdModelGroup(modelGroup, schemaGroupBase, deferrals);
				}
				else if (schemaObject is XmlSchemaGroupRef)
				{
					if (modelGroup.GroupType == XsdGroupType.Choice && modelGroup.MaxOccurs > 1)
						throw new RuleException("xs:choice model group collections (maxOccurs > 1) containing other model groups not supported.");

					containsNestedModelGroup = true;
					var schemaGroupRef = (XmlSchemaGroupRef)schemaObject;
					
					if (schemaGroupRef.MaxOccurs > 1)
						throw GetModelGroupCollectionNotSupportedException(schemaGroupRef);

					LoadXsdModelGroup(modelGroup, schemaGroupRef.Particle, deferrals);
				}
			}

			modelGroup.ContainsDuplicateElementNames = containsDuplicateElementNames;
			modelGroup.ContainsNestedModelGroup = containsNestedModelGroup;
		}

		/// <summary>
		/// AttributeUses also includes inherited attributes. The filter keeps those whose parent is
		/// the given content node, or an attribute group that this node references by name.
		/// </summary>
		private static void GetComplexTypeAttributes(XmlSchemaComplexType schemaComplexType, XmlSchemaObject schemaAttributeParent,
			XmlSchemaObjectCollection schemaAttributes, out List<XmlSchemaAttribute> schemaComplexContentAttributes)
		{
			var referencedAttributeGroupQNames = schemaAttributes.Cast<XmlSchemaObject>().Where(obj => obj is XmlSchemaAttributeGroupRef)
				.Select(groupRef => ((XmlSchemaAttributeGroupRef)groupRef).RefName);
			schemaComplexContentAttributes = schemaComplexType.AttributeUses.Values.Cast<XmlSchemaAttribute>()
				 .Where(attribute => attribute.Parent == schemaAttributeParent || (attribute.Parent is XmlSchemaAttributeGroup
				 && referencedAttributeGroupQNames.Contains(((XmlSchemaAttributeGroup)attribute.Parent).QualifiedName)))
				 .ToList();
		}

		/// <summary>
		/// Walks up through Parent links to the nearest enclosing element and reports its
		/// namespace; it returns false when no element encloses the object.
		/// </summary>
		private static bool FindAnonymousComplexTypeParentNamespace(XmlSchemaObject schemaObject, out string parentNamespace)
		{
			if (schemaObject is XmlSchemaElement)
			{
				parentNamespace = ((XmlSchemaElement)schemaObject).QualifiedName.Namespace;
				return true;
			}

			if (schemaObject.Parent != null)
				return FindAnonymousComplexTypeParentNamespace(schemaObject.Parent, out parentNamespace);

			parentNamespace = null;
			return false;
		}

		/// <summary>
		/// The message names the particle kind and its source URI, line and position, so the schema
		/// location can be found.
		/// </summary>
		private static Exception GetModelGroupCollectionNotSupportedException(XmlSchemaParticle schemaParticle)
		{
			return new RuleException(string.Format(@"'{0}' with maxOccurs greater than 1 is not supported by IxbeLix XSD schema import. Source URI: '{1}', Line: {2}, Position: {3}.", schemaParticle.GetType().Name, schemaParticle.SourceUri, schemaParticle.LineNumber, schemaParticle.LinePosition));
		}

		/// <summary>
		/// Makes a name valid, then adds a counter until it clashes with neither the parent name
		/// nor any peer. For example, "Name" taken gives "Name_2". Each further clash strips the
		/// old counter's digits and appends the next number, so "Name_9" becomes "Name_10" and then
		/// "Name_11".
		/// </summary>
		private static string GetValidName(string name, string parentName, HashSet<string> peerNames)
		{
			string validName = ReservedWordProvider.ConvertToValidName(name);

			if (validName != parentName && !peerNames.Contains(validName))
				return validName;

			validName += "_2";

			int counter = 2;

			while (validName == parentName || peerNames.Contains(validName))
			{
				var newPart = validName.Substring(0, validName.Length - counter.ToString().Length);
				validName = newPart + (++counter).ToString();
			}

			return validName;
		}

		/// <summary>
		/// An unbounded maxOccurs is stored as a decimal larger than int, so it is clamped to
		/// int.MaxValue, which other code reads as "many".
		/// </summary>
		private static int GetParticleOccurrance(decimal occurance)
		{
			return occurance > Int32.MaxValue ? Int32.MaxValue : (int)occurance;
		}

		#endregion
	}
}
