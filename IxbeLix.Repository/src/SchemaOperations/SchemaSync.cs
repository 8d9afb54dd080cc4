using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.ValueLists;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;

namespace IxbeLix.Repository.SchemaOperations
{
	internal static class SchemaSync
	{
		public static IEnumerable<string> ApplySchema(RuleApplicationDef ra, ISchemaEndPoint schemaEndPoint)
		{
            //get warnings from every step and add to the union 
            var log = new List<string>();

            // Make sure no selected entities have duplicate aliases added for them
            EnsureNoDuplicateSelectedAliases(schemaEndPoint);

			// Align the entities and fields based on the selected properties StateLocatation
			AlignSelectedEntitiesAndFields(schemaEndPoint);

			// Get 'all' of the generated ValueLists and cache for future use
			IDictionary<string, InlineValueListDef> generatedValueLists = new Dictionary<string, InlineValueListDef>();

			// Create the basis of the element tree underlying the workspace: this will create
			//  Entities, fields and datatypes, dataElements and the data element path expressions.
			SyncEntitiesAndFieldsFromSchemaEndPoint(ra, schemaEndPoint, generatedValueLists, log);

			// Gather the value lists from the reference app and the external schema...
			//  merge the resulting tables 
			//  merge common Value Lists
			//  create new entity fields
			//  create new/rebind (existing) field data elements to a value list
			//  delete abandoned Value Lists
			SyncValueListsFromMergedSchemaEndPoint(ra, schemaEndPoint, generatedValueLists);

			// Return the schema sync message log
			schemaEndPoint.EntityDefsInfo.LastSyncDateTime = System.DateTime.Now;
			return log;
		}

		private static void SyncValueListsFromMergedSchemaEndPoint(RuleApplicationDef ra, ISchemaEndPoint schemaEndPoint, IDictionary<string, InlineValueListDef> generatedValueLists)
		{
			// add updates and removes - in addition to non matching new entries - bind existing field def data elements to the new value lists and create new entity fields
			foreach (var valDef in generatedValueLists.Values)
			{
				// Each generated list must carry a source id, since it is the key used to match it
				// with an existing list.
				if (valDef.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["SchemaSyncRestrictionValidationSourceId"] == null)
				{
					throw new RuleException("Expected non-null SchemaSyncRestrictionValidationSourceId attribute for imported value list");
				}

				InlineValueListDef existValDef = null;
				foreach (var exValDef in ra.DataElementsRoot.GetAllDataElements().OfType<InlineValueListDef>().Where(existing => existing.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["SchemaSyncRestrictionValidationSourceId"] ==
					valDef.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["SchemaSyncRestrictionValidationSourceId"]))
				{
					// Two existing value lists carrying the same source id would make the
					// rebinding ambiguous, so the sync stops rather than pick one.
					if (existValDef != null)
						throw new RuleException(string.Format("More than one {0} found for simple type name '{1}'.", typeof(InlineValueListDef).Name, valDef.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["SchemaSyncRestrictionValidationSourceId"]));

					existValDef = exValDef;

					valDef.Guid = exValDef.Guid;
					valDef.Id = exValDef.Id;
					valDef.Revision = exValDef.Revision;

					// Swapping the new definition into the parent under the old name, after
					// copying Guid, Id and Revision, keeps existing references to the value list
					// pointing at the same identity while taking the schema's new values.
					exValDef.ParentCollection[exValDef.Name] = valDef;
				}

				// If we didn't find a definition record, we add a new definition to the data elements
				if (existValDef == null)
				{
					// No existing list shares the source id, so the generated list is added as a
					// new data element.
					ra.DataElements.Add(valDef);
				}
			}


			// delete unreferenced schema value lists
			bool deletedOne = true;
			// The loop repeats until a full pass finds nothing to delete, because each removal
			// breaks out of the enumeration and a fresh one must be started.
			while (deletedOne)
			{
				deletedOne = false;

				// we cannot delete some items 'in place' because 'modifications are not allowed' by the enumeration - instead we remove the item found then restart the enumeration
				foreach (var valDef in ra.DataElementsRoot.GetAllDataElements().Where(element => element.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["SchemaSyncRestrictionEndpointGuid"] == schemaEndPoint.Guid.ToString() &&
																								!generatedValueLists.ContainsKey(element.Name)))
				{
					deletedOne = true;

					// Only lists tagged with this endpoint's Guid and no longer produced by this
					// sync are removed; lists from other endpoints or without the tag are left
					// alone.
					valDef.ParentCollection.Remove(valDef);
					break;
				}

			}

			// Enumeration renaming runs only for assembly endpoints derived from an XSD.
			var assem = schemaEndPoint as AssemblyDef;
			if (assem != null && assem.IsXsdDerived)
			{

				#region Dedupe the Enum / Element Name Collections

				var uniqueElementNames = new Dictionary<string, int>();
				var uniqueEnumNames = new Dictionary<string, string>();

				// Collect all known element names from the main parts of the reference application - rules, entities, data elements and endpoints
				uniqueElementNames[ra.Name] = 0;
				foreach (RuleElementDef ruleSet in ra.RuleSets)
					GetElementNamesRecurse(ruleSet.GetAllChildCollections(), uniqueElementNames);
				foreach (RuleRepositoryDefBase entity in ra.Entities)
				{
					uniqueElementNames[entity.Name] = 0;
					GetElementNamesRecurse(entity.GetAllChildCollections(), uniqueElementNames);
				}
				foreach (RuleRepositoryDefBase dataElement in ra.DataElements)
					GetElementNamesRecurse(dataElement.GetAllChildCollections(), uniqueElementNames);
				foreach (RuleRepositoryDefBase endpoint in ra.EndPoints)
					GetElementNamesRecurse(endpoint.GetAllChildCollections(), uniqueElementNames);


				// Collect all known element names from selected external schema entities
				var enumFacetRestriction = typeof(XmlSchemaEnumerationFacet).Name;
				foreach (EntityDefInfo entDef in schemaEndPoint.EntityDefsInfo.EntityDefInfos)
				{
					// gather all the entity 'element' names - they cannot be duplicated by any fields that require a dataelement naming scheme beyond what standard OOTB definitions require
					RecurseForEnumsandElementsDuplicates(entDef.Fields, enumFacetRestriction, uniqueElementNames, uniqueEnumNames);
				}

				// Rename the value lists to their unique alias names
				var entityValueLists = ra.DataElementsRoot.GetAllDataElements().OfType<InlineValueListDef>().Where(existValDef => uniqueEnumNames.ContainsKey(existValDef.Name) && uniqueEnumNames[existValDef.Name] != null);
				foreach (var valueList in entityValueLists)
				{
					valueList.Name = uniqueEnumNames[valueList.Name];

				}

				#endregion
			}


		}

