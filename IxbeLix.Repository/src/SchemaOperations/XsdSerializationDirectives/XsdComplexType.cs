/*
 * Models an XSD complex type and matches repository entities (container infos) to the complex
 * types an XsdLoader found. CorrelateContainerInfo picks a type for an entity, records the pair in
 * correlations and stamps ContainerInfo on the type. It then calls CorrelateMatchedContainerInfo,
 * which walks the entity's fields through XsdParticle; that walk can recurse back here for nested
 * entities. circularReferenceCheck holds the entities on the current recursion path. Entities left
 * without a type wait in uncorrelatedEntities until CorrelateUnmatchedContainerInfos tries to pair
 * them with parent particle candidates by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	[DebuggerDisplay("{DebuggerDisplayText}")]
	internal sealed class XsdComplexType : XsdType
	{
		public XsdComplexType()
		{
			Attributes = new Dictionary<XmlQualifiedName, XsdAttribute>();
			GlobalElementNames = new List<XmlQualifiedName>();
		}

		public override XsdDirectiveType Type
		{
			get { return XsdDirectiveType.ComplexType; }
		}

		public Dictionary<XmlQualifiedName, XsdAttribute> Attributes;
		public List<XmlQualifiedName> GlobalElementNames; 
		public XsdModelGroup ParticleGroup;
		public bool IsAbstract;
		public bool IsMixed;
		public XsdDerivationMethod DerivationMethod;
		public string AnonymousParentNamespace;
		public IContainerInfo ContainerInfo;

		/// <summary>
		/// Simple content is signalled only by a non-null BaseSimpleType, which SimpleContentType
		/// also returns.
		/// </summary>
		public override bool HasSimpleContent
		{
			get { return BaseSimpleType != null; }
		}

		public XsdSimpleType SimpleContentType
		{
			get { return BaseSimpleType; }
		}

		public bool IsAnonymous
		{
			get { return QualifiedName == null || QualifiedName.IsEmpty; }
		}

		public override bool IsPopulated
		{
			// Any attribute, any particle group (even an empty one) or a simple-content base makes
			// the type count as populated.
			get { return Attributes.Count > 0 || ParticleGroup != null || BaseSimpleType != null; }
		}

		public bool IsAnyType
		{
			// QualifiedName is dereferenced here, so on a type whose name is null this throws
			// NullReferenceException.
			get { return QualifiedName.Name == "anyType" && QualifiedName.IsXmlSchemaNamespace(); }
		}

		#region Complex Type Cache

		private static XsdComplexType CreateBuiltInComplexType(string name)
		{
			return new XsdComplexType
			{
				QualifiedName = new XmlQualifiedName(name, XsdDirectiveNames.XmlSchemaNamespace),
				DerivationMethod = XsdDerivationMethod.Restriction,
			};
		}

		private static void CacheQNameComplexType(Dictionary<XmlQualifiedName, Lazy<XsdComplexType>> cache, string name)
		{
			// The factory runs on the first Value access, and the captured name builds both the
			// key and the type, so the two always agree.
			var simpleType = new Lazy<XsdComplexType>(() => CreateBuiltInComplexType(name));
			cache[new XmlQualifiedName(name, XsdDirectiveNames.XmlSchemaNamespace)] = simpleType;
		}

		#endregion

		public static void CreateComplexTypeCaches(out Dictionary<XmlQualifiedName, Lazy<XsdComplexType>> cacheQName)
		{
			cacheQName = new Dictionary<XmlQualifiedName, Lazy<XsdComplexType>>(1);
			CacheQNameComplexType(cacheQName, "anyType");
		}

		/// <summary>
		/// Names an anonymous type after its entity but in its parent's namespace; a null
		/// AnonymousParentNamespace becomes an empty namespace in XmlQualifiedName.
		/// </summary>
		public XmlQualifiedName CreateAnonymousQualifiedName(string entityName)
		{
			return new XmlQualifiedName(entityName, AnonymousParentNamespace);
		}

		public static void CorrelateContainerInfo(XsdLoader xsdLoader, IContainerInfo entity, XsdComplexType linkedEntityComplexType, string containerNamespace, IDictionary<IContainerInfo,XsdComplexType> correlations, IDictionary<string,IContainerInfo> entities, HashSet<IContainerInfo> uncorrelatedEntities, HashSet<IContainerInfo> circularReferenceCheck, bool allowCollectionIndent)
		{
			XsdComplexType complexType;
			// Skips an entity that is already correlated or is being walked higher up the
			// recursion, so an entity that contains itself cannot recurse forever.
			if (correlations.TryGetValue(entity, out complexType) || circularReferenceCheck.Contains(entity))
				return;

			if (linkedEntityComplexType != null)
				complexType = linkedEntityComplexType;
			else
			{
				var entityXmlName = new XmlQualifiedName(entity.XmlName, entity.XmlNamespace);
				XsdElement xsdElement;
				// Global elements are tried before global types, both under the entity's XmlName
				// and XmlNamespace; an element whose type is missing or simple falls through to
				// the type lookup.
				if (xsdLoader.TryGetGlobalXsdElement(entityXmlName, out xsdElement) && xsdElement.TypeDefinition != null && xsdElement.TypeDefinition.Type == XsdDirectiveType.ComplexType)
					complexType = (XsdComplexType)xsdElement.TypeDefinition;
				else
				{
					XsdType xsdType;
					if (xsdLoader.TryGetGlobalXsdType(entityXmlName, out xsdType) && xsdType.Type == XsdDirectiveType.ComplexType)
						complexType = (XsdComplexType)xsdType;
					else
					{
						// With no match, the entity waits for the name-based retry and its fields
						// are not walked.
						uncorrelatedEntities.Add(entity);
						return;
					}
				}
			}

			// ContainerInfo must be set before the walk, because the simple-content branch and
			// XsdParticle.CorrelateFieldInfos read complexType.ContainerInfo to pick the fields.
			complexType.ContainerInfo = entity;
			correlations[entity] = complexType;
			if (uncorrelatedEntities.Contains(entity))
				uncorrelatedEntities.Remove(entity);
			CorrelateMatchedContainerInfo(xsdLoader, entity, correlations, uncorrelatedEntities, complexType, containerNamespace, entities, circularReferenceCheck, allowCollectionIndent);
		}

		public static void CorrelateMatchedContainerInfo(XsdLoader xsdLoader, IContainerInfo entity, IDictionary<IContainerInfo,XsdComplexType> correlations, HashSet<IContainerInfo> uncorrelatedEntities, XsdComplexType complexType, string containerNamespace, IDictionary<string,IContainerInfo> entities, HashSet<IContainerInfo> circularReferenceCheck, bool allowCollectionIndent)
		{
			// The entity is marked before its fields are walked and unmarked afterwards, so only
			// entities on the current path are blocked.
			circularReferenceCheck.Add(entity);
			// Simple content has only attributes to match, so fields are checked against
			// Attributes with an empty particle dictionary; a repeating sequence goes through its
			// fabricated collection field; anything else goes to XsdParticle.CorrelateFieldInfos.
			if (complexType.HasSimpleContent)
			{
				foreach (var fieldInfo in complexType.ContainerInfo.NonSystemFields.Cast<FieldInfo>())
				{
					if (!fieldInfo.IsMarkedAsTempField)
						XsdParticle.CorrelateFieldInfo(xsdLoader, fieldInfo, fieldInfo.XmlIsAttribute, fieldInfo.XmlName, fieldInfo.XmlNamespace ?? containerNamespace, containerNamespace, complexType.Attributes, XsdParticleDictionary.Empty, correlations, entities, uncorrelatedEntities, circularReferenceCheck, allowCollectionIndent);
				}
			}
			else if (complexType.ParticleGroup.RequiresFabricatedModelGroupCollection)
			{
				// The fabricated collection field is found by the group's local name only; if the
				// entity has no such field, nothing under the group is correlated.
				var fabricatedModelGroupCollectionFieldInfo = entity.NonSystemFields.FirstOrDefault(field => field.XmlName == complexType.ParticleGroup.QualifiedName.Name);
				if (fabricatedModelGroupCollectionFieldInfo != null)
					XsdParticle.CorrelateModelGroupFieldInfo(xsdLoader, fabricatedModelGroupCollectionFieldInfo, complexType.ParticleGroup, entity.XmlNamespace ?? containerNamespace, correlations, entities, uncorrelatedEntities, circularReferenceCheck, allowCollectionIndent);
			}
			else
			{
				// An entity bound to a class info gets an empty container namespace; otherwise its
				// own namespace is used, falling back to the one passed in.
				containerNamespace = entity.BoundClassInfo == null ? (entity.XmlNamespace ?? containerNamespace) : string.Empty;
				XsdParticle.CorrelateFieldInfos(xsdLoader, complexType, containerNamespace, correlations, entities, uncorrelatedEntities, circularReferenceCheck, allowCollectionIndent);
			}
			circularReferenceCheck.Remove(entity);
		}

		public static void CorrelateUnmatchedContainerInfos(XsdLoader xsdLoader, HashSet<IContainerInfo> uncorrelatedEntities, IDictionary<IContainerInfo,XsdComplexType> correlations, IDictionary<string,IContainerInfo> schemaEntities, bool allowCollectionIndent)
		{
			// Candidates are keyed by XmlName, and a name is used only when exactly one candidate
			// exists, so entities with an ambiguous name stay uncorrelated.
			var matchingParticleCandidates = xsdLoader.FindUncorrelatedParentParticleCandidates();
			var remainingUncorrelatedEntities = new HashSet<IContainerInfo>();
			var circularReferenceCheck = new HashSet<IContainerInfo>();
			// The loop runs over a snapshot because matched entities are removed from
			// uncorrelatedEntities inside it.
			foreach (var entity in uncorrelatedEntities.ToArray())
			{
				List<XsdComplexType> matches;
				if (matchingParticleCandidates.TryGetValue(entity.XmlName, out matches) && matches.Count == 1)
				{
					var match = matches[0];
					match.ContainerInfo = entity;
					correlations[entity] = match;
					// Removing the used candidate empties the list, so a second entity with the
					// same XmlName sees Count 0 and is skipped.
					matches.RemoveAt(0);
					uncorrelatedEntities.Remove(entity);
					// Nested entities that fail here go into a local set that is discarded, not
					// into the caller's uncorrelatedEntities.
					CorrelateMatchedContainerInfo(xsdLoader, entity, correlations, remainingUncorrelatedEntities, match, string.Empty, schemaEntities, circularReferenceCheck, allowCollectionIndent);
				}
			}
		}
	}
}
