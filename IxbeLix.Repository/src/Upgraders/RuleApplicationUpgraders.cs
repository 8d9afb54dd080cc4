/*
 * Upgrades rule application definitions saved by earlier releases, one upgrader per schema change,
 * by rewriting either the raw XML with LINQ to XML or the deserialized RuleApplicationDef object
 * model. Several upgraders take the rule app, its XML string and a stream, and reload the document
 * from whichever is non-null, rewinding the stream first. Others walk entities, fields, rule sets
 * and endpoints recursively. Upgraders report changes by appending text to the rule app's warning
 * or message lists, and some stop the load by throwing RuleException. The attribute path rewrites
 * '!' tokens to '@', parses the text, swaps deprecated attribute nodes for function calls and
 * reserializes the document into a new rule app.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Logging;
using IxbeLix.Common.Utilities;
using IxbeLix.Common.Xml.Schema.Xsd;
using IxbeLix.Repository.Classifications;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.ViewsAndControllers;
using IxbeLix.Repository.ViewsAndControllers.WebService;
using Environment = System.Environment;


#endregion

using IxbeLix.Repository.Extensions;
namespace IxbeLix.Repository.Upgraders
{
    /// <summary>
    /// Holds only static members. Each upgrader receives the rule app, its XML text, an XDocument,
    /// or a mix of these. The only shared state is the pair of precompiled regexes and the two
    /// token delimiter constants below.
    /// </summary>
    [ System.Reflection.Obfuscation( ApplyToMembers = true )]
    internal static class RuleApplicationUpgraders
    {
        /// <summary>
        /// Delimiters of tokenized expressions. AttributeMatchandReplace passes them to TrimStart
        /// and TrimEnd as character arrays, so any run of '&lt;' and '%' at the start, or of '%'
        /// and '&gt;' at the end, is stripped rather than the exact pair. For example
        /// "&lt;%Total%&gt;" becomes "Total".
        /// </summary>
        private const string _tokenizedExpressionStart = "<%";
        /// <summary>
        /// Also used to rewrap each rewritten token, so a token that came in as &lt;%...%&gt; goes
        /// back out with the same delimiters.
        /// </summary>
        private const string _tokenizedExpressionEnd = "%>";
        #region Private Data

        // These regex's finds usages of the deprecated attribute nodes: @index|@default|@count|@xpath|@entityid|@invalid|@name|@entityname|@elementid 

        private static readonly Regex attrexpwithbang =
           new Regex(
                   "(!index|!default|!count|!xpath|!entityid|!invalid|!name|!entityname|!elementid)",
                   RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase |
                  RegexOptions.IgnorePatternWhitespace);


        private static readonly Regex attrexp =
            new Regex(
                  "(@index|@default|@count|@xpath|@entityid|@invalid|@name|@entityname|@elementid)",
                  RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase |
                 RegexOptions.IgnorePatternWhitespace);
        #endregion

        ///<summary>
        ///Upgrades a ruleApp that does not contain feature release $rev$ changes specified in CurrentFeatureVersion.
        ///<remarks>
        ///We remove all ValueLists from FieldDef and EndPoint info classes and move them under DataElements.
        ///The first time through we connect the ValueLists to the FieldDef, and put them directly under the ruleapp.DataElements node. 
        ///The next time LoadXml is called, the ValueLists will be under DataElements, so program should be sure to catch the
        ///feature version difference, and just call SaveXml if it's up to date.
        ///</remarks>
        ///</summary>
        public static RuleApplicationDef UpgradeToDynamicValueListsOnDeserializeError(XDocument xdoc /* XDocuments are passed by reference */)
        {
            // Both maps are keyed by the Guid attribute of the FieldDef that owned the list and
            // hold the detached ValueList element. This lets the XML be cleaned and reloaded
            // first, with the lists rebuilt on the loaded object model afterwards. A FieldDef Guid
            // seen twice makes Add throw ArgumentException.
            Dictionary<Guid, XElement> fieldIdToStaticValueList = new Dictionary<Guid, XElement>();
            Dictionary<Guid, XElement> fieldIdToDbValueList = new Dictionary<Guid, XElement>();

            // Namespace-qualified names for the schema elements and the xsi:type attribute. An
            // element with the same local name in another namespace is not found.
            XName fieldDef = XName.Get("FieldDef", "http://www.ixbelix.com/XmlSchema/Schema");
            XName fieldDefInfo = XName.Get("FieldDefInfo", "http://www.ixbelix.com/XmlSchema/Schema");
            XName valueList = XName.Get("ValueList", "http://www.ixbelix.com/XmlSchema/Schema");
            XName type = XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance");
            XName items = XName.Get("Items", "http://www.ixbelix.com/XmlSchema/Schema");

            // Only ValueList elements that are direct children of a FieldDef are examined. Both
            // kinds of list are removed from the XML whether or not they get recorded, so the
            // reloaded document no longer carries them.
            foreach (XElement e in xdoc.Descendants(fieldDef))
            {
                XElement vl = e.Element(valueList);
                if (vl != null)
                {
                    XAttribute t = vl.Attribute(type);
                    // The list kind comes from the xsi:type attribute on the ValueList element
                    // itself. Untyped lists and lists of other types stay in place.
                    if (t != null && t.Value == "StaticFieldValueListDef")
                    {
                        if (vl.Parent != null)
                        {
                            // t is reused to read the xsi:type of the owning FieldDef. Only a
                            // FieldDef without an xsi:type gets its list recorded; a typed parent
                            // still loses the list at the Remove below.
                            t = vl.Parent.Attribute(type);
                            if (t == null)
                            {
                                // The static list is recorded only if Items has at least one
                                // descendant. The inner loop adds on the first descendant and
                                // breaks, so an empty Items element drops the list without
                                // migrating it.
                                XElement itemsNode = vl.Element(items);
                                if (itemsNode != null)
                                {
                                    foreach (XElement itemFVD in itemsNode.Descendants()) // items
                                    {
                                        // Despite the variable name, the key is the owning
                                        // FieldDef's Guid, which the migration loop below uses to
                                        // look up the field. The Guid attribute must be present,
                                        // or .Value throws NullReferenceException.
                                        Guid vlId = new Guid(vl.Parent.Attribute("Guid").Value);
                                        fieldIdToStaticValueList.Add(vlId, vl);
                                        break;
                                    }
                                }
                            }
                        }
                        // Removing inside this first loop means the XML handed to LoadXml below no
                        // longer holds the static lists found directly under FieldDefs.
                        vl.Remove();
                    }
                    else if (t != null && t.Value == "DatabaseFieldValueListDef")
                    {
                        if (vl.Parent != null)
                        {
                            t = vl.Parent.Attribute(type);
                            if (t == null)
                            {
                                Guid vlId = new Guid(vl.Parent.Attribute("Guid").Value);
                                fieldIdToDbValueList.Add(vlId, vl);
                            }
                        }
                        vl.Remove();
                    }
                }
            }

            // Value lists under FieldDefInfo elements are simply dropped; nothing is recorded or
            // recreated for them.
            foreach (XElement fdi in xdoc.Descendants(fieldDefInfo))
            {
                XElement vl = fdi.Element(valueList);
                if (vl != null)
                {
                    XAttribute t = vl.Attribute(type);
                    if (t != null)
                    {
                        if (t.Value == "StaticFieldValueListDef" || t.Value == "DatabaseFieldValueListDef")
                        {
                            vl.Remove();
                        }
                    }
                }
            }

            // The root's FeatureVersion element is set to the current version before reloading, so
            // the object model built from the cleaned XML carries the new version. The element
            // must exist, or node is null and the assignment throws.
            XName featureVersion = XName.Get("FeatureVersion", "http://www.ixbelix.com/XmlSchema/Schema");
            XElement node = xdoc.Root.Element(featureVersion);
            node.Value = RuleApplicationDef.CurrentFeatureVersion.ToString();

            // The document is serialized and parsed into a fresh RuleApplicationDef. The recorded
            // XElements are detached from the document but keep their content, so they can still
            // be read after this point.
            RuleApplicationDef ruleApp = RuleApplicationDef.LoadXml(xdoc.ToString());
            // Add the static valuelists
            foreach (KeyValuePair<Guid, XElement> kvp in fieldIdToStaticValueList)
            {
                Guid fieldId = kvp.Key;
                XElement vl = kvp.Value;

                // The recorded Guid must resolve to a FieldDef in the reloaded rule app. If
                // LookupItem returns nothing or an item of another kind, the whole upgrade fails
                // with a RuleException.
                FieldDef fd = ruleApp.LookupItem(fieldId) as FieldDef;
                if (fd == null)
                    throw new RuleException("FieldDef not found in ruleapp: " + fieldId.ToString());

                // The new inline list is added to DataElements first, and the cast is applied to
                // the value Add returns. The field then refers to the list by the Name it has
                // after being added.
                InlineValueListDef ivld = (InlineValueListDef)ruleApp.DataElements.Add(new InlineValueListDef());

                XName fvd = XName.Get("FieldValueDef", "http://www.ixbelix.com/XmlSchema/Schema");
                // Items are taken from FieldValueDef elements at any depth below any Items element
                // of the recorded list, in document order.
                foreach (XElement itemsNode in vl.Descendants(items))
                {
                    foreach (XElement itemFVD in itemsNode.Descendants(fvd)) // items
                    {
                        XAttribute displayName = itemFVD.Attribute("DisplayName");
                        string displayString = null;
                        if (displayName != null)
                        {
                            displayString = displayName.Value;
                        }

                        XAttribute nameattr = itemFVD.Attribute("Name");
                        string nameString = null;
                        if (nameattr != null)
                        {
                            nameString = nameattr.Value;
                        }
                        // Name falls back to DisplayName, so an item with DisplayName "Red" and no
                        // Name yields ValueListItemDef("Red", "Red"). With neither attribute, the
                        // upgrade stops with a RuleException that quotes the item's Guid.
                        if (nameString == null)
                        {
                            nameString = displayString;  // null allowed
                        }
                        if (nameString == null)
                        {
                            throw new RuleException("FieldValueDef having neither a name nor display name - guid: " + itemFVD.Attribute("Guid").Value);
                        }

                        ivld.Items.Add(new ValueListItemDef(nameString, displayString));
                    }
                }
                // Each migrated field gets a ValueListReferenceDef to a new, separate list, so two
                // fields with identical items still get two lists.
                fd.ValueList = new ValueListReferenceDef(ivld.Name);
            }
            // Add the dynamic valuelists
            XName parameterValues = XName.Get("ParameterValues", "http://www.ixbelix.com/XmlSchema/Schema");
            // XML names for the SQL parameter rows of a database list. Each row pairs an ArgName
            // with the FormulaText inside its ArgValue.
            XName parameterValue = XName.Get("ExecuteSqlQueryActionParameterValueDef", "http://www.ixbelix.com/XmlSchema/Schema");
            XName argName = XName.Get("ArgName", "http://www.ixbelix.com/XmlSchema/Schema");
            XName argValue = XName.Get("ArgValue", "http://www.ixbelix.com/XmlSchema/Schema");
            XName formulaText = XName.Get("FormulaText", "http://www.ixbelix.com/XmlSchema/Schema");

            foreach (KeyValuePair<Guid, XElement> kvp in fieldIdToDbValueList)
            {
                Guid fieldId = kvp.Key;
                XElement vlNode = kvp.Value;

                FieldDef fd = ruleApp.LookupItem(fieldId) as FieldDef;
                if (fd == null)
                    throw new RuleException("FieldDef not found in ruleapp: " + fieldId.ToString());

                // SourceDataElementName, ValueFieldName and DisplayFieldName must all be present
                // on the recorded element; a missing one makes .Value throw
                // NullReferenceException. The old "Field" attributes map onto the new "Column"
                // properties.
                SqlValueListDef svld = (SqlValueListDef)ruleApp.DataElements.Add(new SqlValueListDef());
                svld.SourceDataElementName = vlNode.Attribute("SourceDataElementName").Value;
                svld.ValueColumnName = vlNode.Attribute("ValueFieldName").Value;
                svld.DisplayNameColumnName = vlNode.Attribute("DisplayFieldName").Value;

                foreach (XElement paramValues in vlNode.Descendants(parameterValues))
                {
                    foreach (XElement paramValue in paramValues.Descendants(parameterValue))
                    {
                        // A parameter row without ArgName, ArgValue or FormulaText throws at the
                        // .Element or .Value call on null. The formula is carried over as plain
                        // text into the new parameter.
                        XElement nameElement = paramValue.Element(argName);
                        XElement valElement = paramValue.Element(argValue);
                        XElement formula = valElement.Element(formulaText);
                        SqlValueListParameterDef svlpd = new SqlValueListParameterDef(nameElement.Value, formula.Value);
                        svld.Parameters.Add(svlpd);
                    }
                }
                // The field refers to the SQL list by name, in the same way as the static lists
                // above.
                fd.ValueList = new ValueListReferenceDef(svld.Name);
            }
            // The returned rule app is the reloaded instance, not an object the caller already
            // holds, so the caller has to continue with this return value.
            return ruleApp;
        }

        /// <summary>
        /// Rewrites DeclareVariable actions typed EntityReference to Entity, walking depth first.
        /// Folders are entered through their RuleSets. Any other element is entered through the
        /// RuleElementDef child collection that GetChildCollection returns, when that collection is
        /// non-null and non-empty.
        /// </summary>
        private static void RemoveEntityReferenceFromDeclaredVariablesRecurse(RuleElementDefCollection rules)
        {
            for (int i = 0; i < rules.Count; i++)
            {
                if (rules[i] is DeclareVariableActionDef)
                {
                    var declareVariableAction = (DeclareVariableActionDef)rules[i];
                    if (declareVariableAction.DataType == DataType.EntityReference)
                    {
                        declareVariableAction.DataType = DataType.Entity;
                    }
                }
                if (rules[i] is RuleSetFolderDef)
                {
                    foreach (var ruleset in ((RuleSetFolderDef)rules[i]).RuleSets)
                    {
                        RemoveEntityReferenceFromDeclaredVariablesRecurse(((RuleSetDef)ruleset).Rules);
                    }
                    // A rule set folder is handled through its rule sets above, and the walk moves
                    // on to the next element in this same collection.
                    continue;
                }
                // This is how rules nested in other rules are reached; the null and empty checks
                // end the descent at leaf elements.
                var containedRules = (RuleElementDefCollection)rules[i].GetChildCollection(typeof(RuleElementDef));
                if (containedRules != null && containedRules.Count > 0)
                {
                    RemoveEntityReferenceFromDeclaredVariablesRecurse(containedRules);
                }
            }
        }

        /// <summary>
        /// Works on the object model only. Starting from the rule app's top-level data elements, it
        /// rewrites the CommandReturnType of each SQL query it reaches, descending into data
        /// folders.
        /// </summary>
        public static void CleanQueryReturnEnumeration(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            CleanQueryReturnEnumerationRecurse(ruleApp.DataElements);
        }

        /// <summary>
        /// Only SqlQuery and DataFolder elements are acted on; other data element types fall
        /// through the switch unchanged.
        /// </summary>
        private static void CleanQueryReturnEnumerationRecurse(DataElementDefCollection dataElements)
        {
            foreach (DataElementDef dataElement in dataElements)
            {
                switch (dataElement.DataElementType)
                {
                    case DataElementType.SqlQuery:
                        {
                            SqlQueryDef sqlQuery = (SqlQueryDef)dataElement;

                            // The resulting mapping is: Identity becomes NumModifiedRows, Value
                            // becomes Rows, and NumModifiedRows and Rows stay as they are. Any
                            // other return type is left untouched.
                            switch (sqlQuery.SqlQuerySettings.CommandReturnType)
                            {
                                case CommandReturnType.Identity:
                                    sqlQuery.SqlQuerySettings.CommandReturnType = CommandReturnType.NumModifiedRows;
                                    break;
                                case CommandReturnType.NumModifiedRows:
                                    sqlQuery.SqlQuerySettings.CommandReturnType = CommandReturnType.NumModifiedRows;
                                    break;
                                case CommandReturnType.Rows:
                                    sqlQuery.SqlQuerySettings.CommandReturnType = CommandReturnType.Rows;
                                    break;
                                case CommandReturnType.Value:
                                    sqlQuery.SqlQuerySettings.CommandReturnType = CommandReturnType.Rows;
                                    break;
                            }
                            break;
                        }
                    case DataElementType.DataFolder:
                        {
                            CleanQueryReturnEnumerationRecurse(((DataFolderDef)dataElement).DataElements);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Migrates to the model where embedded entity fields use the Entity type. The first loop
        /// decides enforceDefaultValue once for the whole app. It turns false as soon as one schema
        /// endpoint is a database connection or a DataSet-style XSD, and then
        /// AssignCascadesToEmbeddedEntitiesRecurse leaves field defaults alone.
        /// </summary>
        public static void UpgradeToUnifiedLinkedEmbeddedModel(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            bool enforceDefaultValue = true;

            foreach (EndPointDef endPoint in ruleApp.EndPoints)
            {
                if (endPoint.IsSchemaElement)
                {
                    if (endPoint is DatabaseConnection || ((endPoint is XmlSchemaDef) && ((XmlSchemaDef)endPoint).EntityDefsInfo.IsDataSet))
                    {
                        enforceDefaultValue = false;
                        break;
                    }
                }
            }

            // Cascades are assigned before EntityReference fields are converted to Entity below.
            // At this point only fields that were already typed Entity are seen and given
            // cascades.
            foreach (EntityDef entity in ruleApp.Entities)
                AssignCascadesToEmbeddedEntitiesRecurse(entity, ruleApp, enforceDefaultValue);


            // GetAllFields supplies the fields for the type change. The entity's own rule sets and
            // folders then get their DeclareVariable actions converted by the same recursive
            // helpers that handle app-level rule sets.
            foreach (EntityDef entity in ruleApp.Entities)
            {
                foreach (FieldDef field in entity.GetAllFields())
                {
                    if (field.DataType == DataType.EntityReference)
                    {
                        field.DataType = DataType.Entity;
                    }
                }
                foreach (RuleElementDef rule in entity.RuleElements)
                {
                    if (rule is RuleSetDef)
                    {
                        RemoveEntityReferenceFromDeclaredVariablesRecurse(((RuleSetDef)rule).Rules);
                    }
                    else if (rule is RuleSetFolderDef)
                    {
                        ScanFolderForVariablesAndFieldsRecurse((RuleSetFolderDef)rule);
                    }
                }
            }

            foreach (RuleSetDefBase ruleSetBase in ruleApp.RuleSets)
            {
                if (ruleSetBase is RuleSetDef)
                {
                    RemoveEntityReferenceFromDeclaredVariablesRecurse(((RuleSetDef)ruleSetBase).Rules);
                }
                else if (ruleSetBase is RuleSetFolderDef)
                {
                    ScanFolderForVariablesAndFieldsRecurse((RuleSetFolderDef)ruleSetBase);
                }
            }

            // Default all entities to be 'independent'
            foreach (EntityDef entity in ruleApp.Entities)
            {
                // Each entity in ruleApp.Entities is marked independent, whether or not it gained
                // a cascade above.
                entity.IsIndependent = true;
            }

            //remove entityreferences from all various sources (...schemas)
            foreach (EndPointDef endpoint in ruleApp.EndPoints)
            {
                // Endpoints with IsSchemaElement set are cast to ISchemaEndPoint; the cast throws
                // InvalidCastException if one does not implement it. Each top-level field info of
                // each entity info is converted along with its nested field infos.
                if (endpoint.IsSchemaElement)
                {
                    var schema = (ISchemaEndPoint)endpoint;
                    foreach (var ei in schema.EntityDefsInfo.EntityDefInfos)
                    {
                        foreach (FieldDefInfo field in ei.Fields)
                        {
                            RemoveEntityReferenceFromBoundSchemaItems(field);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth first over a field info and its nested Fields, changing EntityReference to Entity
        /// at every level. Nothing else on the info is touched.
        /// </summary>
        private static void RemoveEntityReferenceFromBoundSchemaItems(FieldDefInfo field)
        {
            if (field.DataType == DataType.EntityReference)
            {
                field.DataType = DataType.Entity;
            }
            foreach (FieldDefInfo fdi in field.Fields)
            {
                RemoveEntityReferenceFromBoundSchemaItems(fdi);
            }
        }

        /// <summary>
        /// Walks nested folders to any depth. Plain rule sets go to the DeclareVariable walker, and
        /// any other RuleSetDefBase subtype stops the upgrade with a RuleException naming the type.
        /// </summary>
        private static void ScanFolderForVariablesAndFieldsRecurse(RuleSetFolderDef folder)
        {
            foreach (RuleSetDefBase ruleSetBase in folder.RuleSets)
            {
                if (ruleSetBase is RuleSetFolderDef)
                {
                    ScanFolderForVariablesAndFieldsRecurse((RuleSetFolderDef)ruleSetBase);
                }
                else if (ruleSetBase is RuleSetDef)
                {
                    RemoveEntityReferenceFromDeclaredVariablesRecurse(((RuleSetDef)ruleSetBase).Rules);
                }
                else
                {
                    throw new RuleException("The type '" + ruleSetBase.GetType().ToString() + "' was not expected in a rule set folder.");
                }
            }
        }

        /// <summary>
        /// Recurses through fields and their sub-fields, since a FieldDef is itself an
        /// IContainsFields. For an Entity-typed field whose type name resolves to an entity, that
        /// entity gets an implicit cascade back to the field's owning entity, unless
        /// GetImplicitCascade already finds one.
        /// </summary>
        private static void AssignCascadesToEmbeddedEntitiesRecurse(IContainsFields container, RuleApplicationDef ruleApp, bool enforceDefaultValue)
        {
            foreach (FieldDef field in container.Fields)
            {
                if (field.DataType == DataType.Entity && !String.IsNullOrEmpty(field.DataTypeEntityName))
                {
                    EntityDef embeddedEntity = ruleApp.Entities[field.DataTypeEntityName];
                    if (embeddedEntity != null)
                    {
                        // only add cascade for existing entites that do not have one
                        if (embeddedEntity.CascadedReferences.GetImplicitCascade() == null)
                        {
                            embeddedEntity.CascadedReferences.Add(new CascadedReferenceDef(field.ThisEntity, embeddedEntity, true));
                        }
                    }

                    // The default is cleared only when enforcement is on and the field is a
                    // single, non-self-referencing embedded entity with no default in use. For
                    // example, Order.Customer of type Customer gets DefaultValue "", while
                    // Order.Lines (a collection) and Node.Parent of type Node keep theirs.
                    if (enforceDefaultValue && !field.IsCollection && !field.UseDefaultValue && field.DataTypeEntityName != field.ThisEntity.Name)
                    {
                        field.DefaultValue = string.Empty; //So initialize should be false
                    }
                }
                // The recursion runs for every field, not only Entity fields, so nested fields
                // under any field are visited.
                AssignCascadesToEmbeddedEntitiesRecurse(field, ruleApp, enforceDefaultValue);
            }
        }

        /// <summary>
        /// A null rule app is ignored. Otherwise each entity's field tree is walked and field
        /// classifications are copied up to the owning entity.
        /// </summary>
        public static void UpgradeEntityClassificationsOnFields(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            if (ruleApp != null)
            {
                foreach (EntityDef entity in ruleApp.Entities)
                {
                    UpgradeEntityClassificationsOnFieldsRecurse(entity);
                }
            }
        }

        private static void UpgradeEntityClassificationsOnFieldsRecurse(IContainsFields container)
        {
            // classifications on all fields must go to entity
            foreach (FieldDef field in container.Fields)
            {
                // Copy() makes a separate instance for the entity while the field keeps its own
                // classification. field.ThisEntity decides which entity receives it, for nested
                // fields as well.
                foreach (ClassificationDef fieldClassification in field.Classifications)
                {
                    ClassificationDef newEntityClassification = (ClassificationDef)fieldClassification.Copy();
                    field.ThisEntity.Classifications.Add(newEntityClassification);
                }
                UpgradeEntityClassificationsOnFieldsRecurse(field);
            }
        }

        /// <summary>
        /// Sets the XML serializer's full type name on each .NET assembly endpoint that is a schema
        /// element. Other schema endpoint types are skipped.
        /// </summary>
        public static void UpgradeObjectSchemaSerializerSettings(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            foreach (ISchemaEndPoint schema in ruleApp.GetSchemaEndPoints())
            {
                if (schema is AssemblyDef && ((AssemblyDef)schema).IsSchemaElement)
                {
                    ((AssemblyDef)schema).SerializerFullName = SystemTypes.XmlSerializer.FullName;
                }
            }
        }

        /// <summary>
        /// Language rules get fresh Guids for their nested definitions while the rule itself keeps
        /// its Guid. Only rules sitting directly in a rule set's Rules are visited, first in entity
        /// rule sets and then in app-level ones.
        /// </summary>
        public static void EnsureLanguageRuleDefNestedDefGuidsUnique(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            foreach (EntityDef entity in ruleApp.Entities)
            {
                foreach (RuleSetDef ruleSet in entity.GetAllRuleSets())
                {
                    foreach (RuleElementDef simpleRule in ruleSet.Rules)
                    {
                        LanguageRuleDef lrd = simpleRule as LanguageRuleDef;
                        if (lrd != null)
                        {
                            // The rule's own Guid is saved and restored around AssignNewGuids, so
                            // only the nested Guids change.
                            Guid originalGuid = lrd.Guid;
                            lrd.AssignNewGuids();
                            lrd.Guid = originalGuid;
                        }
                    }
                }
            }
            foreach (RuleSetDef ruleSet in ruleApp.GetAllRuleSets())
            {
                foreach (RuleElementDef simpleRule in ruleSet.Rules)
                {
                    LanguageRuleDef lrd = simpleRule as LanguageRuleDef;
                    if (lrd != null)
                    {
                        Guid originalGuid = lrd.Guid;
                        lrd.AssignNewGuids();
                        lrd.Guid = originalGuid;
                    }
                }
            }
        }

        /// <summary>
        /// Re-imports each XSD endpoint from its last imported file and reapplies it. Endpoints
        /// that are not XmlSchemaDef, or whose file is not on disk, are skipped. The preprocess
        /// runs once, before the first re-import, and itself covers every XSD endpoint.
        /// </summary>
        public static void UpgradeDataSetFieldCollHandling(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            bool preprocessRequired = false;

            foreach (ISchemaEndPoint sep in ruleApp.GetSchemaEndPoints())
            {
                XmlSchemaDef xsd = sep as XmlSchemaDef;
                if (xsd == null)
                    continue; // We are only worried about Xsd connections here.

                if (!File.Exists(xsd.LastImportedFileName))
                    continue; // we cannot do anything about this

                if (!preprocessRequired)
                {
                    preprocessRequired = true; // so this won't run again
                    PreProcessUpgradeDataSetFieldCollHandling(ruleApp); // Before Reapplying the schema connections
                }
                XmlSchemaDefController controller = new XmlSchemaDefController(xsd);
                // Import failures are swallowed, and Apply still runs with whatever state the
                // controller holds.
                try
                {
                    controller.Import(xsd.LastImportedFileName);	//Note that this must follow ReapplyBindingInfo
                }
                catch (Exception)
                {
                }
                // Only Apply messages starting with "removed " (checked after ToLower) are kept.
                // If there are any, they are joined one per line into a single warning.
                string[] applyresults = controller.Apply();

                var eventLog = new List<string>();
                foreach (string msg in applyresults)
                {
                    if (msg.ToLower().StartsWith("removed "))
                        eventLog.Add(msg); // we keep track of entities or field being removed from the binding
                }
                if (eventLog.Count > 0)
                {
                    ruleApp.UpgraderWarnings.Add("at least one entity or field removed during Xsd re-apply during ruleapp Upgrade: " +
                            Environment.NewLine + Utility.StringCollectionToNewlineDelimitedString(eventLog));
                }
            }
        }

        /// <summary>
        /// Repairs stored binding info before the re-import. Each XSD endpoint whose file exists is
        /// imported into a throwaway schema and compared with the stored entity infos. Any
        /// exception for an endpoint is swallowed, leaving that endpoint as far as it got.
        /// </summary>
        private static void PreProcessUpgradeDataSetFieldCollHandling(RuleApplicationDef ruleApp)
        {

            foreach (ISchemaEndPoint sep in ruleApp.GetSchemaEndPoints())
            {
                XmlSchemaDef xsd = sep as XmlSchemaDef;
                if (xsd != null)
                {
                    // The controller wraps a new XmlSchemaDef, so importing here reads the file
                    // without touching xsd.
                    var controller = new XmlSchemaDefController(new XmlSchemaDef());
                    // We are only worried about Xsd connections here.
                    if (File.Exists(xsd.LastImportedFileName))
                    {
                        try
                        {
                            XmlSchemaDef fileschema = controller.Import(xsd.LastImportedFileName, false);  // Your basic schema connection change to file
                            foreach (EntityDefInfo edi in xsd.EntityDefsInfo.EntityDefInfos)
                            {
                                // A selected entity info whose mapped name is not found in the
                                // file schema takes the name of the first file entity whose mapped
                                // name ends with "_" plus its unqualified name. For example, a
                                // stored "Order" with no match becomes "ns_Order" if the file has
                                // that entity.
                                if (edi.IsSelected && fileschema.EntityDefsInfo.GetEntityDefInfoByMappedFQName(edi.MappedSourceEntityName, edi.Namespace) == null)
                                {
                                    foreach (EntityDefInfo ei in fileschema.EntityDefsInfo.EntityDefInfos)
                                    {
                                        if (ei.MappedSourceEntityName.EndsWith("_" + edi.MappedSourceEntityNameWithoutNamespace))
                                        {
                                            edi.MappedSourceEntityName = ei.MappedSourceEntityName;
                                            break;
                                        }
                                    }
                                }
                            }

                            // Second pass: for each single, entity-typed field in the file schema,
                            // the rule app entity with the same name is searched for collection
                            // fields of that entity type. Those fields become single and take the
                            // schema field's name. For example, an entity field Addresses marked
                            // as a collection, where the file has a single field Address of type
                            // Address, becomes the single field Address.
                            foreach (EntityDefInfo e in fileschema.EntityDefsInfo.EntityDefInfos)
                            {
                                foreach (FieldDefInfo fdi in e.Fields)
                                {
                                    if (fdi.IsAnEntityDataType && fdi.IsCollection == false)
                                    {
                                        // The entity is found by the file entity's Name; if there
                                        // is none, the file field is skipped.
                                        EntityDef ed = ruleApp.Entities[e.Name];
                                        if (ed != null)
                                        {
                                            foreach (FieldDef f in ed.Fields)
                                            {
                                                if (f.DataTypeEntityName == fdi.DataTypeEntityName && f.IsAnEntityDataType && f.IsCollection)
                                                {
                                                    f.IsCollection = false;
                                                    f.Name = fdi.Name;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same re-import as UpgradeDataSetFieldCollHandling, followed by a pass over .NET assembly
        /// endpoints. The binding preprocess runs at most once, and only when the current feature
        /// version is at least 12.
        /// </summary>
        public static void UpgradeToDynamicValueLists(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            bool preprocessRequired = false;

            foreach (ISchemaEndPoint sep in ruleApp.GetSchemaEndPoints())
            {
                XmlSchemaDef xsd = sep as XmlSchemaDef;
                if (xsd != null)
                {
                    // We are only worried about Xsd connections here.
                    XmlSchemaDefController controller = new XmlSchemaDefController(xsd);
                    if (File.Exists(xsd.LastImportedFileName))
                    {
                        // CurrentFeatureVersion is a static of RuleApplicationDef, so this test
                        // gives the same answer for every endpoint.
                        if (RuleApplicationDef.CurrentFeatureVersion >= 12 && !preprocessRequired)	// We don't need to do this for upgrades to less than rev 12
                        {
                            preprocessRequired = true; // We don't need to run the preprocess after this
                            PreProcessUpgradeDataSetFieldCollHandling(ruleApp); // Before Reapplying the schema connections
                        }

                        try
                        {
                            controller.Import(xsd.LastImportedFileName);	//Note that this must follow ReapplyBindingInfo
                        }
                        catch (Exception)
                        {
                        }
                        string[] applyresults = controller.Apply();
                        var eventLog = new List<string>();
                        foreach (string msg in applyresults)
                        {
                            if (msg.ToLower().StartsWith("removed "))
                                eventLog.Add(msg); // we keep track of entities or field being removed from the binding
                        }
                        if (eventLog.Count > 0)
                        {
                            ruleApp.UpgraderWarnings.Add("at least one entity or field removed during Xsd re-apply during ruleapp Upgrade: " +
                                    Environment.NewLine + Utility.StringCollectionToNewlineDelimitedString(eventLog));
                        }
                    }
                }
            }
            // Second pass over schema endpoints, this time AssemblyDef only. Restrictions are
            // normalised, and the assembly binding is reapplied with its own removal warning.
            foreach (ISchemaEndPoint sep in ruleApp.GetSchemaEndPoints())
            {
                AssemblyDef assemblyDef = sep as AssemblyDef;
                if (assemblyDef == null)
                    continue;

                //Fix the Enumeration update issue - we are updating constrain values
                foreach (EntityDefInfo e in sep.EntityDefsInfo.EntityDefInfos)
                {
                    foreach (FieldDefInfo f in e.Fields)
                    {
                        foreach (RestrictionInfo r in f.Restrictions)
                        {
                            // A restriction whose Name is not the enumeration facet type name is
                            // treated as an enumeration value stored in Name. For example, Name
                            // "Red" becomes Value "Red" with Name "XmlSchemaEnumerationFacet".
                            // Restrictions already named that way are left as they are.
                            if (r.Name != typeof(XmlSchemaEnumerationFacet).Name)
                            {
                                r.Value = r.Name;
                                r.Name = typeof(XmlSchemaEnumerationFacet).Name;
                            }
                        }
                    }
                }

                // Applied to each assembly endpoint whether or not any restriction changed.
                // Removal messages are filtered as in the XSD loop.
                var controller = new AssemblyDefController(assemblyDef);
                string[] applyresults = controller.Apply();
                var eventLog = new List<string>();
                foreach (string msg in applyresults)
                {
                    if (msg.ToLower().StartsWith("removed "))
                        eventLog.Add(msg); // we keep track of entities or field being removed from the binding
                }
                if (eventLog.Count > 0)
                {
                    ruleApp.UpgraderWarnings.Add("at least one entity or field removed during .NET Assembly Re-apply during ruleapp Upgrade: " +
                            Environment.NewLine + Utility.StringCollectionToNewlineDelimitedString(eventLog));
                }
            }
        }

        /// <summary>
        /// Works on the raw document: the XML string if given, else the stream rewound to position
        /// 0 so loading starts at its beginning. With neither, there is nothing to do. Rewinding
        /// needs a seekable stream. The document is only read; changes go into the object model.
        /// </summary>
        public static void UpgradeToRevelationPlus(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            XDocument doc;

            if (xml != null)
            {
                doc = XDocument.Load(new StringReader(xml));
            }
            else if (stream != null)
            {
                stream.Position = 0;
                doc = XDocument.Load(XmlReader.Create(stream));
            }
            else
                return;

            XName fieldDef = XName.Get("FieldDef", "http://www.ixbelix.com/XmlSchema/Schema");
            XName listEntry = XName.Get("ValueList", "http://www.ixbelix.com/XmlSchema/Schema");
            XName guid = XName.Get("Guid");
            XName name = XName.Get("Name");
            XName fieldValue = XName.Get("FieldValueDef", "http://www.ixbelix.com/XmlSchema/Schema");
            XName displayName = XName.Get("DisplayName", "http://www.ixbelix.com/XmlSchema/Schema");

            // Each ValueList found at any depth under a FieldDef is matched to a field through the
            // Guid of its immediate parent element. A parent without a Guid attribute makes the
            // read throw.
            foreach (XElement e in doc.Descendants(fieldDef))
            {
                foreach (XElement valueList in e.Descendants(listEntry))
                {
                    XAttribute guidAttribute = valueList.Parent.Attribute(guid);
                    Guid fdGuid = new Guid(guidAttribute.Value);

                    // Lists without FieldValueDef items are skipped and get no reference. The lazy
                    // sequence is walked once by Count() and again by the foreach below.
                    IEnumerable<XElement> items = valueList.Descendants(fieldValue);
                    if (items.Count() == 0)
                    {
                        continue;
                    }

                    // An unknown field Guid does not stop the upgrade: a warning naming the Guid
                    // is added and the next list is processed.
                    FieldDef fieldDefinition = ruleApp.LookupItem(fdGuid) as FieldDef;
                    if (fieldDefinition == null)
                    {
                        ruleApp.UpgraderWarnings.Add("Could not upgrade ValueListDef: FieldDef guid '" + fdGuid.ToString() + "'");
                        continue;
                    }

                    // The list name comes from CreateValueListName for this field. The field's
                    // reference is set before the list is filled and added to data elements.
                    InlineValueListDef vld = new InlineValueListDef(ValueListReferenceDef.CreateValueListName(fieldDefinition));
                    fieldDefinition.ValueList = new ValueListReferenceDef(vld.Name, fieldDefinition);

                    foreach (var item in items)
                    {
                        // Each item needs a Name attribute, or .Value throws. Its display name
                        // comes from a namespaced DisplayName child element, not an attribute;
                        // without one, the single-argument ValueListItemDef is used.
                        string itemName = item.Attribute(name).Value;
                        XElement itemDisplayName = item.Element(displayName);
                        if (itemDisplayName == null)
                        {
                            vld.Items.Add(new ValueListItemDef(itemName));
                        }
                        else
                        {
                            vld.Items.Add(new ValueListItemDef(itemName, itemDisplayName.Value));
                        }
                    }
                    // The filled list goes into the DataElements of the rule app the field belongs
                    // to.
                    fieldDefinition.ThisRuleApp.DataElements.Add(vld);
                }
            }
            // Perform a recursive scan and convert any InlineTable expression to a FunctionNode
            // containing an InlineTableLiteralNode (so we do what we can to migrate these forward).
            ruleApp.ProcessDataElementContainerRecurseForInlineTables(ruleApp.DataElements);
        }

        /// <summary>
        /// Rebuilds web service action mappings from the legacy Mappings elements of input and
        /// output message handlers, reading the string or the rewound stream. Each Mappings element
        /// becomes one TypeMappingCollection holding a single TypeMapping with a single type-level
        /// FieldMapping, and each legacy property mapping is hung below that.
        /// </summary>
        public static void UpgradeWebServiceMappings(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            XDocument doc;

            if (xml != null)
            {
                doc = XDocument.Load(new StringReader(xml));
            }
            else if (stream != null)
            {
                stream.Position = 0;
                doc = XDocument.Load(XmlReader.Create(stream));
            }
            else
                return;

            XName inputMessageHandler = XName.Get("InputMessageHandler", "http://www.ixbelix.com/XmlSchema/Schema");
            XName outputMessageHandler = XName.Get("OutputMessageHandler", "http://www.ixbelix.com/XmlSchema/Schema");
            XName mappings = XName.Get("Mappings", "http://www.ixbelix.com/XmlSchema/Schema");
            XName guid = XName.Get("Guid");
            XName node = XName.Get("Node", "http://www.ixbelix.com/XmlSchema/Schema");

            foreach (var handlerNode in doc.Descendants(inputMessageHandler))
            {
                foreach (var mappingNode in handlerNode.Descendants(mappings))
                {
                    // Two levels up from Mappings is the action element, whose Guid attribute
                    // identifies the ExecuteWebServiceOperationActionDef to update.
                    string webActionDefGuid = mappingNode.Parent.Parent.Attribute(guid).Value;

                    IEnumerable<XElement> propertyMappings = mappingNode.Elements();
                    bool usesFieldPath = false;
                    string root = string.Empty;

                    // The first mapping node that has a Node element which has contents, let's check and see
                    // if the first part of the Node.Value is part of the .Field property, which in earlier
                    // versions was a field path of deeper schema elements.  Use this for finding
                    // the root node.  Remove out the path.
                    foreach (XElement propertyMapping in propertyMappings)
                    {
                        XElement nodeElement = propertyMapping.Element(node);
                        if (nodeElement != null && nodeElement.Value != null && nodeElement.Value != string.Empty)
                        {
                            // The root is the text before the first dot of the first non-empty
                            // Node. For example, "Order.Customer.Name" gives root "Order" and sets
                            // usesFieldPath. If no property mapping has a non-empty Node, root
                            // stays empty and usesFieldPath stays false.
                            string[] nodePart = nodeElement.Value.Split('.');
                            if (nodePart.Length > 0)
                            {
                                root = nodePart[0];
                                usesFieldPath = true;
                            }
                            else
                            {
                                root = nodeElement.Value;
                                usesFieldPath = false;
                            }

                            break;
                        }
                    }

                    // The TypeMapping's data type is the placeholder "Unknown Type". The
                    // type-level FieldMapping reuses it along with the root name and the
                    // usesFieldPath flag.
                    var inputMapping = new TypeMappingCollection();
                    var typeMapping = new TypeMapping(root, "Unknown Type");
                    var typeFieldMapping = new FieldMapping(string.Empty, root, typeMapping.DataType, false, usesFieldPath);
                    typeMapping.FieldMappings.Add(typeFieldMapping);

                    // propertyMappings is the lazy Elements() sequence, enumerated a second time
                    // here. Each child must carry Field, DataType and Node elements.
                    foreach (XElement propertyMapping in propertyMappings)
                        InsertInputFieldMapping(typeFieldMapping, propertyMapping);

                    inputMapping.Add(typeMapping);

                    // The looked-up item is cast directly, so a Guid resolving to another item
                    // type throws InvalidCastException. A Guid with no item yields null, and no
                    // action is updated.
                    IxbeLix.Repository.RuleElements.ExecuteWebServiceOperationActionDef action =
                        (ExecuteWebServiceOperationActionDef)ruleApp.LookupItem(new Guid(webActionDefGuid));

                    if (action != null)
                        action.Inputs = inputMapping;
                }
            }

            foreach (var handlerNode in doc.Descendants(outputMessageHandler))
            {
                foreach (var mappingNode in handlerNode.Descendants(mappings))
                {
                    // Output mappings follow the same steps, but the root is fixed to "[return]";
                    // only usesFieldPath is taken from the first non-empty Node.
                    string GuidOfAction = mappingNode.Parent.Parent.Attribute(guid).Value;

                    IEnumerable<XElement> propertyMappings = mappingNode.Elements();
                    bool usesFieldPath = false;

                    // The first mapping node that has a Node element which has contents, let's check and see
                    // if the first part of the Node.Value is part of the .Field property, which in earlier
                    // versions was a field path of deeper schema elements.
                    foreach (XElement propertyMapping in propertyMappings)
                    {
                        XElement nodeElement = propertyMapping.Element(node);
                        if (nodeElement != null && nodeElement.Value != null && nodeElement.Value != string.Empty)
                        {
                            string[] nodePart = nodeElement.Value.Split('.');
                            if (nodePart.Length > 0)
                            {
                                usesFieldPath = true;
                            }
                            else
                            {
                                usesFieldPath = false;
                            }

                            break;
                        }
                    }

                    var outputMapping = new TypeMappingCollection();
                    var typeMapping = new TypeMapping("[return]", "Unknown Type");
                    var typeFieldMapping = new FieldMapping(string.Empty, "[return]", typeMapping.DataType, false, usesFieldPath);
                    typeMapping.FieldMappings.Add(typeFieldMapping);

                    // The shared insert routine skips the first Node segment, so the legacy root
                    // name gives way to the "[return]" root here.
                    foreach (XElement propertyMapping in propertyMappings)
                        InsertInputFieldMapping(typeFieldMapping, propertyMapping);

                    outputMapping.Add(typeMapping);

                    IxbeLix.Repository.RuleElements.ExecuteWebServiceOperationActionDef action =
                        (ExecuteWebServiceOperationActionDef)ruleApp.LookupItem(new Guid(GuidOfAction));

                    if (action != null)
                        action.Outputs = outputMapping;
                }
            }
        }

        /// <summary>
        /// Joins the first stopIndex steps with dots, clamped to the array length. For steps
        /// {"Order","Customer","Name"}, stopIndex 2 gives "Order.Customer" and stopIndex 0 gives an
        /// empty string. TrimEnd removes every trailing dot, including dots that end the last step
        /// itself.
        /// </summary>
        private static string MakePath(string[] steps, int stopIndex)
        {
            int limit = Math.Min(stopIndex, steps.Length);

            StringBuilder result = new StringBuilder();
            for (int i = 0; i < limit; i++)
            {
                result.Append(steps[i]);
                result.Append(".");
            }

            return result.ToString().TrimEnd(new char[] { '.' });
        }

        /// <summary>
        /// Returns an empty field path when the value looks like a literal, and otherwise returns
        /// the value unchanged.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private static string CleanMappingFieldPath(string fieldPath)
        {
            // The Value attribute in the WebService action properties might contain embedded string or number literals, which the FieldMapping
            // class won't tolerate (if it's a TypeFieldMapping).  We look for these and set the field to empty in the event we find one.
            if (fieldPath.StartsWith("\"", StringComparison.Ordinal) || fieldPath.EndsWith("\"", StringComparison.Ordinal))
            {
                return string.Empty;
            }

            // The parse probes use the current thread culture, so whether a value counts as a date
            // or a number depends on it. For example, "12.5" returns empty where '.' is the
            // decimal separator, while "Order.Total" fails every probe and is returned as is.
            try
            {
                DateTime.Parse(fieldPath);
                return string.Empty;
            }
            catch { }

            try
            {
                decimal.Parse(fieldPath);
                return string.Empty;
            }
            catch { }

            try
            {
                int.Parse(fieldPath);
                return string.Empty;
            }
            catch { }

            return fieldPath;
        }

        /// <summary>
        /// Walks the Node path below the type-level mapping, creating missing child mappings, and
        /// sets the field path and data type on the mapping where the path ends. For Node
        /// "Order.Customer.Name", it skips "Order" and looks up "Customer" under the type mapping.
        /// If that is absent, it adds a mapping with path "Order.Customer", then does the same for
        /// "Name" with path "Order.Customer.Name".
        /// </summary>
        private static void InsertInputFieldMapping(FieldMapping typeFieldMapping, XElement mappingNode)
        {
            // Start at the FieldMapping level (typeFieldMapping), since all legacy web service TypeMappings only had one FieldMapping/Node.
            XName field = XName.Get("Field", "http://www.ixbelix.com/XmlSchema/Schema");
            XName dataType = XName.Get("DataType", "http://www.ixbelix.com/XmlSchema/Schema");
            XName node = XName.Get("Node", "http://www.ixbelix.com/XmlSchema/Schema");

            // Field, DataType and Node must all exist on the property mapping; a missing one makes
            // .Value throw NullReferenceException.
            string fieldPath = mappingNode.Element(field).Value;
            string dataTypeString = mappingNode.Element(dataType).Value;
            string[] steps = mappingNode.Element(node).Value.Split('.');

            FieldMapping iteratingMapping = typeFieldMapping;
            FieldMapping lastMapping = iteratingMapping;

            // The first step (step[0]) is just the Root element name so we can throw that away
            for (int i = 1; i < steps.Length; i++)
            {
                // Each segment is looked up in the current mapping's FieldMappings by its text. A
                // null result means the level has to be created.
                lastMapping = iteratingMapping.FieldMappings[steps[i]];

                if (lastMapping == null)
                {
                    string path = MakePath(steps, i + 1);
                    lastMapping = new FieldMapping(string.Empty, path, string.Empty, false, true);
                    iteratingMapping.FieldMappings.Add(lastMapping);
                }

                iteratingMapping = lastMapping;
            }

            // With a one-segment Node the loop does not run, so lastMapping is still the
            // type-level mapping, which then receives the field path and data type itself.
            if (lastMapping != null)
            {
                // Literal values are cleared so the mapping holds only a field path; the data type
                // text is copied as is.
                lastMapping.FieldPath = CleanMappingFieldPath(fieldPath);
                lastMapping.DataType = dataTypeString;
            }
        }

        /// <summary>
        /// Rewrites date default values into the cleaned expression form. cultureState is passed by
        /// reference through every call, so whatever the expression cleaner writes to it carries
        /// over to later values. A null rule app is ignored, and only entity fields and
        /// entity-owned rule sets are visited.
        /// </summary>
        public static void UpgradeDefaultDateValues(RuleApplicationDef ruleApp, string xml, Stream stream, ref CultureState cultureState)
        {
            if (ruleApp != null)
            {
                foreach (EntityDef entity in ruleApp.Entities)
                {
                    UpgradeFieldDefaultDateValuesRecurse(entity.Fields, ref cultureState);
                    // Each top-level rule of the entity's rule sets is walked recursively through
                    // its conditions and contained rule elements.
                    foreach (RuleSetDef ruleSet in entity.GetAllRuleSets(false))
                    {
                        foreach(RuleElementDef simpleRule in ruleSet.Rules)
                        {
                            UpgradeRuleElementDefaultValuesRecurse(simpleRule, ref cultureState);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Only Date and DateTime fields are rewritten, but nested fields are visited under every
        /// field.
        /// </summary>
        private static void UpgradeFieldDefaultDateValuesRecurse(FieldDefCollection fields, ref CultureState cultureState)
        {
            foreach (FieldDef field in fields)
            {
                if (field.DataType == DataType.Date || field.DataType == DataType.DateTime)
                {
                    field.DefaultValue = CleanDefaultValueDateString(field.DefaultValue, ref cultureState);
                }
                UpgradeFieldDefaultDateValuesRecurse(field.Fields, ref cultureState);
            }
        }


        /// <summary>
        /// DeclareVariable defaults are rewritten according to the declared type. XPath and SQL
        /// query defaults have no date type checked here, so they are rewritten only when the value
        /// itself parses as a date. The walk then goes into conditions and contained rule elements,
        /// depending on which interfaces the rule implements.
        /// </summary>
        private static void UpgradeRuleElementDefaultValuesRecurse(RuleElementDef rule, ref CultureState cultureState)
        {
            if (rule is DeclareVariableActionDef)
            {
                DeclareVariableActionDef decvar = (DeclareVariableActionDef)rule;
                if (decvar.DataType == DataType.Date || decvar.DataType == DataType.DateTime)
                {
                    decvar.DefaultValue = CleanDefaultValueDateString(decvar.DefaultValue, ref cultureState);
                }
            }
            else if (rule is ExecuteXPathQueryActionDef)
            {
                ExecuteXPathQueryActionDef xpath = (ExecuteXPathQueryActionDef)rule;
                if (CheckDatesInBothCultures(xpath.DefaultReturnValue))
                {
                    xpath.DefaultReturnValue = CleanDefaultValueDateString(xpath.DefaultReturnValue, ref cultureState);
                }
            }
            else if (rule is ExecuteSqlQueryActionDef)
            {
                ExecuteSqlQueryActionDef sql = (ExecuteSqlQueryActionDef)rule;
                if (CheckDatesInBothCultures(sql.DefaultReturnValue))
                {
                    sql.DefaultReturnValue = CleanDefaultValueDateString(sql.DefaultReturnValue, ref cultureState);
                }
            }
            // Recurse Conditions
            if (rule is IContainsConditions)
            {
                // Conditions are enumerated as SimpleRuleDef and fed back into this method, so
                // date defaults inside conditions are handled too.
                foreach (SimpleRuleDef incond in ((IContainsConditions)rule).Conditions)
                {
                    UpgradeRuleElementDefaultValuesRecurse(incond, ref cultureState);
                }
            }

            // Recurse RuleElements
            if (rule is IContainsRuleElements)
            {
                foreach (RuleElementDef elt in ((IContainsRuleElements)rule).RuleElements)
                {
                    UpgradeRuleElementDefaultValuesRecurse(elt, ref cultureState);
                }
            }
        }

        /// <summary>
        /// Reports whether the value parses as a date: first in the current culture, then in the
        /// invariant culture if the current one is not invariant. Surrounding '#' characters are
        /// stripped first, so "#12/31/2020#" becomes "12/31/2020". That fails under a day-first
        /// culture but parses under invariant, so true is returned. Null gives false.
        /// </summary>
        private static bool CheckDatesInBothCultures(string valueToCheck)
        {
            if (valueToCheck == null)
            {
                return false;
            }

            // The length check keeps a lone "#" away from Substring(1, -1), which would throw. The
            // lone "#" is left as is and then fails to parse.
            if (valueToCheck.StartsWith("#") && valueToCheck.EndsWith("#") && valueToCheck.Length > 1)
            {
                valueToCheck = valueToCheck.Substring(1, valueToCheck.Length - 2);
            }

            try
            {
                DateTime.Parse(valueToCheck);
                return true;
            }
            catch
            {
                // invalid from current culture
                if (!CultureInfo.CurrentCulture.IsInvariantCulture())
                {
                    // try again using invariant culture, .. 
                    // which is a MM/dd/yyyy format
                    using (CultureUtility.SwitchThreadCultureToInvariant())
                    {
                        // Inside this block the thread culture is invariant, so DateTime.Parse
                        // reads month-first dates.
                        try
                        {
                            DateTime.Parse(valueToCheck);
                            return true;
                        }
                        catch
                        {
                            // ignored, is not a recognized date in the current culture
                        }
                    }  
                }
            }
            return false;
        }

        /// <summary>
        /// Wraps a plain date value in '#' delimiters and reparses it as an expression to get its
        /// cleaned text. Null, empty, or a value that starts or ends with '#' is returned
        /// unchanged. Parentheses are removed before wrapping, so "(1/2/2020)" becomes
        /// "#1/2/2020#". If parsing or cleaning throws, the wrapped text is returned, not the
        /// original.
        /// </summary>
        private static string CleanDefaultValueDateString(string originalValue, ref CultureState cultureState)
        {
            string returnString;
            if (!string.IsNullOrEmpty(originalValue)
                && (!originalValue.StartsWith("#") && !originalValue.EndsWith("#")))  // We might need to force it to be a date string
            {
                originalValue = "#" + originalValue.Replace("(", String.Empty).Replace(")", String.Empty) + "#";
                try
                {
                    // BuildCleanedNodeExpression writes the cleaned form into sb using
                    // cultureState, and that output replaces the value.
                    Expression expressionLocal = new Expression(originalValue);
                    StringBuilder sb = new StringBuilder(100);
                    expressionLocal.RootNode.BuildCleanedNodeExpression(sb, cultureState);
                    returnString = sb.ToString();
                }
                catch
                {
                    returnString = originalValue;
                }
            }
            else
            {
                return originalValue;
            }
            return returnString;
        }

        /// <summary>
        /// Fields of non-schema entities that embed a schema-bound entity in EntityState are moved
        /// to TemporaryState; schema-bound entities themselves are skipped. A field's
        /// DataTypeEntityName has to name an entity in the rule app, since the indexer result is
        /// used without a null check.
        /// </summary>
        public static void UpgradeCrossSchemaReferences(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            if (ruleApp != null)
            {
                foreach (EntityDef entity in ruleApp.Entities)
                {
                    if (entity.ExternalSchemaEntityDef == null)  // We don't want schema-ified entities here.
                    {
                        foreach (FieldDef field in entity.GetAllFields())
                        {
                            if (field.DataType == DataType.Entity
                                && field.StateLocation == StateLocation.EntityState
                                && ruleApp.Entities[field.DataTypeEntityName].ExternalSchemaEntityDef != null)
                            {
                                field.StateLocation = StateLocation.TemporaryState;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds fields that close a reference cycle and moves them to TemporaryState, adding one
        /// message if any moved. The reference map is built once for the whole app.
        /// referencingEntities grows with each entity checked, so every later call also sees the
        /// earlier entities. Entities bound to a schema that supports circular references are
        /// neither checked nor added to that list.
        /// </summary>
        public static void UpgradeCircularReferences(RuleApplicationDef ruleApp)
        {
            if (ruleApp != null)
            {
                bool messageNeeded = false;
                List<EntityDef> referencingEntities = new List<EntityDef>(ruleApp.Entities.Count);
                var entityReferenceMap = IxbeLix.Repository.Utilities.EntityReferenceMap.Create(ruleApp);

                foreach (EntityDef entity in ruleApp.Entities)
                {
                    if ((entity.ExternalSchemaEntityDef == null) || !(entity.ExternalSchemaEntityDef.SchemaSupportsCircularReferences))
                    {
                        referencingEntities.Add(entity);
                        // The handler gets the entity, every checked entity so far including this
                        // one, and the map; each field it returns moves to TemporaryState.
                        FieldDef[] fields = Utilities.CircularReferenceHandler.GetFieldsCausingCircularRef(entity, referencingEntities, entityReferenceMap);

                        for (int i = 0; i < fields.Length; i++)
                        {
                            messageNeeded = true;
                            fields[i].StateLocation = StateLocation.TemporaryState;
                        }
                    }
                }

                if (messageNeeded)
                {
                    ruleApp._upgraderMessageList.Add("Circular references are not supported for XmlEntityState.All fields causing the same will be now designated as Temporary fields.");
                }
            }
        }

        /// <summary>
        /// Loads the XML from the string or the rewound stream, then removes the UIElements nested
        /// anywhere under each EntityDef in that loaded document.
        /// </summary>
        public static void CleanIrInteractDefsinRuleAppXmlAfterDeSerialization(string xml, Stream stream)
        {
            XDocument doc;

            if (xml != null)
            {
                doc = XDocument.Load(new StringReader(xml));
            }
            else if (stream != null)
            {
                stream.Position = 0;
                doc = XDocument.Load(XmlReader.Create(stream));
            }
            else
                return;

            XName entityDefTag = XName.Get("EntityDef", "http://www.ixbelix.com/XmlSchema/Schema");
            XName uiElementTag = XName.Get("UIElements", "http://www.ixbelix.com/XmlSchema/Schema");

            foreach (XElement entityDefTagElement in doc.Descendants(entityDefTag))
            {
                // The matches are copied into a list first, because removing nodes while the lazy
                // Descendants sequence is still being walked would disturb the walk.
                List<XElement> uiElementDescendants = new List<XElement>(entityDefTagElement.Descendants(uiElementTag));
                for (int i = 0; i < uiElementDescendants.Count; i++)
                {
                    uiElementDescendants[i].Remove();
                }
            }
        }

        /// <summary>
        /// Removes RuleElementDef elements whose xsi:type is exactly ClosePopupActionDef or
        /// ShowPopupActionDef from the given document in place. Returns true when at least one was
        /// removed.
        /// </summary>
        public static bool CleanIrInteractDefsinRuleAppXml(XDocument xdoc)
        {
            XName ruleElementDefNode = XName.Get("RuleElementDef", "http://www.ixbelix.com/XmlSchema/Schema");
            // Materialized for the same reason as in the method above: nodes are removed during
            // the loop.
            List<XElement> ruleElementDefs = new List<XElement>(xdoc.Descendants(ruleElementDefNode));
            XName type = XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance");
            int count = 0;

            for (int i = 0; i < ruleElementDefs.Count; i++)
            {
                XAttribute typeAttr = ruleElementDefs[i].Attribute(type);
                if (typeAttr != null)
                {
                    if (typeAttr.Value == "ClosePopupActionDef" || typeAttr.Value == "ShowPopupActionDef")
                    {
                        ruleElementDefs[i].Remove();
                        count++;
                    }
                }
            }

            return (count > 0);
        }

        /// <summary>
        /// Rewrites each StateLocation attribute matching "providerstate" under
        /// StringCompare.AreEqual to the EntityState name, and reports whether any matched. The
        /// rewrite happens inside the Where predicate. Count() forces the predicate to run on every
        /// element, whereas Any() would stop at the first match and leave the rest unchanged. For
        /// example, "providerstate" becomes "EntityState".
        /// </summary>
        public static bool RemoveProviderState(XDocument xdoc)
        {
            XName stateLocationAttributeName = XName.Get("StateLocation");
            return xdoc.Descendants().Where(element =>
            {
                XAttribute stateLocationAttribute = element.Attribute(stateLocationAttributeName);
                if (stateLocationAttribute != null
                    && StringCompare.AreEqual(stateLocationAttribute.Value, "providerstate", true))
                {
                    stateLocationAttribute.Value = StateLocation.EntityState.ToString();
                    return true;
                }
                return false;
            }).Count() > 0;
        }

        /// <summary>
        /// Loads the document from the string or the rewound stream. If a ValidationDef element
        /// exists, it adds the message to the rule app and throws it as a RuleException, stopping
        /// the load; without one, nothing changes.
        /// </summary>
        public static void RemoveValidations(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            XDocument doc;

            if (xml != null)
            {
                doc = XDocument.Load(new StringReader(xml));
            }
            else if (stream != null)
            {
                stream.Position = 0;
                doc = XDocument.Load(XmlReader.Create(stream));
            }
            else
                return;

            XName validationDefTag = XName.Get("ValidationDef", "http://www.ixbelix.com/XmlSchema/Schema");
            XElement elt = doc.Descendants(validationDefTag).FirstOrDefault();
            if (elt != null)
            {
                string message = "Field Validations are no longer supported." +
                    Environment.NewLine + "Please use Constraints or SetValue actions to apply Field validity.";
                ruleApp._upgraderMessageList.Add(message);
                throw new RuleException(message);
            }
        }

        /// <summary>
        /// Upgrade ClassificationProperty shortname to Classification name
        /// </summary>
        public static RuleApplicationDef UpgradeClassificationDefShortNames(string xml, RuleApplicationDef ruleapp)
        {
            // Reads ClassificationDef elements that have a ShortName child and renames the
            // matching classification in ruleapp to that short name. The document comes only from
            // xml; a null string makes the StringReader constructor throw ArgumentNullException.
            XDocument doc = XDocument.Load(new StringReader(xml));

            // Scan the xml for ShortName elements, if we find one - proceed.
            // Get the shortname element value, and stuff it in 
            // a dictionary with the associated ClassificationDef guid as the key.
            XName classificationDef = XName.Get("ClassificationDef", "http://www.ixbelix.com/XmlSchema/Schema");
            XName shortName = XName.Get("ShortName", "http://www.ixbelix.com/XmlSchema/Schema");
            XName guid = XName.Get("Guid");
            var shortNameSource = doc.Descendants(classificationDef);
            Dictionary<string, string> shortNames = new Dictionary<string, string>();
            foreach (var node in shortNameSource)
            {
                if (node == null)
                    break;

                XElement shortNameElement = node.Element(shortName);
                if (shortNameElement != null)
                {
                    // The key is the ClassificationDef's Guid attribute as text. A duplicate Guid
                    // makes Add throw, and a missing Guid attribute throws at .Value.
                    XAttribute guidAttribute = node.Attribute(guid);
                    shortNames.Add(guidAttribute.Value, shortNameElement.Value);
                }
            }
            foreach (var guidKey in shortNames.Keys)
            {
                // The LookupItem result is cast directly: an unknown Guid gives null and is
                // skipped, but an item of another type throws InvalidCastException.
                ClassificationDef def = (ClassificationDef)ruleapp.LookupItem(new Guid(guidKey));
                if (def != null)
                {
                    def.Name = shortNames[guidKey];
                }
            }

            return ruleapp;
        }

        #region 5.15 upgrader changes

        /// <summary>
        /// Rewrites deprecated @-attribute tokens into function calls in FormulaText, Expression,
        /// MemberIndexExpression, MessageText and MessagePrototype elements, collecting one message
        /// per rewritten element in args. When anything changed, the edited document is
        /// deserialized into a new rule app, which receives the caller's messages first and then
        /// the rewrite messages. When nothing changed, null is returned and no rule app is built.
        /// </summary>
        public static RuleApplicationDef UpgradeAttributes(string xml, List<string> upgraderMessageList)
        { 
            // Expressions are cleaned with the invariant culture state, and the same cultureState
            // is threaded through all five passes.
            var cultureState = CultureState.Invariant;
            
            var args = new List<string>();
            RuleApplicationDef newRuleApp = null;
            var doc = XDocument.Load(new StringReader(xml));
            XName formulaTextNode = XName.Get("FormulaText", "http://www.ixbelix.com/XmlSchema/Schema");
            XName expressionNode = XName.Get("Expression", "http://www.ixbelix.com/XmlSchema/Schema");
            XName memberIndexExpression = XName.Get("MemberIndexExpression", "http://www.ixbelix.com/XmlSchema/Schema");
            XName messageText = XName.Get("MessageText", "http://www.ixbelix.com/XmlSchema/Schema");
            XName messageProto = XName.Get("MessagePrototype", "http://www.ixbelix.com/XmlSchema/Schema");
            var nodes = doc.Descendants(formulaTextNode);
            // Each pass keeps its own flag, and all five passes run before the decision; one
            // changed element kind is enough to rebuild the rule app.
            var flagset = false;

            if (nodes != null)
                flagset = ReplaceAttributeswithFunctions(nodes, args, ref cultureState);

            var flagSetExpression = false;
            nodes = doc.Descendants(expressionNode);
            if (nodes != null)
                flagSetExpression = ReplaceAttributeswithFunctions(nodes, args, ref cultureState);

            var flagSetmemberIndexExp = false;
            nodes = doc.Descendants(memberIndexExpression);
            if (nodes != null)
                flagSetmemberIndexExp = ReplaceAttributeswithFunctions(nodes, args, ref cultureState);

            var flagSetmessageText = false;
            nodes = doc.Descendants(messageText);
            if (nodes != null)
                flagSetmessageText = ReplaceAttributeswithFunctions(nodes, args, ref cultureState);

            var flagSetmessageProto = false;
            nodes = doc.Descendants(messageProto);
            if (nodes != null)
                flagSetmessageProto = ReplaceAttributeswithFunctions(nodes, args, ref cultureState);


            if (flagSetExpression || flagset || flagSetmemberIndexExp || flagSetmessageText || flagSetmessageProto)
            {
                newRuleApp = (RuleApplicationDef)XmlSerializationUtility.GetObjectFromXmlString(doc.ToString(), typeof(RuleApplicationDef), false);
                // Add the messages you got with during xml upgrade earlier
                if (upgraderMessageList.Count > 0)
                    newRuleApp._upgraderMessageList.AddRange(upgraderMessageList);

                if (args.Count > 0)
                {
                    newRuleApp._upgraderMessageList.AddRange(args);
                }

                return newRuleApp;
            }

            return null;
        }


        /// <summary>
        /// For each element, '!' tokens are first turned into their '@' form, then any '@' token
        /// sends the whole text through AttributeMatchandReplace. Returns true if at least one
        /// element was rewritten. A '!' conversion alone also leads to a rewrite, since the
        /// converted text then matches the '@' pattern.
        /// </summary>
        private static bool ReplaceAttributeswithFunctions(IEnumerable<XElement> nodes, List<string> upgraderMsgList, ref CultureState cultureState)
        {
            bool isSet = false;

            foreach (XElement node1 in nodes)
            {
                if (attrexpwithbang.IsMatch(node1.Value))
                {
                    // These are the groups of the first match; group 0 and group 1 hold the same
                    // token, and Replace swaps every occurrence of it in the text. For example,
                    // "a!Count + b!Count" becomes "a@Count + b@Count".
                    foreach (Group match in attrexpwithbang.Match(node1.Value).Groups)
                    {
                        string repl = match.Value.Replace('!', '@');
                        node1.Value = node1.Value.Replace(match.Value, repl);
                    }
                }

                // We have an attribute occurrence to deal with
                if (attrexp.IsMatch(node1.Value))
                {
                    node1.Value = AttributeMatchandReplace(node1, upgraderMsgList, ref cultureState);
                    isSet = true;
                }

            }

            return isSet;
        }

        /// <summary>
        /// Replaces each DeprecatedAttributeNode in the parsed expression with a FunctionNode named
        /// after the attribute, and returns the cleaned text, or an empty string when nothing was
        /// replaced. The parameter attrexp is the parsed Expression and hides the static Regex
        /// field of the same name.
        /// </summary>
        private static string GetAttributeReplacedString(Expression attrexp, XElement node1, ref CultureState cultureState)
        {
            bool replaced = false;
            var attrexpsubnodes = new List<DeprecatedAttributeNode>();
            ExpressionNode.CollectNodes(attrexp.RootNode, attrexpsubnodes);
            for (int i = 0; i < attrexpsubnodes.Count; i++)
            {
                DeprecatedAttributeNode node = attrexpsubnodes[i];
                var functionNode = new FunctionNode(node.AttributeName);


                // The node's own context becomes the argument. If it has none, or the attribute is
                // getentityid or getindex, the argument is parsed from a name taken from the XML
                // ancestors of the element being upgraded; for those two attributes that name is
                // the empty string.
                if (node.Context != null && !StringCompare.AreEqual(node.AttributeName, "getentityid", true)
                    && !StringCompare.AreEqual(node.AttributeName, "getindex", true))
                {
                    functionNode.Arguments.Add(node.Context);
                }
                else
                {
                    var expseubnode = new Expression(GetAttributewithFunctionContext(node.AttributeName, node1));
                    functionNode.Arguments.Add(expseubnode.RootNode);

                }

                // A deprecated node at the root has no parent to be replaced in, so the
                // expression's RootNode is swapped directly.
                if (node == attrexp.RootNode)
                {
                    attrexp.RootNode = functionNode;
                    replaced = true;
                }
                else
                {
                    if (node.ReplaceWith(functionNode))
                        replaced = true;
                    else
                        continue;
                }
                // After a replacement the tree has changed, so the node list is collected again
                // and i = -1 restarts the loop at index 0. Replaced nodes are now FunctionNodes
                // and drop out of the new list, which lets the loop end. Once replaced is true it
                // stays true, so each later successful replacement also restarts the loop.
                if (replaced)
                {
                    attrexpsubnodes.Clear();
                    ExpressionNode.CollectNodes(attrexp.RootNode, attrexpsubnodes);
                    i = -1;
                }

            }

            // The changed tree is rendered with the given cultureState.
            if (replaced)
            {
                var sb = new StringBuilder(100);
                attrexp.RootNode.BuildCleanedNodeExpression(sb, cultureState);
                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Rewrites the element text and, when replaced, logs "Attribute expression : old is
        /// replaced with expression : new" to the message list. Text containing &lt;% %&gt; tokens
        /// is split into literal and token pieces, and only the tokens are parsed. Other text is
        /// parsed as one expression.
        /// </summary>
        private static string AttributeMatchandReplace(XElement node1, List<string> upgraderMsgList, ref CultureState cultureState)
        {
            string localexpressionvalue = node1.Value;
            string success = string.Empty;
            bool replaced = false;
            string replacedstring = "Attribute expression : " + localexpressionvalue;

            if (ExpressionParser.TokenizedExpressionPattern.IsMatch(localexpressionvalue))
            {
                string tokenizedExpression = String.Empty;
                // Pieces that match the token pattern are parsed and rewritten; the rest are
                // copied as literal text, in order. For example, in "Total: <%@count%> items" only
                // the middle piece is parsed, then rewrapped between the unchanged literals.
                string[] contents = Utility.SplitStringOnRegex(localexpressionvalue, ExpressionParser.TokenizedExpressionPattern, true);
                for (int index = 0; index < contents.Length; index++)
                {
                    if (ExpressionParser.TokenizedExpressionPattern.Match(contents[index]).Success)
                    {
                        contents[index] = contents[index].TrimStart(_tokenizedExpressionStart.ToCharArray());
                        contents[index] = contents[index].TrimEnd(_tokenizedExpressionEnd.ToCharArray());
                        Expression lexp = new Expression(contents[index], ExpressionParseFlags.None, true);
                        success = GetAttributeReplacedString(lexp, node1, ref cultureState);
                        // When no node was replaced, the token's source text is reused, so
                        // unchanged tokens come back with their delimiters.
                        if (success == string.Empty)
                        {
                            success = lexp.SourceExpression;
                        }
                        success = _tokenizedExpressionStart + success + _tokenizedExpressionEnd;
                        if (success != string.Empty)
                        {
                            tokenizedExpression += success;
                        }
                    }
                    else
                    {
                        tokenizedExpression += contents[index];
                    }
                }
                if (tokenizedExpression != string.Empty)
                {
                    localexpressionvalue = tokenizedExpression;
                    replaced = true;
                }
            }
            else
            {
                // Avoids a StackOverflow in the upgrader
                using (CultureUtility.SwitchThreadCultureToInvariant())
                {
                    var lexp = new Expression(localexpressionvalue, ExpressionParseFlags.None, true);
                    success = GetAttributeReplacedString(lexp, node1, ref cultureState);
                }
                // An empty result means no deprecated node was replaced, and the element text
                // stays as it was.
                if (success != string.Empty)
                {
                    localexpressionvalue = success;
                    replaced = true;
                }
            }
            if (replaced)
            {
                replacedstring = replacedstring + " is replaced with expression : " + localexpressionvalue;
                upgraderMsgList.Add(replacedstring);
            }
            return localexpressionvalue;

        }

        // Clean the expression of attribute node  for functions with specific context
        private static string GetAttributewithFunctionContext(string attribute, XElement node)
        {
            switch (CultureInfo.InvariantCulture.TextInfo.ToLower(attribute))
            {


                case "getindex":
                    return "";
                case "count":
                    return GetAttributeContext(node, AttributeContext.Collection);
                case "getentityid":
                    return "";
              
            }
            return GetAttributeContext(node, AttributeContext.None);
        }



        /// <summary>
        /// Selects which ancestors GetAttributeContext accepts when looking for a Name attribute.
        /// </summary>
        enum AttributeContext
        {
            Collection = 0,
            Entity,
            None,
        }

        /// <summary>
        /// Walks up from the element's parent and returns the Name of the first accepted ancestor,
        /// or an empty string if the walk reaches the top without one. Collection accepts an
        /// ancestor whose IsCollection attribute lower-cases to "true", Entity accepts an element
        /// whose local name is EntityDef, and None accepts any ancestor with a Name. For example, a
        /// FormulaText inside a FieldDef with Name "Lines" and IsCollection "true" gives "Lines".
        /// </summary>
        private static string GetAttributeContext(XElement node, AttributeContext attrcontext)
        {
            XName isCollection = XName.Get("IsCollection");
            XName name = XName.Get("Name");

            string str = "";
            XElement parent = node.Parent;
            XAttribute nameattr = null;
            switch (attrcontext)
            {
                case AttributeContext.Collection:
                    while (parent != null)
                    {
                        XAttribute isCollectionAttr = parent.Attribute(isCollection);
                        if ((isCollectionAttr != null) && (CultureInfo.InvariantCulture.TextInfo.ToLower(isCollectionAttr.Value) == "true"))
                        {
                            XAttribute attr = parent.Attribute(name);
                            if (attr != null)
                            {
                                nameattr = attr;
                                // This break leaves the while loop, not the switch; the case's own
                                // break follows it.
                                break;
                            }
                        }
                        parent = parent.Parent;
                    }
                    break;
                case AttributeContext.Entity:
                    while (parent != null)
                    {
                        // Compared by local name against the type name "EntityDef", so the
                        // element's namespace plays no part.
                        if (StringCompare.AreEqual(parent.Name.LocalName, typeof(EntityDef).Name, true))
                        {
                            XAttribute attr = parent.Attribute(name);
                            if (attr != null)
                            {
                                nameattr = attr;
                                break;
                            }
                        }
                        parent = parent.Parent;
                    }
                    break;
                default:
                    while (parent != null)
                    {
                        XAttribute attr = parent.Attribute(name);
                        if (attr != null)
                        {
                            nameattr = attr;
                            break;
                        }
                        parent = parent.Parent;
                    }
                    break;
            }
            if (nameattr != null)
                str = nameattr.Value;
            return str;
        }

        /// <summary>
        /// Forwards the rule app to RuleDisplayUtility to clear the language rule hint tables.
        /// </summary>
        public static void ClearAllLanguageRuleHintTables(RuleApplicationDef ruleAppDef)
        {
            Utilities.RuleDisplayUtility.ClearAllLanguageRuleHintTables(ruleAppDef);
        }

        /// <summary>
        /// Checks the rule app name through ReservedWordProvider. A null result stops the upgrade
        /// with a RuleException. A different result replaces the name and records the old and new
        /// names in the upgrader messages. A name that comes back unchanged is left alone.
        /// </summary>
        public static void ReplaceInvalidRuleAppName(RuleApplicationDef ruleAppDef)
        {
            string cleanName = ReservedWordProvider.ConvertToValidNameNullRet(ruleAppDef.Name);
            string originalName = ruleAppDef.Name;

            if (cleanName == null)
            {
                throw new RuleException("Invalid RuleApp Name: " + ruleAppDef.Name);
            }
            else if (cleanName != ruleAppDef.Name)
            {
                cleanName.Replace(' ', '_');
                ruleAppDef.Name = cleanName;
                ruleAppDef._upgraderMessageList.Add($"Upgraded Invalid RuleApp Name: '{originalName}' to new Name: '{cleanName}'");
            }
        }

        /// <summary>
        /// Reads only the xml string; with null xml nothing happens. The first
        /// AllowNonSchemaInputXmlInternalEntities element decides the setting. Text that parses as
        /// true sets EnableXsdValidationOnInternalSchema to false, while "false" or unparsable text
        /// leaves the property unchanged.
        /// </summary>
        public static void UpgradeInternalSchemaXSDValidation(RuleApplicationDef ruleApp, string xml, Stream stream)
        {
            if (xml == null)
            {
                return;
            }

            var doc = XDocument.Load(XmlReader.Create(new StringReader(xml)));

            XName allowNonSchemaInputXmlInternalEntities = XName.Get("AllowNonSchemaInputXmlInternalEntities", "http://www.ixbelix.com/XmlSchema/Schema");
            XElement allowNonSchemaInputXmlInternalEntitiesProperty = doc.Descendants(allowNonSchemaInputXmlInternalEntities).FirstOrDefault();

            if (allowNonSchemaInputXmlInternalEntitiesProperty != null)
            {
                bool propValue;
                // TryParse leaves propValue false for text that is not a boolean, such as "yes".
                bool.TryParse(allowNonSchemaInputXmlInternalEntitiesProperty.Value, out propValue);

                if (propValue)
                {
                    ruleApp.EnableXsdValidationOnInternalSchema = !Convert.ToBoolean(allowNonSchemaInputXmlInternalEntitiesProperty.Value);
                }
            }
        }

        /// <summary>
        /// Registers a refactor callback that receives an expression and the item it belongs to.
        /// For each requested function name, matching FunctionNodes (same name, or an anonymous
        /// user function with that name) lose the arguments the new overloads no longer take. Each
        /// rewrite sets changedExpression, logs a message and returns.
        /// </summary>
        public static void UpGradeAttributeFunctionOverloadChanges(RuleApplicationDef ruleApp, List<string> upgraderMessageList, List<string> functions)
        {
            ruleApp.HandleRuleRefactor(new UpgraderRefactorEventArgs(delegate(RuleRepositoryDefBase refactorPoint, Expression expression, ref bool changedExpression, ref CultureState cultureState)
            {
                foreach (var function in functions)
                {
                    var functionNodes = new List<FunctionNode>();

                    ExpressionNode.CollectNodes(expression.RootNode, functionNodes);

                    for (int i = 0; i < functionNodes.Count; i++)
                    {
                        FunctionNode node = functionNodes[i];

                        if (StringCompare.AreEqual(node.Name, function, true) || Refactory.AnonymousUserFunctionNameEquals(node, function, ref cultureState))
                        {
                            RuleApplicationDef ruleapp = null;
                            string replacedstring = "Attribute expression : ";
                            switch (CultureInfo.InvariantCulture.TextInfo.ToLower(node.Name))
                            {
                                // getentityid and getentityname lose all their arguments
                                // unconditionally, so getentityid(Order) becomes getentityid().
                                case "getentityid":
                                case "getentityname":
                                    var sb = new StringBuilder(100);
                                    node.BuildNodeExpression(ref sb, ref cultureState);
                                    replacedstring += sb.ToString();
                                    node.Arguments.Clear();
                                    replacedstring = replacedstring + " is replaced with expression : " + sb.ToString();
                                    upgraderMessageList.Add(replacedstring);
                                    changedExpression = true;
                                    // This return ends the whole delegate call, so the remaining
                                    // nodes and function names are not examined in this call.
                                    return;

                                case "getname":
                                case "getxpath":
                                case "getelementid":
                                    // getname, getxpath and getelementid are trimmed only when
                                    // they have exactly one argument and that argument's cleaned
                                    // text names an entity of the owning rule app. Otherwise the
                                    // next node is checked.
                                    ruleapp = refactorPoint.ThisRuleApp;
                                    if (node.Arguments.Count == 1)
                                    {
                                        var contextArg = node.Arguments[0];
                                        var contextargsb = new StringBuilder(100);
                                        contextArg.BuildCleanedNodeExpression(contextargsb, cultureState);
                                        // A null from ruleapp.Entities means the argument is not
                                        // an entity name, and the node is left as it is.
                                        if (ruleapp.Entities[contextargsb.ToString()] != null)
                                        {
                                            var sbe = new StringBuilder(100);
                                            node.BuildNodeExpression(ref sbe, ref cultureState);
                                            replacedstring += sbe.ToString();
                                            node.Arguments.Clear();
                                            replacedstring = replacedstring + " is replaced with expression : " + sbe.ToString();
                                            upgraderMessageList.Add(replacedstring);
                                            changedExpression = true;
                                            return;
                                        }
                                    }
                                    break;

                                case "getattribute":
                                    if (node.Arguments.Count == 2)
                                    {
                                        var conextargSB = new StringBuilder(100);
                                        node.Arguments[0].BuildCleanedNodeExpression(conextargSB, cultureState);
                                        // The first argument's cleaned text, with surrounding
                                        // double quotes trimmed and lower-cased, selects the case,
                                        // so a quoted "EntityId" compares as entityid.
                                        switch (CultureInfo.InvariantCulture.TextInfo.ToLower(conextargSB.ToString().Trim(new[] { '\"' })))
                                        {
                                            case "entityid":
                                            case "entityname":
                                                var sbContext = new StringBuilder(100);
                                                node.BuildNodeExpression(ref sbContext, ref cultureState);
                                                replacedstring += sbContext.ToString();

                                                // For entityid and entityname the second argument is
                                                // removed unconditionally, so
                                                // getattribute("EntityId", Order) becomes
                                                // getattribute("EntityId").
                                                node.Arguments.RemoveAt(1);
                                                replacedstring += $" is replaced with expression : {sbContext}";
                                                upgraderMessageList.Add(replacedstring);
                                                changedExpression = true;
                                                return;
                                            case "name":
                                            case "xpath":
                                            case "elementid":
                                                // For name, xpath and elementid the second argument
                                                // is removed only if its cleaned text names an
                                                // entity in the rule app.
                                                ruleapp = refactorPoint.ThisRuleApp;
                                                var nameargSB = new StringBuilder(100);
                                                node.Arguments[1].BuildCleanedNodeExpression(nameargSB, cultureState);
                                                if (ruleapp.Entities[nameargSB.ToString()] != null)
                                                {
                                                    var sbExp = new StringBuilder(100);
                                                    node.BuildNodeExpression(ref sbExp, ref cultureState);
                                                    replacedstring += sbExp.ToString();
                                                    node.Arguments.RemoveAt(1);
                                                    replacedstring += $" is replaced with expression : {sbExp}";
                                                    upgraderMessageList.Add(replacedstring);
                                                    changedExpression = true;
                                                    return;
                                                }
                                                break;
                                        }
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                }
            }));

        }

        #endregion
        /// <summary>
        /// Renames calls across the rule app in two refactor passes: getcount becomes Count, and
        /// getinvalid becomes IsInvalid.
        /// </summary>
        public static void UpgradeAttributesFunctionRename(RuleApplicationDef ruleApp, List<string> upgraderMessageList)
        {
            ruleApp.HandleRuleRefactor(new FunctionNameRefactorEventArgs("getcount", "Count"));
            ruleApp.HandleRuleRefactor(new FunctionNameRefactorEventArgs("getinvalid", "IsInvalid"));
        }

        [System.Reflection.Obfuscation]
        public static string GetValidClrNameForUpgrader(string name)
        {
            // Strips namespace prefixes, then replaces any character other than a letter, digit or
            // underscore with '_'. For example, "ns0:Order-Line" becomes "Order-Line" and then
            // "Order_Line". With several colons every prefix run is removed, so "a:b:c" becomes
            // "c". Both regexes are built anew on each call.
            Regex alphaNumSearch = new Regex(@"[^a-z0-9_]", RegexOptions.IgnoreCase);
            Regex foundAlias = new Regex(@"[^:]+:"); // chops off prefixes like 'ns0:' 

            var strippedName = foundAlias.Replace(name, string.Empty);  // chop off prefixes like 'ns0:' 
            var validKey = alphaNumSearch.Replace(strippedName, @"_");  // Swap out illegal character

            return (validKey);
        }

        /// <summary>
        /// Applies that cleanup to the mapped entity names of each XML schema endpoint and to the
        /// field infos listed directly on each entity info.
        /// </summary>
        public static void UpgradeLegacyXmlSchemaDefMappedNames(RuleApplicationDef ruleApp, List<string> upgraderMessageList)
        {
            foreach (var endpoint in ruleApp.EndPoints)
            {
                XmlSchemaDef xmlSchemaDefConnection = endpoint as XmlSchemaDef;
                if (xmlSchemaDefConnection != null)
                {
                    foreach (EntityDefInfo edi in xmlSchemaDefConnection.EntityDefsInfo.EntityDefInfos)
                    {

                        edi.MappedSourceEntityName = GetValidClrNameForUpgrader(edi.MappedSourceEntityName);
                        foreach (FieldDefInfo fdi in edi.Fields)
                        {
                            fdi.MappedSourceFieldName = GetValidClrNameForUpgrader(fdi.MappedSourceFieldName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds expression templates whose XML still has SupportsFunctionSyntax set to "false" and
        /// runs one chained refactor over the rule app for them. The XML is only read to collect
        /// Guids; the changes go into ruleApp, which is returned.
        /// </summary>
        public static RuleApplicationDef UpgradeExpressionTemplateDefSupportAsFunctionSyntax(string xml, RuleApplicationDef ruleApp)
        {
            List<string> expressionTemplateGUID = new List<string>();
            var doc = XDocument.Load(new StringReader(xml));
            XName templateDefTagName = XName.Get("TemplateDef", "http://www.ixbelix.com/XmlSchema/Schema");
            XName type = XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance");
            XName supportsFunctionSyntax = XName.Get("SupportsFunctionSyntax", "http://www.ixbelix.com/XmlSchema/Schema");
            XName guid = XName.Get("Guid");

            foreach (var node in doc.Descendants(templateDefTagName))
            {
                XAttribute typeAttr = node.Attribute(type);
                if (typeAttr != null)
                {
                    if (typeAttr.Value == "ExpressionTemplateDef")
                    {
                        XElement supportsFunctionSyntaxNode = node.Element(supportsFunctionSyntax);
                        // The comparison is exact text, so only lowercase "false" qualifies;
                        // templates without the element are not collected.
                        if (supportsFunctionSyntaxNode != null && supportsFunctionSyntaxNode.Value == "false")
                        {
                            XAttribute guidAttr = node.Attribute(guid);
                            expressionTemplateGUID.Add(guidAttr.Value);
                        }
                    }
                }
            }

            FunctionSyntaxRefactorEventArgs args = null;
            FunctionSyntaxRefactorEventArgs firstArgs = null;

            List<ExpressionTemplateDef> templates = GetAllExpressionTemplatesIxbeLixApp(ruleApp);
            if (templates.Count > 0)
            {
                foreach (ExpressionTemplateDef template in templates)
                {
                    // Matching compares the XML text with Guid.ToString(), which gives the
                    // lowercase hyphenated form.
                    if (expressionTemplateGUID.Contains(template.Guid.ToString()))
                    {
                        if (args == null)
                        {
                            args = new FunctionSyntaxRefactorEventArgs(template, true);
                            firstArgs = args;
                        }
                        else
                        {
                            // firstArgs keeps the head of the chain while args moves along it.
                            // Only the head is passed to HandleRuleRefactor, once for all
                            // collected templates.
                            args = args.Chain(new FunctionSyntaxRefactorEventArgs(template, true)) as FunctionSyntaxRefactorEventArgs;
                        }
                    }
                }
                if (firstArgs != null)
                {
                    ruleApp.HandleRuleRefactor(firstArgs);
                }
            }
            return ruleApp;
        }

        /// <summary>
        /// Gathers expression templates from the app vocabulary, app rule sets, entity
        /// vocabularies, the vocabularies and rule sets of each entity's top-level fields, and
        /// entity rule sets. Null vocabularies are skipped, and the list comes back in that order,
        /// possibly empty.
        /// </summary>
        private static List<ExpressionTemplateDef> GetAllExpressionTemplatesIxbeLixApp(RuleApplicationDef ruleApp)
        {
            List<ExpressionTemplateDef> templates = new List<ExpressionTemplateDef>();

            if (ruleApp.Vocabulary != null)
            {
                foreach (TemplateDef template in ruleApp.Vocabulary.Templates)
                {
                    if (template is ExpressionTemplateDef)
                    {
                        templates.Add(template as ExpressionTemplateDef);
                    }
                }
            }
            foreach (RuleSetDef ruleSet in ruleApp.GetAllRuleSets())
            {
                if (ruleSet.Vocabulary != null)
                {
                    foreach (TemplateDef template in ruleSet.Vocabulary.Templates)
                    {
                        if (template is ExpressionTemplateDef)
                        {
                            templates.Add(template as ExpressionTemplateDef);
                        }
                    }
                }
            }
            foreach (EntityDef entity in ruleApp.Entities)
            {
                if (entity.Vocabulary != null)
                {
                    foreach (TemplateDef template in entity.Vocabulary.Templates)
                    {
                        if (template is ExpressionTemplateDef)
                        {
                            templates.Add(template as ExpressionTemplateDef);
                        }
                    }
                }
                foreach (FieldDef field in entity.Fields)
                {
                    if (field.Vocabulary != null)
                    {
                        foreach (TemplateDef template in field.Vocabulary.Templates)
                        {
                            if (template is ExpressionTemplateDef)
                            {
                                templates.Add(template as ExpressionTemplateDef);
                            }
                        }
                    }

                    foreach (RuleSetDef ruleSet in field.GetAllRuleSets())
                    {
                        if (ruleSet.Vocabulary != null)
                        {
                            foreach (TemplateDef template in ruleSet.Vocabulary.Templates)
                            {
                                if (template is ExpressionTemplateDef)
                                {
                                    templates.Add(template as ExpressionTemplateDef);
                                }
                            }
                        }
                    }
                }
                foreach (RuleSetDef ruleSet in entity.GetAllRuleSets())
                {
                    if (ruleSet.Vocabulary != null)
                    {
                        foreach (TemplateDef template in ruleSet.Vocabulary.Templates)
                        {
                            if (template is ExpressionTemplateDef)
                            {
                                templates.Add(template as ExpressionTemplateDef);
                            }
                        }
                    }
                }
            }
            return templates;
        }

        /// <summary>
        /// Converts legacy entity Notifications into NotificationTemplateDefs in each entity's
        /// vocabulary, and points FireNotificationAction rules at their template's type and
        /// message. Action elements are gathered from the XML first, so each new template can be
        /// matched by name to the actions that fire it.
        /// </summary>
        public static RuleApplicationDef UpgradeEntityNotifications(string xml, RuleApplicationDef ruleApp)
        {
            Dictionary<string, TemplateDefCollection> templatesPerEntity = new Dictionary<string, TemplateDefCollection>();
            Dictionary<string, NotificationTemplateDef> notificationNameToTemplateMap = new Dictionary<string, NotificationTemplateDef>();

            var doc = XDocument.Load(new StringReader(xml));
            XName ruleElementDefTagName = XName.Get("RuleElementDef", "http://www.ixbelix.com/XmlSchema/Schema");
            XName type = XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance");
            List<XElement> notificationActionNodeCollection = new List<XElement>();

            foreach (var node in doc.Descendants(ruleElementDefTagName))
            {
                XAttribute typeAttr = node.Attribute(type);
                if (typeAttr != null)
                {
                    if (typeAttr.Value == "FireNotificationActionDef")
                    {
                        notificationActionNodeCollection.Add(node);
                    }
                }
            }

            XName entityNotificationsTagName = XName.Get("Notifications", "http://www.ixbelix.com/XmlSchema/Schema");
            XName name = XName.Get("Name");
            XName guid = XName.Get("Guid");
            XName notificationToFire = XName.Get("NotificationToFire", "http://www.ixbelix.com/XmlSchema/Schema");
            IEnumerable<XElement> entityNotification = doc.Descendants(entityNotificationsTagName);
            bool historyWarning = false;
            foreach (var node in entityNotification)
            {
                XElement parentNode = node.Parent;

                if (parentNode != null)
                {
                    // The parent of the Notifications element must have a Name attribute; it names
                    // the entity that receives the templates. Two Notifications elements under
                    // parents with the same name make the dictionary Add throw.
                    string entityName = parentNode.Attribute(name).Value;
                    TemplateDefCollection templates = new TemplateDefCollection();
                    foreach (var note in node.Elements())
                    {
                        historyWarning = true;
                        NotificationTemplateDef newTemplate = SetNotificationTemplateProperties(note);
                        templates.Add(newTemplate);

                        foreach (var actionnode in notificationActionNodeCollection)
                        {
                            XAttribute actionnodeguidAttr = actionnode.Attribute(guid);
                            // An action that is already mapped is not matched again, so the first
                            // template whose name equals its NotificationToFire under
                            // StringCompare.AreEqual wins. The action element must carry a Guid
                            // attribute.
                            if (!notificationNameToTemplateMap.ContainsKey(actionnodeguidAttr.Value))
                            {
                                XElement notetofire = actionnode.Element(notificationToFire);

                                if (notetofire != null && StringCompare.AreEqual(notetofire.Value, newTemplate.Name, true))
                                {
                                    notificationNameToTemplateMap.Add(actionnodeguidAttr.Value, newTemplate);
                                }
                            }
                        }
                    }
                    templatesPerEntity.Add(entityName, templates);
                }
            }

            // Each stored entity name must resolve in ruleApp.Entities. The vocabulary is created
            // on first use, and each template is appended to it.
            foreach (var key in templatesPerEntity.Keys)
            {
                foreach (NotificationTemplateDef template in templatesPerEntity[key])
                {
                    if (ruleApp.Entities[key].Vocabulary == null)
                    {
                        ruleApp.Entities[key].Vocabulary = new VocabularyDef();
                    }
                    ruleApp.Entities[key].Vocabulary.Templates.Add(template);
                }
            }

            foreach (string key in notificationNameToTemplateMap.Keys)
            {
                // The action's type and message come from its template; the message becomes a
                // CalcDef over MessagePrototype in token format.
                FireNotificationActionDef action = (FireNotificationActionDef)ruleApp.LookupItem(new Guid(key));
                if (action != null)
                {
                    NotificationTemplateDef template = notificationNameToTemplateMap[key];
                    action.NotificationType = template.NotificationType;
                    action.NotificationMessage = new CalcDef(template.MessagePrototype, FormulaParseFormat.Token);
                }
            }
            // historyWarning is set only when some Notifications element had at least one child.
            if (historyWarning)
            {
                ruleApp._upgraderMessageList.Add("Entity Level Notifications are no longer supported.They are replaced by Entity level notification Templates.");
            }
            return ruleApp;
        }

        /// <summary>
        /// Builds a template from one legacy notification element. The required Name attribute also
        /// serves as the display name and business language prototype, and the menu group is fixed
        /// to "Actions". Optional child elements set the type, message and multiplicity. Enum text
        /// is parsed ignoring case, and an unknown value makes Enum.Parse throw.
        /// </summary>
        private static NotificationTemplateDef SetNotificationTemplateProperties(XElement entityNote)
        {
            XName name = XName.Get("Name");
            XName type = XName.Get("NotificationType", "http://www.ixbelix.com/XmlSchema/Schema");
            XName messageText = XName.Get("MessageText", "http://www.ixbelix.com/XmlSchema/Schema");
            XName mode = XName.Get("NotificationMode", "http://www.ixbelix.com/XmlSchema/Schema");

            NotificationTemplateDef newTemplate = new NotificationTemplateDef();
            newTemplate.Name = entityNote.Attribute(name).Value;
            newTemplate.DisplayName = newTemplate.Name;
            //Initialize the below property with default values
            newTemplate.MenuGroup = "Actions";
            newTemplate.BusinessLanguagePrototype = newTemplate.Name;

            XElement entityNoteType = entityNote.Element(type);
            if (entityNoteType != null)
            {
                newTemplate.NotificationType = (NotificationType)Enum.Parse(typeof(NotificationType), entityNoteType.Value, true);
            }
            XElement entityNoteMessage = entityNote.Element(messageText);
            if (entityNoteMessage != null)
            {
                newTemplate.MessagePrototype = entityNoteMessage.Value;
            }
            XElement entityNoteMode = entityNote.Element(mode);
            // Mode "Multiple", in any case, allows multiple notifications; any other valid mode
            // disallows them, and a missing element leaves the template's default.
            if (entityNoteMode != null)
            {
                if ((NotificationMode)Enum.Parse(typeof(NotificationMode), entityNoteMode.Value, true) == NotificationMode.Multiple)
                {
                    newTemplate.AllowMultipleNotifications = true;
                }
                else
                {
                    newTemplate.AllowMultipleNotifications = false;
                }
            }
            return newTemplate;
        }

        /// <summary>
        /// Moves entity-level actions into explicit rule sets. Each RuleActionDef under an entity
        /// becomes a rule set named after the action, with fire mode Explicit and run mode
        /// SequentialRunOnce, holding a serialized copy of the action renamed with an "Action"
        /// suffix. For example, action Notify becomes rule set Notify containing NotifyAction.
        /// </summary>
        public static RuleApplicationDef UpgradeEntityActions(RuleApplicationDef ruleApp)
        {
            bool actionspresent = false;
            foreach (EntityDef entity in ruleApp.Entities)
            {

                RuleSetDefBaseCollection newruleSets = new RuleSetDefBaseCollection();
                // The additions and removals are applied after the loop, so entity.RuleElements is
                // not changed while it is being enumerated.
                List<RuleElementDef> ruleToRemove = new List<RuleElementDef>();
                foreach (RuleElementDef rule in entity.RuleElements)
                {
                    if (rule is RuleActionDef)
                    {
                        actionspresent = true;
                        RuleSetDef ruleSet = new RuleSetDef(rule.Name);
                        ruleSet.FireMode = RuleSetFireMode.Explicit;
                        ruleSet.RunMode = RuleSetRunMode.SequentialRunOnce;
                        // CopyObject makes a separate copy for the new rule set, since the
                        // original is removed from the entity below.
                        RuleElementDef RuleCopy = (RuleElementDef)XmlSerializationUtility.CopyObject(rule);
                        RuleCopy.Name = RuleCopy.Name + "Action";
                        ruleSet.Rules.Add(RuleCopy);
                        newruleSets.Add(ruleSet);
                        ruleToRemove.Add(rule);
                    }
                }

                // The new rule sets are added before the originals are removed, so for a moment
                // each rule set and its source action share a name in the collection.
                entity.RuleElements.AddRange(newruleSets);
                foreach (var rule in ruleToRemove)
                    entity.RuleElements.Remove(rule);

            }
            if (actionspresent)
            {
                ruleApp._upgraderMessageList.Add("Entity Level Actions are no longer supported. All such actions are upgraded by adding Explicit Rulesets in Entity context containing the action.");
            }
            return ruleApp;
        }

        /// <summary>
        /// Sets UseEmbeddedXsd on each XML schema endpoint to match whether it has an embedded XSD.
        /// </summary>
        public static void AlignXmlSchemaDefUseEmbeddedXsd(RuleApplicationDef ruleApplicationDef)
        {
            foreach (var endpoint in ruleApplicationDef.EndPoints)
            {
                if (endpoint is XmlSchemaDef)
                {
                    ((XmlSchemaDef)endpoint).UseEmbeddedXsd = ((XmlSchemaDef)endpoint).HasEmbeddedXsd;
                }
            }
        }

        /// <summary>
        /// Moves a non-empty XmlSchemaString from EntityDefsInfo into EmbeddedSchemas as a single
        /// upgraded schema, replacing whatever EmbeddedSchemas held. It then clears the string and
        /// turns UseEmbeddedXsd on. Endpoints without such a string get UseEmbeddedXsd turned off.
        /// </summary>
        public static void MoveEmbeddedXsdFromEntityDefsInfoToXmlSchemaDef(RuleApplicationDef ruleApplicationDef)
        {
            foreach (var endpoint in ruleApplicationDef.EndPoints)
            {
                if (endpoint is XmlSchemaDef)
                {
                    var xsd = endpoint as XmlSchemaDef;
                    // Move schemastring to embedded schemas
                    if (xsd.EntityDefsInfo != null && xsd.EntityDefsInfo.XmlSchemaString != null && xsd.EntityDefsInfo.XmlSchemaString != String.Empty)
                    {
                        xsd.EmbeddedSchemas = new[] { EmbeddedXmlSchema.UpgradeXsdFromEntityDefsInfo(xsd.EntityDefsInfo.XmlSchemaString) };
                        xsd.EntityDefsInfo.XmlSchemaString = null;
                        xsd.UseEmbeddedXsd = true;
                    }
                    else
                    {
                        xsd.UseEmbeddedXsd = false;
                    }
                }
            }
        }

        /// <summary>
        /// Clears Services on each web service endpoint. The Where filter runs lazily over
        /// EndPoints, and nothing is added to or removed from it during the loop.
        /// </summary>
        public static void UpgradeWebServiceDefRemoveServices(RuleApplicationDef ruleApplicationDef)
        {
            foreach (var endpoint in ruleApplicationDef.EndPoints.Where(endPoint => (endPoint is WebServiceDef)))
            {
                ((WebServiceDef)endpoint).Services = null;
            }
        }

        /// <summary>
        /// Brings each web service's generated schema assembly endpoint in line with the assembly
        /// name and namespace that compiling its WSDL now produces. The web services are copied
        /// with ToList first, because the path for feature versions below 70 removes and adds
        /// endpoints inside the loop.
        /// </summary>
        public static void UpgradeWebServiceSchemaAssemblyDef(RuleApplicationDef ruleApplicationDef)
        {
            var webServices = ruleApplicationDef.EndPoints.OfType<WebServiceDef>().ToList();
            foreach (WebServiceDef webServiceDef in webServices)
            {
                Guid webServiceId = webServiceDef.Guid;
                // The web service's assembly endpoint is the first schema assembly whose
                // OriginDefIDs contain the web service's Guid. A web service without one is
                // skipped.
                var oldAssemblyDef = ruleApplicationDef.EndPoints.OfType<AssemblyDef>().FirstOrDefault(endPoint => (endPoint.IsSchemaElement && endPoint.OriginDefIDs.Contains(webServiceId)));
                if (oldAssemblyDef == null)
                    continue;

                // Log events raised while the WSDL schemas are downloaded go to the repository's
                // LogEventSink.
                LogEventSource logEventSource = new LogEventSource(Repository.Logging.LogEventSink.LogEvent_Raised);
                // WsdlUri must be an absolute URI string, or the Uri constructor throws
                // UriFormatException.
                Uri wsdlUri = new Uri(webServiceDef.WsdlUri);
                var schemas = new List<EmbeddedXmlSchema>();

                if (webServiceDef.EmbeddedWsdl != null && webServiceDef.EmbeddedWsdl.Any())
                {
                    schemas = new List<EmbeddedXmlSchema>(webServiceDef.EmbeddedWsdl);
                }
                else
                {
                    // If no embedded schemas exist then download the ones that this wsdl references.
                    // This ultimately loads all the schemas that the wsdl references.
                    WsdlProxyLoader.DownloadWsdlSchemas(wsdlUri,
                                                        wsdlUri,
                                                        wsdlUri,
                                                        webServiceDef.X509Certificate,
                                                        TimeSpan.FromMilliseconds(webServiceDef.TimeoutMs),
                                                        webServiceDef.Retry,
                                                        logEventSource,
                                                        new HashSet<string>(),
                                                        schemas,
                                                        EmbeddedXmlSchema.SchemaType.Wsdl); // Do not worry about the hash because we know we need to upgrade the assembly def.
                }

                // The below steps determine the name of the assembly the wsdl produced and the namespace of the new 
                // assembly def that will be created which will then match the schema assembly def created when compiling the wsdl code.
                string nameSpaceHash = WsdlProxyLoader.CreateHexHashcode(EmbeddedXmlSchema.GetWsdlHashcode(schemas.ToArray(), WsdlProxyLoader.RepositoryAssemblyFileVersion));

                // For example, a hash "ab12" gives the namespace "IxbeLix.Proxy.Wsdl._ab12".
                string clrNamespace = string.Format("{0}._{1}", "IxbeLix.Proxy.Wsdl", nameSpaceHash);

                // The namespace hash covers the collected schemas and the repository assembly file
                // version. The assembly name combines that hash with a name derived from the WSDL
                // URI.
                string assemblyName = WsdlProxyLoader.CreateAssemblyName(WsdlProxyLoader.CreateWsdlName(webServiceDef.WsdlUri), nameSpaceHash);

                // No Upgrade necessary, the currently assigned assembly def is what was expected to have been used in the
                // previous wsdl proxy compilation.
                if (oldAssemblyDef.AssemblyName == assemblyName)
                    continue;

                // Rule apps below feature version 70 get a freshly built assembly endpoint that
                // replaces the old one; newer ones have the old endpoint renamed in place.
                if (ruleApplicationDef.FeatureVersion < 70)
                {
                    UpgradePreV45WebServiceAssemblyDef(ruleApplicationDef, webServiceDef, schemas, oldAssemblyDef);
                }
                else
                {
                    UpgraderPostV45WebServiceAssemblyDef(oldAssemblyDef, assemblyName, clrNamespace);
                }
            }
        }

        /// <summary>
        /// Moves the proxy classes of an existing assembly endpoint to the new assembly name and
        /// clrNamespace. Only class infos whose full name starts with one of the two proxy
        /// namespace prefixes are moved, together with their display names and the types of their
        /// fields and properties.
        /// </summary>
        private static void UpgraderPostV45WebServiceAssemblyDef(AssemblyDef oldAssemblyDef, string assemblyName, string clrNamespace)
        {
            // The new name is set first, because the member updates below read
            // oldAssemblyDef.AssemblyName and so use the new value.
            oldAssemblyDef.AssemblyName = assemblyName;

            // Rename all classinfos
            var renameMemberClassInfos = from AssemblyDef.ClassInfo info in oldAssemblyDef.ClassInfos
                                         where MemberNameRequiresNamespaceUpgrade(info.FullName)
                                         select info;

            // For all matched types that need to be updated, update them
            foreach (var classInfo in renameMemberClassInfos)
            {
                // The query is deferred and filters on FullName. Each class is yielded before its
                // FullName changes here, so the rename does not affect which classes are picked.
                classInfo.AssemblyName = assemblyName;
                classInfo.FullName = UpdateMemberNamespace(classInfo.FullName, clrNamespace);
                if (classInfo.FullDisplayNameSpecified)
                {
                    classInfo.FullDisplayName = UpdateMemberNamespace(classInfo.FullDisplayName, clrNamespace);
                }
                if (classInfo.Fields != null)
                {
                    foreach (AssemblyDef.ClassFieldInfo field in classInfo.Fields)
                    {
                        UpgradeWebServiceSchemaClassMember(field, oldAssemblyDef.AssemblyName, clrNamespace);
                    }
                }

                if (classInfo.Properties != null)
                {
                    foreach (AssemblyDef.ClassPropertyInfo property in classInfo.Properties)
                    {
                        UpgradeWebServiceSchemaClassMember(property, oldAssemblyDef.AssemblyName, clrNamespace);
                    }
                }
            }

        }

        /// <summary>
        /// Builds a new assembly endpoint from the WSDL schemas and carries over choices from the
        /// old one: class aliases and entity flags, member aliases and include flags, and several
        /// assembly-level settings. It then swaps the endpoints in the rule app.
        /// </summary>
        private static void UpgradePreV45WebServiceAssemblyDef(RuleApplicationDef ruleApplicationDef, WebServiceDef webServiceDef, List<EmbeddedXmlSchema> schemas, AssemblyDef oldAssemblyDef)
        {
            var controller = new WebServiceDefController(webServiceDef);

            // can't use oldAssemblyDefController CreateWebServiceSchemaFromEmbeddedSchemas here since the input schemas are
            // the same and it will end up producing the same hash and therefore not create a new assembly the same name as the old.
            AssemblyDef newAssemblyDef = controller.CreateWebServiceSchemaForUpgrade(webServiceDef, schemas.ToArray());

            // The ClassInfo needs to fix up the include/exclude and alias flags from the legacy schema
            var matchedClassMemberDef = new Dictionary<string, List<AssemblyDef.ClassInfo>>();

            // New class infos are grouped by short Name. A name shared by several new classes
            // gives a list longer than one, and such names are not matched in the first pass.
            foreach (var newClassInfo in newAssemblyDef.ClassInfos.Cast<AssemblyDef.ClassInfo>())
            {
                List<AssemblyDef.ClassInfo> list;
                if (!matchedClassMemberDef.TryGetValue(newClassInfo.Name, out list))
                {
                    matchedClassMemberDef[newClassInfo.Name] = list = new List<AssemblyDef.ClassInfo>();
                }
                list.Add(newClassInfo);
            }

            var unmatchedOldClassInfos = new Dictionary<string, AssemblyDef.ClassInfo>();
            var matchedOldClassInfos = new Dictionary<AssemblyDef.ClassInfo, AssemblyDef.ClassInfo>();

            // do a first (shallow) pass to match all the entities
            foreach (AssemblyDef.ClassInfo entityOldClassInfo in oldAssemblyDef.ClassInfos.Cast<AssemblyDef.ClassInfo>().Where(classInfo => classInfo.IsEntity))
            {
                // We need to match these by name not Id since the Id might be different if this assembly was compiled from the same
                // schema.  (This can happen when different web services that share schemas are upgraded.)
                List<AssemblyDef.ClassInfo> classInfoList;
                // Only old entity classes take part here. A match needs exactly one new class with
                // the same Name; otherwise the old class waits in unmatchedOldClassInfos, keyed by
                // full name, for the member-type walk below.
                if (matchedClassMemberDef.TryGetValue(entityOldClassInfo.Name, out classInfoList) && classInfoList.Count == 1)
                {
                    AssemblyDef.ClassInfo entityNewClassInfo = classInfoList[0];
                    entityNewClassInfo.Alias = entityOldClassInfo.Alias;
                    entityNewClassInfo.IsEntity = entityOldClassInfo.IsEntity;
                    matchedOldClassInfos.Add(entityOldClassInfo, entityNewClassInfo);
                }
                else
                {
                    unmatchedOldClassInfos[entityOldClassInfo.FullName] = entityOldClassInfo;
                }
            }

            // Now that we have a set of entities to start with, we can recurse thru the entities, scanning 
            // fields / properties / etc for referenced entities and add those to the mapping.
            if (unmatchedOldClassInfos.Any())
            {
                // Old and new class infos are indexed by full name to resolve member types;
                // ToDictionary throws if two class infos share a full name. The matched keys are
                // copied with ToArray because the recursion adds entries to matchedOldClassInfos.
                var oldClassInfos = oldAssemblyDef.ClassInfos.Cast<AssemblyDef.ClassInfo>().ToDictionary(classInfo => classInfo.FullName);
                var newClassInfos = newAssemblyDef.ClassInfos.Cast<AssemblyDef.ClassInfo>().ToDictionary(classInfo => classInfo.FullName);
                var circularCheck = new HashSet<AssemblyDef.ClassInfo>();
                foreach (var oldClassDef in matchedOldClassInfos.Keys.ToArray())
                {
                    RecurseMatchUpgradedClassInfo(oldClassDef, matchedOldClassInfos, unmatchedOldClassInfos, oldClassInfos, newClassInfos, circularCheck);
                }
            }

            // All of the new fields and properties will be included by default, so we need to account for the excluded ones
            foreach (var pair in matchedOldClassInfos)
            {
                var oldClassInfo = pair.Key;
                var newClassInfo = pair.Value;
                // New members with no same-named old member are excluded, and matched members take
                // the old alias and include flag. For example, a new property Notes that the old
                // class lacked ends up with Include set to false.
                foreach (var fieldOrProperty in newClassInfo.Fields.Cast<AssemblyDef.StateBase>().Union(newClassInfo.Properties))
                {
                    var oldFieldOrProperty = oldClassInfo.GetFieldOrPropertyByMemberName(fieldOrProperty.Name);
                    if (oldFieldOrProperty == null)
                    {
                        fieldOrProperty.Include = false;
                    }
                    else
                    {
                        fieldOrProperty.Alias = oldFieldOrProperty.Alias;
                        fieldOrProperty.Include = oldFieldOrProperty.Include;
                    }
                }
            }

            // We also want to preserve all of these settings from the original assembly def
            newAssemblyDef.Name = oldAssemblyDef.Name;
            newAssemblyDef.BindEnumerationFieldsToValueLists = oldAssemblyDef.BindEnumerationFieldsToValueLists;
            newAssemblyDef.CreateConstraintsForEnumerationFields = oldAssemblyDef.CreateConstraintsForEnumerationFields;
            newAssemblyDef.AllowGetXmlWithDupInstances = oldAssemblyDef.AllowGetXmlWithDupInstances;
            newAssemblyDef.SerializerFullName = oldAssemblyDef.SerializerFullName;

            // we should consider this as a schema that was generated from the webservice, otherwise deleting the web service won't
            // get rid of it and it will take some fancy footwork to get rid of it properly.
            newAssemblyDef.OriginDefIDs.Add(webServiceDef.Guid);

            // Replace the existing symbol entries
            ruleApplicationDef.EndPoints.Remove(oldAssemblyDef);
            // The old endpoint is removed before the new one is added; the new one carries the old
            // Name, copied above.
            ruleApplicationDef.EndPoints.Add(newAssemblyDef);
        }

        /// <summary>
        /// Depth-first walk from a matched old class through its entity-typed fields and
        /// properties. Referenced old classes are matched to new ones through the member of the
        /// same name in the matched new class. circularCheck keeps each old class from being walked
        /// twice, which also stops cycles. For example, if old Order is matched and its Lines
        /// member points to an unmatched old Line, new Order's Lines points to new Line, so the two
        /// Line classes are matched and the walk continues into Line.
        /// </summary>
        private static void RecurseMatchUpgradedClassInfo(AssemblyDef.ClassInfo oldClassInfo, Dictionary<AssemblyDef.ClassInfo, AssemblyDef.ClassInfo> matchedOldClassInfos,
                Dictionary<string, AssemblyDef.ClassInfo> unmatchedOldClassInfos, Dictionary<string, AssemblyDef.ClassInfo> oldClassInfos,
                Dictionary<string, AssemblyDef.ClassInfo> newClassInfos, HashSet<AssemblyDef.ClassInfo> circularCheck)
        {
            if (circularCheck.Contains(oldClassInfo))
                return;

            circularCheck.Add(oldClassInfo);

            // Callers pass only classes already in matchedOldClassInfos; for any other class the
            // indexer would throw KeyNotFoundException.
            AssemblyDef.ClassInfo currentNewClassInfo = matchedOldClassInfos[oldClassInfo];
            foreach (AssemblyDef.StateBase entityMemberDef in oldClassInfo.Fields.Cast<AssemblyDef.StateBase>().Union(oldClassInfo.Properties).Where(member => member.IsDataEntityType))
            {
                // For collections the element type name is the key; otherwise it is the member's
                // full type name.
                string key = entityMemberDef.IsCollectionType() ? entityMemberDef.CollectionMemberTypeName : entityMemberDef.FullTypeName;

                AssemblyDef.ClassInfo nextOldClassInfo;
                if (unmatchedOldClassInfos.TryGetValue(key, out nextOldClassInfo))
                {
                    // corresponding member from new class
                    var correspondingNewMemberDef = currentNewClassInfo.GetFieldOrPropertyByMemberName(entityMemberDef.Name);
                    if (correspondingNewMemberDef != null)
                    {
                        AssemblyDef.ClassInfo nextNewClassInfo;
                        string nextNewClassMapKey = correspondingNewMemberDef.IsCollectionType()
                                ? correspondingNewMemberDef.CollectionMemberTypeName
                                : correspondingNewMemberDef.FullTypeName;

                        if (newClassInfos.TryGetValue(nextNewClassMapKey, out nextNewClassInfo))
                        {
                            nextNewClassInfo.Alias = nextOldClassInfo.Alias;
                            nextNewClassInfo.IsEntity = nextOldClassInfo.IsEntity;
                            matchedOldClassInfos[nextOldClassInfo] = nextNewClassInfo;
                            unmatchedOldClassInfos.Remove(key);
                        }
                    }
                }
                else
                {
                    // A referenced class that is not waiting to be matched is looked up among all
                    // old classes, and it is walked into only if it is already matched.
                    oldClassInfos.TryGetValue(key, out nextOldClassInfo);
                }
                if (nextOldClassInfo != null && matchedOldClassInfos.ContainsKey(nextOldClassInfo))
                {
                    RecurseMatchUpgradedClassInfo(nextOldClassInfo, matchedOldClassInfos, unmatchedOldClassInfos, oldClassInfos, newClassInfos, circularCheck);
                }
            }
        }

        private static string UpdateMemberNamespace(string oldFQName, string newNamespace)
        {
            // The name must contain a dot, or Substring(-1) throws. For example,
            // "IxbeLix.Common.Xml.Proxy.Order" with "N" gives "N.Order".
            return newNamespace + oldFQName.Substring(oldFQName.LastIndexOf('.'));
        }

        /// <summary>
        /// This is an ordinal prefix test without a trailing dot, so any full name that begins with
        /// either prefix text qualifies.
        /// </summary>
        private static bool MemberNameRequiresNamespaceUpgrade(string memberName)
        {
            return memberName.StartsWith("IxbeLix.Common.Xml.Proxy", StringComparison.Ordinal) ||
                   memberName.StartsWith("IxbeLix.Web.Services.Proxies", StringComparison.Ordinal);
        }

        /// <summary>
        /// Moves a member's type and display type into clrNamespace, with the new assembly name,
        /// when the type comes from the proxy namespaces. The collection element type is checked on
        /// its own, so it can move even when the member type itself does not.
        /// </summary>
        private static void UpgradeWebServiceSchemaClassMember(AssemblyDef.InfoWithTypeBase info, string assemblyName, string clrNamespace)
        {
            if (MemberNameRequiresNamespaceUpgrade(info.FullTypeName))
            {
                info.AssemblyName = assemblyName;
                info.FullTypeName = UpdateMemberNamespace(info.FullTypeName, clrNamespace);
                if (info.FullDisplayTypeNameSpecified)
                {
                    info.FullDisplayTypeName = UpdateMemberNamespace(info.FullDisplayTypeName, clrNamespace);
                }
            }
            if (info.CollectionMemberTypeName != null
                && MemberNameRequiresNamespaceUpgrade(info.CollectionMemberTypeName))
            {
                info.CollectionMemberTypeName = UpdateMemberNamespace(info.CollectionMemberTypeName, clrNamespace);
            }
        }

        /// <summary>
        /// Maps the old halt setting onto RuntimeErrorHandlingPolicy. For incoming versions below
        /// 70 the policy is set to ContinueWithNextRule without reading the XML. Otherwise the
        /// first HaltAfterRuntimeError element decides: exactly "true" gives Halt, and any other
        /// text gives ContinueWithNextRuleSet. With no such element the policy is left as it is.
        /// </summary>
        public static void UpgradeHaltOnErrorToRuntimeErrorPolicy(
            int incomingVersion, 
            RuleApplicationDef incoming, 
            string xml
        )
        {
            XDocument xDoc = XDocument.Load(
                    new StringReader(xml),
                    LoadOptions.PreserveWhitespace
                );
            
            // Prior to Pluto, `RuntimeErrorHandlingPolicy` was not an entity
            // on `RuleApplicationDef`. Setting it without upgrading will
            // produce a corrupt ruleapp that cannot be properly loaded into the
            // new schema.
            if (incomingVersion < 70) {
                incoming.RuntimeErrorHandlingPolicy = RuntimeErrorHandlingPolicy.ContinueWithNextRule;
                return;
            }
            
            XName haltOnErrorNodeName = XName.Get(
                "HaltAfterRuntimeError",
                "http://www.ixbelix.com/XmlSchema/Schema"
            );
            
            XElement haltOnError =
                xDoc.Descendants(haltOnErrorNodeName).FirstOrDefault();

            if (haltOnError != null) {
                if (haltOnError.Value == "true") {
                    incoming.RuntimeErrorHandlingPolicy = RuntimeErrorHandlingPolicy.Halt;
                    return;
                }
                incoming.RuntimeErrorHandlingPolicy = RuntimeErrorHandlingPolicy.ContinueWithNextRuleSet;
            }
        }

        /// <summary>
        /// Turns compatibility mode on for each DecisionTableDef that AsEnumerable(true) yields
        /// over the rule app.
        /// </summary>
        public static void UpgradeDecisionTableCompatibilityMode(RuleApplicationDef ruleAppDef)
        {
            foreach (DecisionTableDef table in ruleAppDef.AsEnumerable(true).OfType<DecisionTableDef>())
            {
                table.UseCompatibilityMode = true;
            }
        }
    }
}