		private static bool FieldIsPrimitiveCollectionValue(FieldDef field)
		{
			var parentField = field.Parent as FieldDef;
			return parentField != null
				&& parentField.FieldDefType == FieldDefType.Collection
				&& parentField.DataType == DataType.Complex
				&& field.Name == "Value";
		}

		private static void RemoveUnusedFields(IContainsFields prevContainer, IContainsFields newContainer, List<string> log)
		{
			// Walking backwards lets RemoveAt drop the current field without shifting the indexes
			// still to be visited.
			for (int i = prevContainer.Fields.Count - 1; i >= 0; i--)
			{
				FieldDef prevField = prevContainer.Fields[i];
				// Only fields kept in entity state are managed by the schema; fields with any
				// other state location are never removed here.
				if (prevField.StateLocation != StateLocation.EntityState)
					continue;

				bool shouldRemove = false;
				FieldDefInfo newField = (FieldDefInfo)newContainer.Fields[prevField.Name];
				if (newField == null)
				{
					// A synthetic "Value" child of a complex collection has no counterpart in the
					// schema, so its absence there is not a reason to delete it.
					if (!FieldIsPrimitiveCollectionValue(prevField))
						shouldRemove = true;
				}
				else if (!newField.IsSelected)
				{
					shouldRemove = true;
				}
				else if (prevField.DataType == DataType.Complex)
				{
					// A selected complex field is kept, but its own children are pruned against
					// the schema's children.
					RemoveUnusedFields(prevField, newField, log);
				}

				if (shouldRemove)
				{
					prevContainer.Fields.RemoveAt(i);
					log.Add(string.Format("Removed field {0} from entity {1}.", prevField.Name, newContainer.Name));
				}
			}
		}

