/*
 * Builds an XML Schema from a rule application's entities and rule sets, with each one becoming a
 * named complexType. The three-argument overload builds the schema object. The string overload
 * serializes that schema, reads it back, compiles it and returns the compile messages that the
 * handler collected. The file overload writes that string to disk. GetComplexType turns each kept
 * field into an attribute or a child element and recurses for Complex fields. Entity-typed fields
 * refer to the entity's complexType by name, or to the EntityIdentifier string type when that
 * entity has an external schema definition.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using System.ComponentModel;

namespace IxbeLix.Repository.SchemaOperations
{
	/// <summary>
	/// Internal only. Used for interal schema vs. XmlActionGroup schema comparison.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class XmlSchemaExport
	{
		private XmlQualifiedName EntityIdentifierSimpleTypeName = new XmlQualifiedName("EntityIdentifier", string.Empty);
		/// <summary>
		/// The compile handler fills this list, and the string overload turns its entries into
		/// message text.
		/// </summary>
		private readonly List<object> _validationEventArgErrors = new List<object>();

		public XmlSchemaExport()
		{
		}

		public StringCollection ExportInternalSchemaToXsd(RuleApplicationDef ra, FileInfo targetPath, bool useSeq)
		{
			string xml;
			// The warnings are computed before the file is written, so the file is saved even when
			// compilation reports errors.
			var warnings = ExportInternalSchemaToXsd(ra, out xml, useSeq);
			XmlSerializationUtility.SaveXmlStringToFile(targetPath.FullName, xml);

			return warnings;
		}

		/// <summary>
		/// Exports the RuleApplicationDef's entities and rule sets (rule set parameters) as an XSD.
		/// </summary>
		/// <param name="ra">The <see cref="RuleApplicationDef"/></param>
		/// <param name="xml">The resulting XSD as an XML string.</param>
		/// <param name="useSeq">Use a sequence instead of an unbounded choice for child elements.</param>
		/// <returns>Validation errors.</returns>
		public StringCollection ExportInternalSchemaToXsd(RuleApplicationDef ra, out string xml, bool useSeq)
		{
			// The last argument is false, so entities with an external schema definition get no
			// complexType of their own.
			var tempSchema = ExportInternalSchemaToXsd(ra, useSeq, false);
			using (var sWriter = new StringWriter())
			{
				var xmlSchemaSerializer = new XmlSchemaSerializer();
				xmlSchemaSerializer.Serialize(sWriter, tempSchema);
				sWriter.Flush();
				xml = sWriter.ToString();
			}

			using (var stringReader = new StringReader(xml))
			{
				// The schema is compiled from its serialized text rather than from the built
				// object. Because Read gets a null handler, read errors surface as exceptions,
				// while Compile problems go to the handler.
				var schema = XmlSchema.Read(new XmlTextReader(stringReader), null);
				schema.Compile(schema_compile_ValidationEventHandler);

				var results = new StringCollection();
				foreach (var validationEventArgs in _validationEventArgErrors)
				{
					results.Add(((ValidationEventArgs)validationEventArgs).Message);
				}
				return results;
			}
		}

		/// <summary>
		/// No target namespace is set, so an unqualified XmlQualifiedName(name) used as a type
		/// reference resolves to the types added here.
		/// </summary>
		public XmlSchema ExportInternalSchemaToXsd(RuleApplicationDef ra, bool useSeq, bool exportExternal)
		{
			var schema = new XmlSchema();
			schema.AttributeFormDefault = XmlSchemaForm.Qualified;
			schema.ElementFormDefault = XmlSchemaForm.Qualified;
			schema.Namespaces.Add("xs", XmlSchema.Namespace );
			schema.Namespaces.Add(string.Empty, string.Empty);

			// for ActionGroup files, the RootEntity attribute type is EntityIdentifier
			schema.Items.Add( GetEntityIdSimpleType() );

			// Entities are added before rule sets, and each adds its own items. The order does not
			// matter for resolving references, because references are checked when the schema is
			// compiled.
			foreach (EntityDef entity in ra.Entities)
			{
				AddToWorkingSchema(entity, schema, useSeq, false, null, exportExternal);
			}
			foreach (RuleSetDef rs in ra.GetAllRuleSets())
			{
				AddToWorkingSchema(rs, schema, useSeq, false, null, exportExternal);
			}
			return schema;
		}

		/// <summary>
		/// Declares EntityIdentifier as a plain restriction of xs:string with no facets, so any
		/// string value passes.
		/// </summary>
		private XmlSchemaSimpleType GetEntityIdSimpleType()
		{
			var result = new XmlSchemaSimpleType() { Name = EntityIdentifierSimpleTypeName.Name };
			var restriction = new XmlSchemaSimpleTypeRestriction();
			restriction.BaseTypeName = new XmlQualifiedName("string", XmlSchema.Namespace);
			result.Content = restriction;

			return result;
		}

		private XmlSchemaComplexType AddToWorkingSchema(EntityDef ent, XmlSchema sch, bool useSeq, bool tempOnly, XmlSchemaChoice tempCtChoice, bool exportExternal)
		{
			// An entity is marked external when it has an ExternalSchemaEntityDef, and its fields
			// become the type's content.
			return AddToWorkingSchema(ent.Name, ent.ExternalSchemaEntityDef != null, ent.IsIndependent, useSeq, tempOnly, tempCtChoice, false, ent.Fields, sch, exportExternal);
		}

		private XmlSchemaComplexType AddToWorkingSchema(RuleSetDef rs, XmlSchema sch, bool useSeq, bool tempOnly, XmlSchemaChoice tempCtChoice, bool exportExternal)
		{
			// Rule sets are never external and are always independent, so each one gets a
			// top-level element built from its parameters.
			return AddToWorkingSchema(rs.Name, false, true, useSeq, tempOnly, tempCtChoice, false, rs.Parameters, sch, exportExternal);
		}

		private XmlSchemaComplexType AddToWorkingSchema(string name, bool isExternalSchemaEnt, bool isIndependent, bool useSeq, bool tempOnly, XmlSchemaChoice tempCtChoice, bool requiredIfHasDfltVal, RuleRepositoryDefCollection fields, XmlSchema sch, bool exportExternal)
		{
			// When external export is off, an external entity is skipped and null is returned.
			// Fields that point to it use EntityIdentifier instead, so no reference is left
			// dangling.
			if (!exportExternal && isExternalSchemaEnt && !tempOnly)
			{
				return null;
			}

			XmlSchemaComplexType newCt = GetComplexType(name, useSeq, tempOnly, requiredIfHasDfltVal, fields);

			// Only independent entities and rule sets get a top-level element. Other entities
			// appear only through field references.
			if (isIndependent && !tempOnly)
			{
				XmlSchemaElement xmlSchemaElement = new XmlSchemaElement();
				xmlSchemaElement.Name = newCt.Name;
				xmlSchemaElement.SchemaTypeName = new XmlQualifiedName(newCt.Name);
				sch.Items.Add(xmlSchemaElement);
			}

			sch.Items.Add(newCt);

			// In temp-only mode no top-level element is added. Instead, an element for the type
			// goes into the caller's choice, so tempCtChoice must not be null here.
			if (tempOnly)
			{
				XmlSchemaElement xmlSchemaElement = new XmlSchemaElement();
				xmlSchemaElement.Name = newCt.Name;
				xmlSchemaElement.SchemaTypeName = new XmlQualifiedName(newCt.Name);
				tempCtChoice.Items.Add(xmlSchemaElement);
			}
			return newCt;
		}

		private XmlSchemaComplexType GetComplexType(string name, bool useSeq, bool tempOnly, bool requiredIfHasDfltVal, RuleRepositoryDefCollection fields)
		{
			XmlSchemaComplexType newCt = new XmlSchemaComplexType();
			if (name != null)
			{
				newCt.Name = name;
			}
			XmlSchemaGroupBase groupBase;
			if (useSeq)
			{
				groupBase = new XmlSchemaSequence();
			}
			else
			{
				groupBase = new XmlSchemaChoice();
				// For example, with useSeq false, children may appear in any order and any number
				// of times. With useSeq true, they must follow the field order.
				groupBase.MaxOccursString = "unbounded";
			}

			// This becomes true when any member is required, whether attribute or element. It then
			// keeps a choice group from being made optional.
			bool foundRequiredAttrib = false;

			foreach (IFieldOrParameterDef fieldBase in fields)
			{
				if (fieldBase.IsActive)
				{     
					// In temp-only mode only TemporaryState fields are kept; otherwise only
					// EntityState fields pass the next check, so any other state location is
					// dropped in both modes.
					if (!tempOnly || fieldBase.StateLocation == StateLocation.TemporaryState)
					{
						if ( tempOnly || fieldBase.StateLocation == StateLocation.EntityState )
						{
							XmlSchemaElement xmlSchemaElement;
							if (fieldBase.CustomXmlNameIsAttribute)
							{
								XmlSchemaAttribute dataAtt = new XmlSchemaAttribute();
								dataAtt.Name = fieldBase.Name;
								dataAtt.SchemaTypeName = DataTypeToSchemaType(fieldBase.DataType, XmlSchema.Namespace);
								// An attribute is required only when the field has a default value
								// and the caller asked for that. Otherwise it keeps the XSD
								// default of optional.
								if (fieldBase.HasDefaultValue && requiredIfHasDfltVal)
								{
									foundRequiredAttrib = true;
									dataAtt.Use = XmlSchemaUse.Required;
								}
								newCt.Attributes.Add(dataAtt);
							}
							else
							{
								xmlSchemaElement = new XmlSchemaElement();
								xmlSchemaElement.Name = fieldBase.Name;
								groupBase.Items.Add(xmlSchemaElement);

								if (fieldBase.IsAnEntityDataType)
								{
									// Fails with a RuleException naming the field's authoring path
									// when the referenced entity is not in the rule application.
									EntityDef dataTypeEnt = fieldBase.ThisRuleApp.Entities[fieldBase.DataTypeEntityName];
									if (dataTypeEnt == null)
									{
										throw new RuleException($"Entity type '{fieldBase.DataTypeEntityName}' not found ref'd by: {fieldBase.AuthoringElementPath}");
									}
									if (dataTypeEnt.ExternalSchemaEntityDef == null)
									{
										if (fieldBase.FieldDefType == FieldDefType.Collection && fieldBase.ThisRuleApp.IndentUnboundCollectionXml)
										{
											XmlSchemaComplexType complexType = new XmlSchemaComplexType();
											XmlSchemaSequence sequence = new XmlSchemaSequence();

											XmlSchemaElement innerRef = new XmlSchemaElement();
											innerRef.Name = fieldBase.DataTypeEntityName;
											innerRef.SchemaTypeName = new XmlQualifiedName(fieldBase.DataTypeEntityName);
											innerRef.MinOccurs = 0;
											innerRef.MaxOccursString = "unbounded";

											sequence.Items.Add(innerRef);
											complexType.Particle = sequence;

											xmlSchemaElement.SchemaType = complexType;
										}
										else
										{
											// Referenced type; to be matched with a complexType
											xmlSchemaElement.SchemaTypeName = new XmlQualifiedName(fieldBase.DataTypeEntityName);
										}
									}
									else
									{
										// A field that points to an external entity holds only an
										// identifier string, not the entity's structure.
										xmlSchemaElement.SchemaTypeName = EntityIdentifierSimpleTypeName;
									}
								}
								else if (fieldBase.DataType == DataType.Complex)
								{
									// Recurses with the same mode flags, so nested fields follow
									// the same filtering and optional rules.
									XmlSchemaComplexType complexType = GetComplexType(null, useSeq, tempOnly, requiredIfHasDfltVal, fieldBase.Fields);
									xmlSchemaElement.SchemaType = complexType;
								}
								else
								{
									xmlSchemaElement.SchemaTypeName = DataTypeToSchemaType(fieldBase.DataType, XmlSchema.Namespace);
								}

								// Collections and calculations may be absent. Only in the
								// non-indented case does the collection element repeat.
								if ( fieldBase.FieldDefType == FieldDefType.Collection )
								{
									xmlSchemaElement.MinOccurs = 0;
									if (!fieldBase.ThisRuleApp.IndentUnboundCollectionXml)
									{
										xmlSchemaElement.MaxOccursString = "unbounded";
									}
								}
								else if (fieldBase.FieldDefType == FieldDefType.Calculation)
								{
									xmlSchemaElement.MinOccurs = 0;
								}
								else if (fieldBase.IsAnEntityDataType)
								{
									// A required entity field counts toward foundRequiredAttrib
									// but keeps the default minOccurs of 1. Every other branch
									// sets minOccurs to 0.
									if (fieldBase.DataType == DataType.Entity && requiredIfHasDfltVal)
									{
										foundRequiredAttrib = true;
									}
									else
									{
										xmlSchemaElement.MinOccurs = 0;
									}
								}
								else if (fieldBase.HasDefaultValue && requiredIfHasDfltVal)
								{
									foundRequiredAttrib = true;
								}
								else
								{
									xmlSchemaElement.MinOccurs = 0;
								}
							}
						}
					}
				}
			}
			// When every kept field is an attribute, or none is kept, the type has no content
			// model.
			if (groupBase.Items.Count > 0)
			{
				newCt.Particle = groupBase;
			}
			// a choice without required members is optional
			if (groupBase is XmlSchemaChoice && !foundRequiredAttrib)
			{
				// An unbounded choice with minOccurs 0 also allows an element with no children at
				// all.
				groupBase.MinOccurs = 0;
			}
			return newCt;
		}

		private void schema_compile_ValidationEventHandler(object sender, ValidationEventArgs args)
		{
			_validationEventArgErrors.Add(args);
		}

		#region Utility Functions

		static XmlQualifiedName DataTypeToSchemaType(DataType dataType, string xsdNamespace)
		{
			switch (dataType)
			{
				case DataType.Boolean:
					return new XmlQualifiedName("boolean", xsdNamespace);
				case DataType.Date:
					return new XmlQualifiedName("date", xsdNamespace);
				case DataType.DateTime:
					return new XmlQualifiedName("dateTime", xsdNamespace);
				case DataType.Integer:
					return new XmlQualifiedName("integer", xsdNamespace);
				case DataType.Number:
					return new XmlQualifiedName("decimal", xsdNamespace);
				case DataType.String:
					return new XmlQualifiedName("string", xsdNamespace);
				default:
				    throw new RuleException("Unsupported dataType -> XmlSchemaType conversion: " + dataType);
			}
		}
		#endregion

	}
}
