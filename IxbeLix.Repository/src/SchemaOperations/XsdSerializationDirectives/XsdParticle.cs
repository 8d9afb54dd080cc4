using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	[DebuggerDisplay("{DebuggerDisplayText}")]
	internal abstract class XsdParticle : XsdDirective
	{
		private static readonly IDictionary<XmlQualifiedName, XsdAttribute> _emptyAttributes = new Dictionary<XmlQualifiedName, XsdAttribute>(0);

		public abstract XsdParticle Copy();
		public int MinOccurs;
		public int MaxOccurs;
		public IFieldInfo FieldInfo;

		/// <summary>
		/// XSD-bound non-database endpoints match fields by XML name and namespace, inheriting the
		/// container's namespace when none is set; all others match by field name with an empty
		/// namespace.
		/// </summary>
		public static void CorrelateFieldInfos(XsdLoader xsdLoader, XsdComplexType complexType, string containerNamespace, IDictionary<IContainerInfo,XsdComplexType> correlations, IDictionary<string,IContainerInfo> entities, HashSet<IContainerInfo> uncorrelatedEntities, HashSet<IContainerInfo> circularReferenceCheck, bool allowCollectionIndent)
		{
			if (complexType.ContainerInfo.SchemaEndPointXmlInfo.IsXsdBoundSchema && !complexType.ContainerInfo.SchemaEndPointXmlInfo.IsDatabaseSchema)
			{
				// For bound XSDs, we have to worry about the namespace declared in the XSD (the "new way") and the
				// namespace declared on the service in the server configuration file (the "old way").  Only worry
				// about the fallback default namespace for the complex type in the parent of the entity if the
				// field namespace and entity namespace are both undefined.  The rules for XSD namespace resolution
				// are far from straightforward and the whole topic is very confusing and convoluted, particularly for
				// "old way" XSDs given that we are, by design, guessing at the item and value's structure.  For
				// "old way" XSDs, I believe the proper namespace for each child element/type is the last namespace
				// element wins and there is no fallback default namespace because the actual XML namespace for field
				// level items and entities is not specified (this is the "old way" defined by the fact that the
				// service endpoint namespace had to be specified in the server configuration file).
				var uncorrelatedParticles = complexType.HasSimpleContent ? XsdParticleDictionary.Empty : new XsdParticleDictionary(complexType.ParticleGroup.Particles);
				foreach (var fieldInfo in complexType.ContainerInfo.NonSystemFields.Cast<FieldInfo>())
				{
					if (!fieldInfo.IsMarkedAsTempField)
						CorrelateFieldInfo(xsdLoader, fieldInfo, fieldInfo.XmlIsAttribute, fieldInfo.XmlName, fieldInfo.XmlNamespace ?? containerNamespace, containerNamespace, complexType.Attributes, uncorrelatedParticles, correlations, entities, uncorrelatedEntities, circularReferenceCheck, allowCollectionIndent);
				}
			}
			else
			{
				// Here ParticleGroup must be set; a simple-content type would throw on this line.
				var uncorrelatedParticles = new XsdParticleDictionary(complexType.ParticleGroup.Particles);
				foreach (var fieldInfo in complexType.ContainerInfo.NonSystemFields.Cast<FieldInfo>())
				{
					if (!fieldInfo.IsMarkedAsTempField)
						CorrelateFieldInfo(xsdLoader, fieldInfo, fieldInfo.XmlIsAttribute, fieldInfo.Name, string.Empty, containerNamespace, complexType.Attributes, uncorrelatedParticles, correlations, entities, uncorrelatedEntities, circularReferenceCheck, allowCollectionIndent);
				}
			}
		}

		public static void CorrelateFieldInfo(XsdLoader xsdLoader, IFieldInfo fieldInfo, bool isXmlAttribute, string xsdName, string xsdNamespace, string containerNamespace, IDictionary<XmlQualifiedName,XsdAttribute> attributes, XsdParticleDictionary groupParticles, IDictionary<IContainerInfo,XsdComplexType> correlations, IDictionary<string,IContainerInfo> entities, HashSet<IContainerInfo> uncorrelatedEntities, HashSet<IContainerInfo> circularReferenceCheck, bool allowCollectionIndent)
		{
			// Fabricated group collection names are matched without a namespace, since the group
			// has no namespace of its own.
			var qname = SchemaUtils.IsFabricatedModelGroupCollectionName(xsdName) ? new XmlQualifiedName(xsdName) : new XmlQualifiedName(xsdName, xsdNamespace);
			if (isXmlAttribute)
			{
				XsdAttribute xsdAttribute;
				if (attributes.TryGetValue(qname, out xsdAttribute))
					xsdAttribute.FieldInfo = fieldInfo;
			}
			else
			{
				XsdParticle xsdParticle;
				if (groupParticles.TryGetValue(qname, out xsdParticle))
				{
					switch (xsdParticle.Type)
					{
						case XsdDirectiveType.Element:
							var xsdElement = (XsdElement) xsdParticle;
							xsdElement.FieldInfo = fieldInfo;
							if (fieldInfo.IsComplexField)
							{
								// A complex field's data type is cast to ContainerInfo and bound
								// directly to the element's type, then its fields are correlated
								// recursively.
								IContainerInfo fi = (ContainerInfo)fieldInfo.DataType;
								var typeDef = (XsdComplexType)xsdElement.TypeDefinition;
								typeDef.ContainerInfo = fi;
								correlations[fi] = typeDef;
								CorrelateFieldInfos(xsdLoader, typeDef, containerNamespace, correlations, entities, uncorrelatedEntities, circularReferenceCheck, allowCollectionIndent);
							}
							else if (fieldInfo.IsComplexCollection)
							{
								// Collections of simple values have nothing to correlate beneath
								// them.
								if (xsdElement.TypeDefinition.Type != XsdDirectiveType.SimpleType)
								{
									var fi = (IContainerInfo)((ICollectionInfo)fieldInfo.DataType).MemberDataType;
									var typeDef = (XsdComplexType)xsdElement.TypeDefinition;
									typeDef.ContainerInfo = fi;
									correlations[fi] = typeDef;
									CorrelateFieldInfos(xsdLoader, typeDef, containerNamespace, correlations, entities, uncorrelatedEntities, circularReferenceCheck, allowCollectionIndent);
								}
							}
							else if (fieldInfo.IsEntityField || fieldInfo.IsEntityCollection)
							{
								var fi = fieldInfo.IsCollection ? (IContainerInfo)((CollectionInfo)fieldInfo.DataType).MemberDataType : (IContainerInfo)fieldInfo.DataType;
								if (xsdElement.TypeDefinition.Type == XsdDirectiveType.ComplexType)
								{
									var typeDef = (XsdComplexType)xsdElement.TypeDefinition;
									// With collection indent, the wrapper's first particle holds
									// the members, so correlation moves to that inner element's
									// type; a non-complex inner type ends the case.
									if (allowCollectionIndent && fieldInfo.XmlIndentCollectionMembers && typeDef.ParticleGroup != null && typeDef.ParticleGroup.Particles.Count > 0)
									{
										var containedParticle = (XsdElement)typeDef.ParticleGroup.Particles.First();
										containedParticle.FieldInfo = xsdElement.FieldInfo;
										typeDef = containedParticle.TypeDefinition as XsdComplexType;
										if (typeDef == null)
											break;
									}
									XsdComplexType.CorrelateContainerInfo(xsdLoader, fi, typeDef, containerNamespace, correlations, entities, uncorrelatedEntities, circularReferenceCheck, allowCollectionIndent);
								}
							}
							break;
						case XsdDirectiveType.ModelGroup:
							CorrelateModelGroupFieldInfo(xsdLoader, fieldInfo, (XsdModelGroup)xsdParticle, containerNamespace, correlations, entities, uncorrelatedEntities, circularReferenceCheck, allowCollectionIndent);
							break;
					}
				}
			}
		}

		/// <summary>
		/// The field's data type must be a collection whose member is a container; its fields are
		/// matched against the group's particles, never attributes.
		/// </summary>
		public static void CorrelateModelGroupFieldInfo(XsdLoader xsdLoader, IFieldInfo fieldInfo, XsdModelGroup modelGroup, string containerNamespace, IDictionary<IContainerInfo, XsdComplexType> correlations, IDictionary<string,IContainerInfo> entities, HashSet<IContainerInfo> uncorrelatedEntities, HashSet<IContainerInfo> circularReferenceCheck, bool allowCollectionIndent)
		{
			modelGroup.FieldInfo = fieldInfo;
			var memberContainerInfo = (IContainerInfo)((ICollectionInfo)fieldInfo.DataType).MemberDataType;
			var uncorrelatedParticles = new XsdParticleDictionary(modelGroup.Particles);
			foreach (var memberFieldInfo in memberContainerInfo.NonSystemFields)
			{
				if (!memberFieldInfo.IsMarkedAsTempField)
					CorrelateFieldInfo(xsdLoader, memberFieldInfo, memberFieldInfo.XmlIsAttribute, memberFieldInfo.XmlName, memberFieldInfo.XmlNamespace ?? containerNamespace, containerNamespace, _emptyAttributes, uncorrelatedParticles, correlations, entities, uncorrelatedEntities, circularReferenceCheck, allowCollectionIndent);
			}
		}
	}
}