		private static void MergeNewAndExistingFields(IContainsFields prevContainer, IContainsFields newContainer, ISchemaEndPoint schemaEndPoint, IDictionary<string, InlineValueListDef> generatedValueLists, 
			List<string> log, bool bindEnumerationFieldsToValueLists, bool createConstraintsForEnumerationFields)
		{
			// Fields not selected in the schema are skipped, so only selected fields are merged or
			// added.
			for (int i = 0; i < newContainer.Fields.Count; i++)
			{
				// Handle any database fields previously selected for this entityfield
				var newField = (FieldDefInfo)newContainer.Fields[i];
				if (!newField.IsSelected)
					continue;

				var prevField = prevContainer.Fields[newField.Name];
				if (prevField != null)
				{
					SyncDataTypeEtc(log, prevField, newField);
				}
				else
				{
					// A field missing from the old container is inserted at its schema index,
					// clamped to the current count so Insert never throws when earlier schema
					// fields were not selected and so were not added.
					if (i > prevContainer.Fields.Count)
						i = prevContainer.Fields.Count;

					prevField = newField.ConvertToFieldDef();
					prevContainer.Fields.Insert(i, prevField);
				}

				// Complex fields, new or existing, are merged recursively with the same binding and
				// constraint flags, so their child fields get their validations too.
				if (prevField.DataType == DataType.Complex)
					MergeNewAndExistingFields(prevField, newField, schemaEndPoint, generatedValueLists, log, bindEnumerationFieldsToValueLists, createConstraintsForEnumerationFields);

				// Create the validations/constraints
				SyncValidations(prevField, newField, schemaEndPoint, generatedValueLists, bindEnumerationFieldsToValueLists, createConstraintsForEnumerationFields);
			}
		}

		private static void SyncEntitiesAndFieldsFromSchemaEndPoint(RuleApplicationDef ra, ISchemaEndPoint schemaEndPoint, IDictionary<string, InlineValueListDef> generatedValueLists, List<string> log)
		{
			foreach (var newEntityInfo in schemaEndPoint.EntityDefsInfo.EntityDefInfos.Where(entity => entity.IsSelected))
			{
				// If the entity is already in the reference application, recursing into its fields an performing a "check" to ensure
				// that prior & new match and if not - update to new annd issuing warnings
				var prevEntity = ra.Entities[newEntityInfo.Name];

				if (prevEntity != null)
				{
					// Unused fields are pruned only when the schema is activated; otherwise
					// existing fields are kept and only merged.
					if (schemaEndPoint.SchemaIsActivated)
					{
						RemoveUnusedFields(prevEntity, newEntityInfo, log);
					}

					MergeNewAndExistingFields(prevEntity, newEntityInfo, schemaEndPoint, generatedValueLists, 
						log, schemaEndPoint.BindEnumerationFieldsToValueLists, schemaEndPoint.CreateConstraintsForEnumerationFields);
				}
				// if the entity isn't in the reference application, simply create the entity and recursively create all the fields
				else
				{
					prevEntity = newEntityInfo.ConvertToEntityDef();
					// The converted entity starts without fields so that only selected fields,
					// each with its validations and those of its child fields synced, are added below.
					prevEntity.Fields.Clear();
					ra.Entities.Add(prevEntity);

					MergeNewAndExistingFields(prevEntity, newEntityInfo, schemaEndPoint, generatedValueLists, 
						log, schemaEndPoint.BindEnumerationFieldsToValueLists, schemaEndPoint.CreateConstraintsForEnumerationFields);
				}

				// Marks every selected entity, whether new or existing, as coming from the
				// external schema.
				prevEntity.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["OriginatedFromExtSchema"] = true.ToString();
			}


		}

		private static void AlignSelectedEntitiesAndFields(ISchemaEndPoint schemaEndPoint)
		{
			var entities = schemaEndPoint.EntityDefsInfo.EntityDefInfos.GroupBy(entity => entity.Name)
				.ToDictionary(group => group.Key, group => group.FirstOrDefault(entity => entity.IsSelected) ?? group.First());
			foreach (EntityDefInfo entInfo in schemaEndPoint.EntityDefsInfo.EntityDefInfos)
			{
				AlignSelectedEntitiesAndFields_Recurse(entInfo, entities);
			}
		}

		private static void AlignSelectedEntitiesAndFields_Recurse(IContainsFields container, Dictionary<string, EntityDefInfo> entities)
		{
			foreach (FieldDefInfo childField in container.Fields)
			{
				switch (childField.DataType)
				{
					case DataType.Entity:
						{
							EntityDefInfo childEntityInfo;
							// An entity-typed field stays selected only if the entity it refers to
							// is also in the schema and selected, so no field points at an entity
							// that will not be created.
							childField.IsSelected = childField.IsSelected &&
						   entities.TryGetValue(childField.DataTypeEntityName, out childEntityInfo) && childEntityInfo.IsSelected;
							break;
						}
					case DataType.Complex:
						{
							AlignSelectedEntitiesAndFields_Recurse(childField, entities);
							break;
						}
				}
			}
		}

