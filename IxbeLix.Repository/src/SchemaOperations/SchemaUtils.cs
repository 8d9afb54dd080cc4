/*
 * Builds, compares and merges imported schema catalogs of entity and field definitions. It maps
 * OLE DB column types to CLR types and then to catalog data types, and hashes a catalog with its
 * Guid attributes cleared. The merge matches each new entity to a prior entity, first by mapped
 * source name and namespace and then through anonymous entity references. Matched entities and
 * fields take the prior names and selection, and selection is then spread to the entities they
 * depend on. FkConstraintInfo holds one foreign key's table and column names and resolves them to
 * columns of a DataSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data;
using System.Data.OleDb;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.SchemaOperations
{
    /// <summary>
    /// Stateless helpers; every method works only on its arguments, except the read-only prefix set
    /// used to recognise model group collection names.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class SchemaUtils
    {
        /// <summary>
        /// Returns a hashcode for entityDefsInfo after removing non-deterministic details 
        /// </summary>
        /// <param name="entityDefsInfo"></param>
        /// <returns></returns>
        public static int GetImportHashCode(EntityDefsInfo entityDefsInfo)
        {
            // Serializes the catalog to XML, blanks every Guid attribute, then hashes the text, so
            // two catalogs that differ only in Guid values give the same result.
            XDocument xml;
            // The invariant culture covers only the serialization, so numbers and dates in the XML
            // are written the same whatever the thread culture.
            using (CultureUtility.SwitchThreadCultureToInvariant())
                xml = XDocument.Parse(entityDefsInfo.ObjectToXML());

            // Clear identity attributes
            foreach (XAttribute guidAttr in xml.Descendants().Attributes().Where(attr => attr.Name == "Guid"))
                guidAttr.Value = "";

            // XDocument.Descendants includes the root element, so a Guid attribute on the root is
            // also cleared before the text is hashed.
            return xml.ToString().GetHashCode();
        }

        /// <summary>
        /// Returns the first element whose Name equals entityName exactly. The foreach casts each
        /// element to EntityDefInfo, so the list must hold only EntityDefInfo objects.
        /// </summary>
        public static EntityDefInfo GetEntityByName(List<object> col, string entityName)
        {
            foreach (EntityDefInfo entity in col)
                if (entity.Name == entityName) return entity;

            // A missing name is an error rather than a null result, so callers need no null check.
            throw new ApplicationException("Could not find EntityDefInfo: " + entityName);
        }

        /// <summary>
        /// Reports whether any field, at any nesting depth, has fromTbl as its entity data type.
        /// All direct fields are checked before the search goes into each field's own Fields.
        /// </summary>
        public static bool ChildRefExists(FieldDefCollection fields, string fromTbl)
        {
            foreach (FieldDefInfo fieldInfo in fields)
            {
                if (fieldInfo.DataTypeEntityName == fromTbl) return true;
            }
            foreach (FieldDefInfo fieldInfo in fields)
            {
                if (ChildRefExists(fieldInfo.Fields, fromTbl)) return true;
            }
            return false;
        }

        /// <summary>
        /// Matches on MappedSourceEntityName, not Name, and returns the first match; if nothing
        /// matches it throws instead of returning null.
        /// </summary>
        public static EntityDefInfo GetEntityInfoForTbl(List<object> entityInfos, string fromTbl)
        {
            foreach (EntityDefInfo entityInfo in entityInfos)
            {
                if (entityInfo.MappedSourceEntityName == fromTbl) return entityInfo;
            }
            throw new ApplicationException("Could not find MappedSourceEntityName: " + fromTbl);
        }

        /// <summary>
        /// Maps an OLE DB column type to the CLR type used for the column. A null result means the
        /// column should be skipped, and a note explaining why is appended to notes.
        /// </summary>
        public static Type GetClrDataType(OleDbType type, string colName, List<string> notes)
        {
            switch (type)
            {
                // All integer types up to 16 bits, signed or unsigned, map to int.
                case OleDbType.SmallInt:
                case OleDbType.Integer:
                case OleDbType.TinyInt:
                case OleDbType.UnsignedTinyInt:
                case OleDbType.UnsignedSmallInt:
                    return typeof(int);
                case OleDbType.UnsignedInt:
                case OleDbType.BigInt:
                    // BigInt and UnsignedInt are mapped to long, so their values fit.
                    return typeof(long);
                case OleDbType.Boolean:
                    return typeof(bool);
                // Currency and every exact numeric form map to decimal, keeping their precision.
                case OleDbType.Currency:
                case OleDbType.Decimal:
                case OleDbType.Numeric:
                case OleDbType.VarNumeric:
                    return typeof(decimal);
                case OleDbType.Date:
                case OleDbType.Filetime:
                case OleDbType.DBDate:
                case OleDbType.DBTime:
                case OleDbType.DBTimeStamp:
                    return typeof(DateTime);
                // Single is widened to double, so both floating-point forms share one CLR type.
                case OleDbType.Single:
                case OleDbType.Double:
                    return typeof(double);
                case OleDbType.Empty:
                case OleDbType.Error:
                    // Empty and Error are the only types that return null, so callers must handle
                    // a null return.
                    notes.Add("Unsupported type " + type + " for col " + colName + ", ignoring");
                    return null;
                case OleDbType.Binary:
                case OleDbType.VarBinary:
                    return typeof(byte[]);
                // A Guid column is read as a string, so it later maps to DataType.String, not to a
                // Guid type.
                case OleDbType.Guid:
                case OleDbType.Char:
                case OleDbType.WChar:
                case OleDbType.VarChar:
                case OleDbType.VarWChar:
                    return typeof(string);
                default: // LongVarChar and LongVarWChar
                    // Any type not listed, such as IUnknown or Variant, falls back to string and
                    // leaves a note instead of failing.
                    notes.Add("Unknown type " + type + " for col " + colName + " defaulting to string");
                    return typeof(string);
            }
        }

        /// <summary>
        /// Passes IUnknown as the OLE DB type, so a DateTime through this overload always gives
        /// DataType.DateTime and never DataType.Date.
        /// </summary>
        public static DataType CnvFromClrType(Type type, string colName)
        {
            return CnvFromClrType(type, OleDbType.IUnknown, colName);
        }

        /// <summary>
        /// Maps the CLR type from GetClrDataType to the catalog DataType. dbType is read only to
        /// tell a date column apart from a date-time column.
        /// </summary>
        public static DataType CnvFromClrType(Type type, OleDbType dbType, string colName)
        {
            // long joins int under Integer, so an UnsignedInt or BigInt column is also reported as
            // Integer.
            if (type == typeof(int) || type == typeof(long))
                return DataType.Integer;
            if (type == typeof(bool))
                return DataType.Boolean;
            if (type == typeof(decimal))
                return DataType.Number;
            if (type == typeof(DateTime))
            {
                // Only DBDate becomes Date. Date, Filetime, DBTime and DBTimeStamp all become
                // DateTime.
                if (dbType == OleDbType.DBDate)
                    return DataType.Date;
                return DataType.DateTime;
            }
            if (type == typeof(double))
                return DataType.Number;
            if (type == typeof(string))
                return DataType.String;

            // Types with no case here, such as byte[] from binary columns and null, give
            // DataType.None.
            return DataType.None;
        }

        /// <summary>
		/// Given an input string (type name), returns a pluralized version using a simple English-pluralization rule set.
		/// </summary>
		/// <param name="singName">singName input string</param>
		/// <returns>pluralized version of <text>singName</text></returns>
		public static string GetPluralName(string singName)
        {
            // singName must hold at least one character; for an empty string Substring receives -1
            // and throws. A name ending in "s" gets "es" ("Address" gives "Addresses"); every
            // other name, including one ending in "y", gets "s".
            switch (singName.Substring(singName.Length - 1))
            {
                case "y":
                    return singName + "s";
                case "s":
                    return singName + "es";
                default:
                    return singName + "s";
            }
        }

        /// <summary>
		/// Checks for the given entityDef and all nested entityDefs (recursively) and selects all that are associated with their parent. 
		/// The EntityDefInfo.Name properties of the theEntityDefsInfo.EntityDefInfos collection must not be altered for this code to work correctly.
		/// </summary>
		/// <param name="theEntityDefsInfo">The list of known entity def infos being displayed</param>
		/// <param name="theJustSelectedEntity">The next entity that has been 'selected'</param>
		public static void CheckAllSelectedDependentEntities(EntityDefsInfo theEntityDefsInfo, EntityDefInfo theJustSelectedEntity)
        {
            // Starts the recursion with an empty list of visited entity names.
            CheckAllSelectedDependentEntities(new List<object>(), theEntityDefsInfo, theJustSelectedEntity);
        }
        /// <summary>
        /// The entitiesChecked list holds entity names already visited. It lets entities that
        /// reference each other be walked once each instead of recursing without end.
        /// </summary>
        private static void CheckAllSelectedDependentEntities(List<object> entitiesChecked, EntityDefsInfo theEntityDefsInfo, EntityDefInfo theJustSelectedEntity)
        {
            // Only fields that are both selected and entity-typed spread selection; other fields
            // are passed over.
            foreach (FieldDefInfo theFieldDefInfo in theJustSelectedEntity.GetAllFields())
            {
                if (theFieldDefInfo.IsSelected && theFieldDefInfo.IsAnEntityDataType)
                {
                    // EntityDefInfos is searched by entity name here; a selected field whose
                    // target is not in the catalog is cleared and skipped.
                    if (!theEntityDefsInfo.EntityDefInfos.Contains(theFieldDefInfo.DataTypeEntityName))
                    {
                        // This field cannot be selected, as the entity it depends on is not part of the object graph to be imported.
                        // This is presumably because an anonymous entity is with the data type of the field that is nested in one
                        // or more complex types.
                        theFieldDefInfo.IsSelected = false;
                        continue;
                    }

                    // Each subclass in the field's substitution group is looked up by mapped name
                    // with an empty namespace, and unresolved names are ignored.
                    foreach (var mappedSubClassEntityName in theFieldDefInfo.SubstitutionGroupInfo.SubClassMappedEntityNames)
                    {
                        var subClassEntity = theEntityDefsInfo.GetEntityDefInfoByMappedFQName(mappedSubClassEntityName, string.Empty);
                        // A subclass is recursed into only on its first visit. Its name is
                        // recorded before the recursion, so a cycle back to it stops.
                        if (subClassEntity != null && !entitiesChecked.Contains(subClassEntity.Name))
                        {
                            // The subclassEntity exists as dependency of field that is selected, so it should be selected as well
                            entitiesChecked.Add(subClassEntity.Name);
                            theEntityDefsInfo.EntityDefInfos[subClassEntity.Name].IsSelected = true;
                            CheckAllSelectedDependentEntities(entitiesChecked, theEntityDefsInfo, theEntityDefsInfo.EntityDefInfos[subClassEntity.Name]);
                        }
                    }

                    // The field's own target entity is selected and walked the same way, again
                    // recording the name before recursing.
                    if (!entitiesChecked.Contains(theFieldDefInfo.DataTypeEntityName))
                    {
                        // This is an entity field that has not been checked before, so set it selected and examine
                        // it's contents for dependencies recursively
                        entitiesChecked.Add(theFieldDefInfo.DataTypeEntityName);
                        theEntityDefsInfo.EntityDefInfos[theFieldDefInfo.DataTypeEntityName].IsSelected = true;
                        CheckAllSelectedDependentEntities(entitiesChecked, theEntityDefsInfo, theEntityDefsInfo.EntityDefInfos[theFieldDefInfo.DataTypeEntityName]);
                    }

                    // Reads IsSelected again because the recursion above may have changed it. This
                    // pass selects every resolvable subclass, including ones already visited and
                    // skipped by the first loop.
                    if (theFieldDefInfo.IsSelected)
                    {
                        // Select all associated substitution entities, which aren't reachable by graph traversal
                        foreach (var mappedSubClassEntityName in theFieldDefInfo.SubstitutionGroupInfo.SubClassMappedEntityNames)
                        {
                            var subClassEntity = theEntityDefsInfo.GetEntityDefInfoByMappedFQName(mappedSubClassEntityName, string.Empty);
                            if (subClassEntity != null)
                            {
                                subClassEntity.IsSelected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks two parallel field trees, new and prior, looking for the entity-typed field in the
        /// new tree that points at newEntityName. On a hit it returns the name of the entity that
        /// the matching prior field points at.
        /// </summary>
        private static bool FindAnonymousEntity(IContainsFields newContainer, IContainsFields prevContainer, string newEntityName, out string prevEntityName)
        {
            // Taken as an array once, because the fallback below counts names across all of the
            // new fields.
            var newFields = newContainer.Fields.Cast<FieldDefInfo>().ToArray();

            foreach (FieldDefInfo newField in newFields)
            {
                // The preferred prior field has the same mapped source name and the same
                // namespace.
                var prevField = prevContainer.Fields.Cast<FieldDefInfo>().FirstOrDefault(field => field.MappedSourceFieldName == newField.MappedSourceFieldName &&
                                                                                                  field.Namespace == newField.Namespace);
                if (prevField == null)
                {
                    // The fallback ignores namespace only when the mapped source name is unique
                    // among the new fields. This keeps two same-named fields in different
                    // namespaces from both claiming one prior field.
                    if (newFields.Count(field => field.MappedSourceFieldName == newField.MappedSourceFieldName) == 1)
                        prevField = prevContainer.Fields.Cast<FieldDefInfo>().FirstOrDefault(field => field.MappedSourceFieldName == newField.MappedSourceFieldName);
                    if (prevField == null)
                        continue;
                }
                switch (newField.DataType)
                {
                    case DataType.Entity:
                        // Both sides must be entity-typed, and the new field must point at the
                        // entity being searched for.
                        if (prevField.DataType == DataType.Entity && newField.DataTypeEntityName == newEntityName)
                        {
                            prevEntityName = prevField.DataTypeEntityName;
                            return true;
                        }
                        break;
                    case DataType.Complex:
                        // Complex fields are walked into on both sides at once, and a hit anywhere
                        // below ends the whole search.
                        if (prevField.DataType == DataType.Complex && FindAnonymousEntity(newField, prevField, newEntityName, out prevEntityName))
                            return true;
                        break;
                }
            }

            // out parameters must be set on every path; null here means no anonymous match.
            prevEntityName = null;
            return false;
        }

        // Sync anonymous entities, allowing names to float up from actual usages over time
        private static void SyncEntityDefInfoAliasAndRenameDuplicateNamedPeers(EntityDefInfo prevEntity, EntityDefInfo newEntity, Dictionary<string,EntityDefInfo> newAliases, Dictionary<string, string> renamedEntities)
        {
            // Nothing to do when the names already agree; this also keeps the map from getting a
            // duplicate key.
            if (newEntity.Name == prevEntity.Name)
                return;

            // The entity's old name key is removed before its rename is recorded.
            newAliases.Remove(newEntity.Name);
            renamedEntities[newEntity.Name] = prevEntity.Name;
            newEntity.Name = prevEntity.Name;
            
            // If another new entity already uses the target name, that entity must give it up.
            if (newAliases.TryGetValue(prevEntity.Name, out var existing))
            {
                var i = 1;
                // Takes a numeric suffix after the last underscore when there is one: "Item_4"
                // becomes "Item_5". A name with no usable suffix, such as "Address", becomes
                // "Address_2".
                var usi = existing.Name.LastIndexOf('_'); // underscore i
                existing.Name = (usi > 0 && existing.Name.Length > usi + 1 && int.TryParse(existing.Name.Substring(usi + 1), out i))  
                        ? existing.Name.Substring(0, usi) + "_" + ++i 
                        : existing.Name + "_2";
                // If the numbered name is taken, the number keeps rising. After a failed parse, i
                // was set to 0, and Math.Max makes the next try "_3": "Foo_bar_2" is taken, so
                // "Foo_bar_3" is tried.
                while (newAliases.ContainsKey(existing.Name))
                {
                    i = Math.Max(i, 2);
                    existing.Name = existing.Name.Substring(0, existing.Name.LastIndexOf('_')) + "_" + ++i;
                }
                // The target name's key must be removed before it is added again below, or
                // Dictionary.Add would throw on the duplicate.
                newAliases.Remove(prevEntity.Name);
                renamedEntities[prevEntity.Name] = existing.Name;
                newAliases.Add(existing.Name, existing);
            }

            // The prior name now maps to newEntity, so later calls can find it through newAliases.
            newAliases.Add(prevEntity.Name, newEntity);
        }

        // Merging prior bound catalog with new bound catalog requires matching up existing and 
        // often duplicated non-erlgl prior catalog entities with newly selected erlgl entities with potentially
        // different entity names. Rather than rebuilding all the logic to propgate entity renames
        // throughout the import logic, persist new entities Names from newInfo but point all refs to
        // prevInfo existing entities. Any fields in newInfo are stil mapped back to the right prevInfo 
        // entities and named to match.
        public static EntityDefsInfo MergePriorEntityWithNew(EntityDefsInfo prevInfo, EntityDefsInfo newInfo, bool deselectNewIfPriorSelected)
        {
            // Computed before anything is renamed or reselected. It is true when some selected
            // prior entity still exists in the new catalog by mapped name and namespace.
            var priorHasSelected = prevInfo.EntityDefInfos.Any(prevEntity => prevEntity.IsSelected && newInfo.GetEntityDefInfoByMappedFQName(prevEntity.MappedSourceEntityName, prevEntity.Namespace) != null);

            Dictionary<string, EntityDefInfo> newInfoEntityDefInfoMap;
            Dictionary<string, EntityDefInfo> prevInfoEntityDefInfoMap;
            Dictionary<EntityDefInfo, EntityDefInfo> matchedEntities = new Dictionary<EntityDefInfo, EntityDefInfo>();
            Dictionary<string, string> renamedEntities;

            // handle all prior erlgls first

            newInfoEntityDefInfoMap = newInfo.EntityDefInfos.ToDictionary(entity => entity.Name); // for fast seeking existing name
            prevInfoEntityDefInfoMap = prevInfo.EntityDefInfos.ToDictionary(entity => entity.Name); // for fast seeking existing name
            renamedEntities = new Dictionary<string, string>();
            // The working copies shrink as matches are found, so each prior entity is matched at
            // most once.
            var prevEntities = new List<EntityDefInfo>(prevInfo.EntityDefInfos);
            var newEntities = new List<EntityDefInfo>(newInfo.EntityDefInfos);
            foreach (var newEntity in newInfo.EntityDefInfos)
            {
                // First pass: match on mapped source name and namespace, ignoring any "mstns:"
                // prefix. A match takes the prior selection and the prior name.
                if (TryMatchEntityDefInfo(prevEntities, newEntity, out var prevEntity))
                {
                    newEntity.IsSelected = prevEntity.IsSelected;
                    SyncEntityDefInfoAliasAndRenameDuplicateNamedPeers(prevEntity, newEntity, newInfoEntityDefInfoMap, renamedEntities);
                    // Keys are the new entities and values their prior matches; these pairs are
                    // the starting points for the anonymous entity search.
                    matchedEntities.Add(newEntity, prevEntity);
                    prevEntities.Remove(prevEntity);
                    newEntities.Remove(newEntity);
                }
            }
            var matchedAnonEntities = new Dictionary<EntityDefInfo, EntityDefInfo>();

            // Only unmatched entities with no namespace and no bound type are treated as anonymous
            // and tried in the second pass.
            newEntities = newEntities.Where(entity => entity.Namespace == null && entity.BoundEntityTypeInfo == null).ToList();

            // Repeats until a full pass matches nothing. An anonymous entity found in one pass
            // becomes a starting point for the next, so anonymous entities nested under other
            // anonymous entities are reached.
            var prevLen = int.MaxValue;
            while (newEntities.Count < prevLen)
            {
                prevLen = newEntities.Count;
                // Loops over a copy, because matched entities are removed from newEntities while
                // it runs.
                foreach (var newEntity in newEntities.ToArray())
                {
                    foreach (var kvp in matchedEntities.Union(matchedAnonEntities))
                    {
                        if (FindAnonymousEntity(kvp.Key, kvp.Value, newEntity.Name, out var prevEntityName))
                        {
                            // Looks up the prior entity by the name FindAnonymousEntity returned;
                            // the null check skips names it cannot find.
                            var prevEntity = prevInfo.EntityDefInfos[prevEntityName];
                            if (prevEntity != null)
                            {
                                newEntity.IsSelected = prevEntity.IsSelected;
                                SyncEntityDefInfoAliasAndRenameDuplicateNamedPeers(prevEntity, newEntity, newInfoEntityDefInfoMap, renamedEntities);
                                matchedAnonEntities.Add(newEntity, prevEntity);
                                newEntities.Remove(newEntity);
                                // One match is enough; the remaining pairs are not tried for this
                                // entity.
                                break;
                            }
                        }
                    }
                }
            }
            newInfoEntityDefInfoMap.Clear(); // must be rebuilt as entity names may have changed

            // Entities still unmatched are handled by selection state only.
            foreach (var newEntity in newInfo.EntityDefInfos.Where(entity => !matchedEntities.ContainsKey(entity) && !matchedAnonEntities.ContainsKey(entity)))
            {
                if (newEntity.IsSelected)
                {
                    // With the flag set and a prior selection present, a new unmatched selection
                    // is dropped. Otherwise the name gets trailing underscores until it clashes
                    // with no prior name, so "Order" becomes "Order_" or "Order__".
                    if (deselectNewIfPriorSelected && priorHasSelected)
                        newEntity.IsSelected = false;
                    else
                        while (prevInfoEntityDefInfoMap.ContainsKey(newEntity.Name))
                            newEntity.Name += "_";
                }
            }
            prevEntities = new List<EntityDefInfo>(prevInfo.EntityDefInfos);
            foreach (var newEntity in newInfo.EntityDefInfos)
            {
                // Field merging pairs entities by their current names, which the renames above
                // have made equal for matched entities.
                if (prevInfoEntityDefInfoMap.TryGetValue(newEntity.Name, out var prevEntity))
                {
                    MergePriorFieldsWithNew(newInfo, newEntity, prevEntity, renamedEntities);
                    prevEntities.Remove(prevEntity);
                }
            }
            // Runs last, after all selection changes, so every entity that a selected entity
            // depends on ends up selected.
            foreach (var selectedEntity in newInfo.EntityDefInfos.Where(entity => entity.IsSelected))
                CheckAllSelectedDependentEntities(newInfo, selectedEntity);
            return newInfo;
        }

        /// <summary>
        /// Copies prior names and selection onto each new field that matches a prior field, and
        /// points entity-typed fields at renamed entities.
        /// </summary>
        private static void MergePriorFieldsWithNew(EntityDefsInfo newInfo, IContainsFields newContainer, IContainsFields prevContainer, Dictionary<string, string> renamedEntities)
        {
            // Only an entity can be the container here; any other container returns without
            // changes.
            if (!(newContainer is EntityDefInfo))
                return;

            // Model group collections that match nothing are kept aside; they are given unique
            // names once all fields are processed.
            List<FieldDefInfo> unmatchedNewModelGroupCollections = new List<FieldDefInfo>();
            HashSet<FieldDefInfo> matchedPrevModelGroupCollections = new HashSet<FieldDefInfo>();
            HashSet<FieldDefInfo> matchedPrevFieldDefInfos = new HashSet<FieldDefInfo>();

            foreach (FieldDefInfo newField in newContainer.Fields)
            {
                FieldDefInfo prevField;
                if (FieldIsModelGroupCollection(newField))
                {
                    // A model group collection is matched as a whole against prior collections not
                    // yet claimed in this container.
                    if (!TryMatchModelGroupCollection(prevContainer, newField, matchedPrevModelGroupCollections, out prevField))
                    {
                        unmatchedNewModelGroupCollections.Add(newField);
                        continue;
                    }
                    matchedPrevModelGroupCollections.Add(prevField);
                }
                else if (!TryMatchFieldDefInfo(prevContainer, newField, matchedPrevFieldDefInfos, out prevField))
                {
                    // Fallback match by mapped source name alone, used only when exactly one prior
                    // field has that name. With zero or several candidates the new field keeps its
                    // own state.
                    var matchesEntityName = prevContainer.Fields.Cast<FieldDefInfo>().Where(field => field.MappedSourceFieldName == newField.MappedSourceFieldName).ToArray();
                    if (matchesEntityName.Length != 1)
                        continue;
                    prevField = matchesEntityName[0];
                }
                matchedPrevFieldDefInfos.Add(prevField);

                // The prior name and selection win, so a field the user already named or selected
                // stays that way.
                newField.IsSelected = prevField.IsSelected;
                newField.Name = prevField.Name;

                // Entity-typed fields follow renames from the entity matching, for example
                // "Address1" to "Address".
                if (newField.DataType == DataType.Entity && renamedEntities.TryGetValue(newField.DataTypeEntityName, out var newEntityName))
                    newField.DataTypeEntityName = newEntityName;

                // Still differs from the prior target and names no entity in the new catalog, so
                // the target is looked up by mapped source name.
                if (newField.DataType == DataType.Entity && prevField.DataType != DataType.None &&
                        // newField can be changed to match prevField entity name.  If here, still no match
                        newField.DataTypeEntityName != prevField.DataTypeEntityName &&
                        !newInfo.EntityDefInfos.Contains(newField.DataTypeEntityName))
                {
                    // At this point, likely pointing to an unnamed entity
                    // for an entity that exists in both new and prev
                    // If rule authoring demands the erlgl versions should be included in the bound catalog
                    // will need to check for duplicate names in the prev catalog

                    foreach (EntityDefInfo entity in newInfo.EntityDefInfos)
                    {
                        // Every matching entity overwrites the value, so the last entity in the
                        // catalog with that mapped source name wins.
                        if (entity.MappedSourceEntityName == newField.DataTypeEntityName)
                        {
                            newField.DataTypeEntityName = entity.Name;  // pick whatever, it'll get renamed later
                        }
                    }

                    MergePriorFieldsWithNew(newInfo, newField, prevField, renamedEntities);
                }
            }

            // Each unmatched collection gets trailing underscores until no other field in the
            // container shares its Name, so "[xs:seq" names stay unique.
            foreach (var unmatchedModelGroupCollection in unmatchedNewModelGroupCollections)
            {
                var newFields = newContainer.Fields.Cast<FieldDefInfo>().Where(field => field != unmatchedModelGroupCollection).ToArray();
                while (AnonymousComparer.Contains(newFields, unmatchedModelGroupCollection, field => field.Name))
                    unmatchedModelGroupCollection.Name += "_";
            }
        }

        /// <summary>
        /// Three seven-character prefixes, all the same length as "[xs:all", so one fixed Substring
        /// length checks all three.
        /// </summary>
        private static readonly HashSet<string> _fabricatedModelGroupCollectionName = new HashSet<string>(new[] { "[xs:all", "[xs:cho", "[xs:seq" });

        // For explanation of fabricated MappedSourceFieldName, see ModelGroupIdentifier.GetMappedSourceFieldName
        public static bool IsFabricatedModelGroupCollectionName(string xsdName)
        {
            // The name must be longer than the prefix: exactly "[xs:all" is rejected, while
            // "[xs:sequence..." matches through "[xs:seq".
            return xsdName != null && xsdName.Length > "[xs:all".Length && _fabricatedModelGroupCollectionName.Contains(xsdName.Substring(0, "[xs:all".Length));
        }
        
        public static bool IsFabricatedModelGroupDefinitionCollectionName(string xsdName)
        {
            // Same test for the "[xs:group:" prefix, which also requires at least one character
            // after it.
            return xsdName != null && xsdName.Length > "[xs:group:".Length && xsdName.Substring(0, "[xs:group:".Length) == "[xs:group:";
        }

        /// <summary>
        /// A field counts as a model group collection when its mapped source name has either
        /// fabricated form.
        /// </summary>
        public static bool FieldIsModelGroupCollection(FieldDefInfo fieldDefInfo)
        {
            return IsFabricatedModelGroupCollectionName(fieldDefInfo.MappedSourceFieldName) || IsFabricatedModelGroupDefinitionCollectionName(fieldDefInfo.MappedSourceFieldName);
        }

        private static bool TryMatchModelGroupCollection(IContainsFields prevContainer, FieldDefInfo newModelGroupCollection, HashSet<FieldDefInfo> matchedPrevModelGroupCollections, out FieldDefInfo match)
        {
            // Look for an existing model group collection match to use instead of a new model group collection in case
            //  a newly selected entity adds a new field to a model group collection that already exists in the prior import

            // This may not be sufficient, but a match requires all
            //  1. a match containing all of the fields (in the same order) of a prev model group collection (although prev may contain other fields)
            foreach (var prevModelGroupCollection in prevContainer.Fields.Cast<FieldDefInfo>().Where(field => !matchedPrevModelGroupCollections.Contains(field)).Where(FieldIsModelGroupCollection))
            {
                bool modelGroupMatch = false;
                // A fresh set for each prior candidate, so claims made while testing one candidate
                // do not carry over to the next.
                var matchedPrevFieldDefInfos = new HashSet<FieldDefInfo>();

                // 	Search Loop:
                foreach (FieldDefInfo newField in newModelGroupCollection.Fields)
                {
                    FieldDefInfo prevField;
                    if (FieldIsModelGroupCollection(newField))
                    {
                        //          a. if inner model group
                        //              i. if match, continue Search Loop
                        //              ii. else break Search Loop with no match
                        var prevMatchedModelGroupCollections = new HashSet<FieldDefInfo>();
                        if (!TryMatchModelGroupCollection(prevModelGroupCollection, newField, prevMatchedModelGroupCollections, out prevField))
                        {
                            modelGroupMatch = false;
                            break;
                        }
                    }
                    else if (!TryMatchFieldDefInfo(prevModelGroupCollection, newField, matchedPrevFieldDefInfos, out prevField))
                    {
                        //      b. else if no match, break Search Loop with no match
                        modelGroupMatch = false;
                        break;
                    }

                    matchedPrevFieldDefInfos.Add(newField);
                    // Stays true only when every new inner field matched. A new collection with no
                    // fields leaves it false and therefore never matches.
                    modelGroupMatch = true;
                }

                // .  finally 
                //      i. if matched all the fields (knowing models may contain different fields), save prevModelGroupCollection
                if (modelGroupMatch)
                {
                    match = prevModelGroupCollection;
                    return true;
                }
            }
            
            //      ii. otherwise no match
            match = null;
            return false;
        }

        /// <summary>
        /// Entities match on equal Namespace and on mapped source names equal once "mstns:" is
        /// removed anywhere in them, so "mstns:Order" matches "Order". A null mapped source name on
        /// either side never matches, and the first match in prevList wins.
        /// </summary>
        public static bool TryMatchEntityDefInfo(IEnumerable<EntityDefInfo> prevList, EntityDefInfo candidate, out EntityDefInfo match)
        {
            foreach (var entity in prevList)
                if (candidate.MappedSourceEntityName != null &&
                    entity.MappedSourceEntityName != null && entity.Namespace == candidate.Namespace &&
                    entity.MappedSourceEntityName.Replace("mstns:", string.Empty) == candidate.MappedSourceEntityName.Replace("mstns:", string.Empty))
                {
                    match = entity;
                    return true;
                }
            match = null;
            return false;

        }

        /// <summary>
        /// Same rule as for entities, applied to fields. Prior fields already in duplicateCheck are
        /// skipped, so a caller that adds its matches there claims each prior field only once.
        /// </summary>
        public static bool TryMatchFieldDefInfo(IContainsFields prevList, FieldDefInfo candidate, HashSet<FieldDefInfo> duplicateCheck, out FieldDefInfo match)
        {
            foreach (var field in prevList.Fields.Cast<FieldDefInfo>())
                if (!duplicateCheck.Contains(field) &&
                    candidate.MappedSourceFieldName != null && field.Namespace == candidate.Namespace &&
                    field.MappedSourceFieldName != null && field.MappedSourceFieldName.Replace("mstns:", string.Empty) == candidate.MappedSourceFieldName.Replace("mstns:", string.Empty))
                {
                    match = field;
                    return true;
                }
            match = null;
            return false;
        }
    }

    /// <summary>
    /// Describes one foreign key: source and target table names, their column lists and their
    /// mapped table names. The mapped names are the keys used to find the tables in the DataSet.
    /// </summary>
    internal class FkConstraintInfo
    {
        private readonly DataSet _ds;

        public string FromTbl;
        public List<string> FromCols = new List<string>();
        public string ToTbl;
        public List<string> ToCols = new List<string>();
        public string FromTblMapped;
        public string ToTblMapped;

        /// <summary>
        /// Leaves the DataSet null, so this object can only hold names. The column getters need a
        /// DataSet whenever their column list is not empty.
        /// </summary>
        public FkConstraintInfo(string fromTbl, string toTbl, string fromTblMapped, string toTblMapped) : this(null, fromTbl, toTbl, fromTblMapped, toTblMapped)
        {
        }

        public FkConstraintInfo(DataSet ds, string fromTbl, string toTbl, string fromTblMapped, string toTblMapped)
        {
            _ds = ds;
            FromTbl = fromTbl;
            ToTbl = toTbl;
            FromTblMapped = fromTblMapped;
            ToTblMapped = toTblMapped;
        }

        /// <summary>
        /// Resolves FromCols in order against the mapped source table. An empty list returns an
        /// empty array without reading the DataSet.
        /// </summary>
        public DataColumn[] GetFromDataColumns()
        {
            List<DataColumn> data = new List<DataColumn>();
            foreach (string col in FromCols)
            {
                // The table check runs inside the loop, so a missing table is reported only when
                // there is at least one column to resolve.
                if (_ds.Tables[FromTblMapped] == null)
                    throw new RuleException("Could not map foreign key - referenced table '" + FromTblMapped + "' was not selected in import.");
                // DataColumnCollection's string indexer gives null for an unknown column name, so
                // the array can contain nulls.
                data.Add(_ds.Tables[FromTblMapped].Columns[col]);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Same as GetFromDataColumns, using ToCols and the mapped target table; a missing table
        /// raises a RuleException.
        /// </summary>
        public DataColumn[] GetToDataColumns()
        {
            List<DataColumn> data = new List<DataColumn>();
            foreach (string col in ToCols)
            {
                DataTable table = _ds.Tables[ToTblMapped];
                if (table == null)
                    throw new RuleException("Could not map foreign key - referenced table '" + ToTblMapped + "' was not selected in import.");
                data.Add(table.Columns[col]);
            }
            return data.ToArray();
        }
    }
}