		private static void EnsureNoDuplicateSelectedAliases(ISchemaEndPoint schemaEndPoint)
		{
			var selectedEntities = new Dictionary<string, bool>();

			foreach (EntityDefInfo entInfo in schemaEndPoint.EntityDefsInfo.EntityDefInfos.Where(entity => entity.IsSelected))
			{
				bool aliasAlreadyEncountered;
				// The value records whether a name was seen more than once: false on first sight,
				// true on any repeat.
				if (selectedEntities.TryGetValue(entInfo.Name, out aliasAlreadyEncountered))
				{
					selectedEntities[entInfo.Name] = true; // This alias has been encountered more than once
				}
				else
				{
					selectedEntities.Add(entInfo.Name, false);
				}
			}

			// Don't allow duplicate aliases to be selected at once
			string duplicateAliases = string.Join("; ", selectedEntities.Where(alias => alias.Value).Select(alias => alias.Key));
			// All duplicate names are reported together, joined with "; ", before any change is
			// made to the application.
			if (duplicateAliases.Length > 0)
			{
				throw new RuleException(string.Format("Cannot apply - One or more duplicate selected alias(es): {0}.", duplicateAliases));
			}
		}

		private static void RecurseForEnumsandElementsDuplicates(FieldDefCollection Fields, string enumFacetRestriction, IDictionary<string, int> uniqueElementNames, IDictionary<string, string> aliasedEnums)
		{
			foreach (FieldDefInfo fld in Fields)
			{
				// drill into the tree first
				if (fld.IsCollection)
					RecurseForEnumsandElementsDuplicates(fld.Fields, enumFacetRestriction, uniqueElementNames, aliasedEnums);

				if (fld.Restrictions.Length > 0)
				{
					// determine if the element has an enum value list - note the enum facet may be applied to elements 'inline' or 'shared' so we need to dedupe either way..
					if (fld.Restrictions.Any(restriction => restriction.Name == enumFacetRestriction))
					{
						// The first field with a given enumeration type picks the unique name;
						// later fields sharing that type reuse it through the else branch.
						if (!aliasedEnums.ContainsKey(fld.SimpleTypeFullName))
						{
							// remember what the value list that we're aliasing was called...
							var oldValueListName = fld.SimpleTypeFullName;

							// when an enum (or shared restriction) is added the element name is auto generated - make sure it doesn't collide with a different element name already used - if so we add a unique suffix and add it to the unique element name list
							while (uniqueElementNames.ContainsKey(fld.SimpleTypeFullName))
							{
								// a known edge case - if we have something posing as one element with another eleemnt - we need to add more unique alias or be able to delete existing modling constructs
								if (fld.SimpleTypeFullName.EndsWith("_ValueList"))
									fld.SimpleTypeFullName = fld.SimpleTypeFullName + "_";
								else
									fld.SimpleTypeFullName = fld.SimpleTypeFullName + "_ValueList";
							}

							// The chosen name is reserved so a later enumeration cannot be given
							// the same one.
							uniqueElementNames[fld.SimpleTypeFullName] = 0;

							aliasedEnums[oldValueListName] = fld.SimpleTypeFullName;
						}
						else
						{
							fld.SimpleTypeFullName = aliasedEnums[fld.SimpleTypeFullName];
						}
					}
				}
			}
		}

		private static void GetElementNamesRecurse(IEnumerable<RuleRepositoryDefCollection> collections, IDictionary<string, int> elementNames)
		{
			foreach (var subelement in collections.SelectMany(collection => collection.Cast<RuleRepositoryDefBase>()))
			{
				elementNames[subelement.Name] = 0;

				// Recursion descends only into elements that have child collections; every name
				// found is stored with a dummy value of 0.
				if (subelement.GetAllChildCollections().Length > 0)
					GetElementNamesRecurse(subelement.GetAllChildCollections(), elementNames);
			}
		}

		private static void SyncDataTypeEtc(List<string> log, FieldDef oldField, FieldDefInfo newField)
		{
			// The entity is cast to EntityDefInfo to read whether the schema tells date from
			// date-time; when it cannot, a switch between those two types is not reported as a
			// change.
			if (!DataTypesTrulyMatch(oldField, newField, ((EntityDefInfo)newField.ThisEntity).SchemaSupportsDateAndDateTime))
			{
				if (oldField.DataType != newField.DataType)
				{
					log.Add(string.Format("Data Type for field {0} changed from {1} to {2}.", oldField.Name, oldField.DataType, newField.DataType));
				}
				else if (oldField.DataTypeEntityName != newField.DataTypeEntityName)
				{
					log.Add(string.Format("DataTypeEntityName for field {0} changed from {1} to {2}.", oldField.Name, oldField.DataTypeEntityName, newField.DataTypeEntityName));
				}
				else if (oldField.CollectionMemberName != newField.CollectionMemberName)
				{
					log.Add(string.Format("CollectionMemberName for field {0} changed from {1} to {2}.", oldField.Name, oldField.CollectionMemberName, newField.CollectionMemberName));
				}
				else
				{
					// Reaching here means DataTypesTrulyMatch saw a difference that none of the
					// three compared properties shows, so the sync stops instead of copying values
					// blindly.
					throw new RuleException(string.Format("Unknown reason for field type mismatch on field: {0}.", newField.AuthoringElementPath));
				}

				oldField.DataType = newField.DataType;
				oldField.DataTypeEntityName = newField.DataTypeEntityName;
				oldField.CollectionMemberName = newField.CollectionMemberName;
			}

			if (oldField.CustomXmlName != newField.CustomXmlName)
			{
				log.Add(string.Format("CustomXmlName for field {0} changed from '{1}' to '{2}'.", oldField.AuthoringElementPath, oldField.CustomXmlName, newField.CustomXmlName));
				oldField.CustomXmlName = newField.CustomXmlName;
			}

			if (oldField.ReadOnly != newField.ReadOnly)
			{
				oldField.ReadOnly = newField.ReadOnly;
				log.Add(string.Format("ReadOnly for field {0} changed to '{1}'.", oldField.AuthoringElementPath, newField.ReadOnly));
			}

			if (oldField.FixedLengthCollection != newField.FixedLengthCollection)
			{
				oldField.FixedLengthCollection = newField.FixedLengthCollection;
				log.Add(string.Format("FixedLengthCollection for field {0} changed to '{1}'.", oldField.AuthoringElementPath, newField.FixedLengthCollection));
			}

			// A field may become calculated, but a calculated field is never turned back into a
			// plain one by the schema.
			bool calculatedChangeAllowed = !oldField.IsCalculated || newField.IsCalculated;
			if (calculatedChangeAllowed && oldField.IsCalculated != newField.IsCalculated)
			{
				log.Add(string.Format("Field Type for field {0} changed from IsCalculated={1}.", oldField.Name, oldField.IsCalculated));
				oldField.IsCalculated = newField.IsCalculated;
			}

			if (oldField.IsCollection != newField.IsCollection)
			{
				log.Add(string.Format("Field Type for field {0} changed from IsCollection={1}", oldField.Name, oldField.IsCollection));
				oldField.IsCollection = newField.IsCollection;
			}

			if (oldField.IsAnEntityDataType)
			{
				// Compare some aspects of the field def
				SyncDataTypeEntityType(log, oldField, newField);
			}

			if (oldField.StateLocation != StateLocation.EntityState)
			{
				// The field is kept and only logged, because its state location has to be
				// corrected by hand.
				log.Add(string.Format("StateLocation for field {0} is {1} - must be manually changed to {2} or the schema endpoint property de-selected.", oldField.AuthoringElementPath, oldField.StateLocation, StateLocation.EntityState));
			}
		}

		private static bool DataTypesTrulyMatch(FieldDef d1, FieldDef d2, bool schemaSupportsDateAndDateTime)
		{
			// Two entity-typed fields count as matching here; a change of the entity type itself
			// is handled in SyncDataTypeEntityType.
			if (d1.IsAnEntityDataType && d2.IsAnEntityDataType)
				return true;

			if (!schemaSupportsDateAndDateTime && d1.IsDateOrDateTimeType && d2.IsDateOrDateTimeType)
				return true;

			return d1.DataType == d2.DataType;
		}

		private static void SyncValidations(FieldDef oldField, FieldDefInfo newField, ISchemaEndPoint schemaEndPoint, 
			IDictionary<string, InlineValueListDef> generatedValueLists, bool bindEnumerationFieldsToValueLists, bool createConstraintsForEnumerationFields)
		{

			// Constraints are built before the value list from the same restrictions; the bind and
			// constraint flags passed in are not used here.
			newField.CreateConstraintsFromRestrictions(oldField, schemaEndPoint);
			newField.CreateValueListFromRestrictions(oldField, schemaEndPoint, generatedValueLists);
		}

		private static void SyncDataTypeEntityType(ICollection<string> log, FieldDef oldField, FieldDefInfo newField)
		{
			// The entity type is replaced only when the old one is no longer valid for the new
			// field, so a still-valid type is kept.
			if (!newField.IsEntityTypeValid(oldField.DataTypeEntityName))
			{
				log.Add(string.Format("Entity Type for field {0} changed from {1} to {2}", oldField.Name, oldField.DataTypeEntityName, newField.DataTypeEntityName));
				oldField.DataTypeEntityName = newField.DataTypeEntityName;
			}
		}
	}

}
