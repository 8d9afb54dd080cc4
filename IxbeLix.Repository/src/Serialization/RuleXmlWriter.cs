/*
 * Converts repository definition objects into XML elements in one target namespace, through the
 * System.Xml.XmlWriter held in _writer. These objects include data source settings (XPath query,
 * XML document, table, SQL query and list settings) and rule elements (rule sets, folders and
 * versions). Most single-object writers follow the same order: handle a null object, check the
 * runtime type, and open the element with its type name. They then write the shared base
 * attributes plus their own attributes, then the shared base elements and their own child elements
 * in a fixed sequence, and finally close the element. Polymorphic rule elements go through
 * Write_RuleElementDef, which picks a writer by exact runtime type. Collections become a wrapper
 * element with one child per item in index order, and enum values become element text through
 * switch methods that throw on any value they do not map. Warning 1591 (missing XML comment on a
 * visible member) is switched off for this code and restored after it.
 */
#pragma warning disable 1591

namespace IxbeLix.Repository.Serialization {
    internal sealed partial class RuleXmlWriter {
        /// <summary>
        /// Namespace of every child element and type name these writers emit; the ns parameter is
        /// used only for each call's own outer element and by the collection writers for their
        /// wrapper and items.
        /// </summary>
        private const string Ns = @"http://www.ixbelix.com/XmlSchema/Schema";
        /// <summary>
        /// Namespace of the XML Schema instance attributes, such as xsi:type and xsi:nil.
        /// </summary>
        private const string XsiNs = @"http://www.w3.org/2001/XMLSchema-instance";
        /// <summary>
        /// The collection writers call WriteStartElement and WriteEndElement on this writer
        /// directly, so each start must be matched by an end around the items written between them.
        /// </summary>
        private readonly global::System.Xml.XmlWriter _writer;
        private readonly global::System.Collections.Generic.HashSet<object> _objectsInUse;
        /// <summary>
        /// Writes XPathQuerySettings: shared base part, optional RequiresOverride, the exception
        /// value, version and override block, an optional list of plain string parameters, then
        /// DataElementName and QueryText, always in this order.
        /// </summary>
        private void Write_XPathQuerySettings(string n, string ns, global::IxbeLix.Repository.XPathQuerySettings o, bool isNullable, bool needType) {
            // Nothing below touches o until this returns false; what a null o produces is left to
            // this helper and isNullable.
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            // Without needType, only an instance of exactly XPathQuerySettings passes; a derived
            // instance throws here rather than being written with this type's fields alone.
            if (((!(needType) 
                        && !((o.GetType() == typeof(global::IxbeLix.Repository.XPathQuerySettings)))))) {
                throw CreateUnknownTypeException(o);
            }
            // needType is passed on with this type's name, so a caller that has already dispatched
            // on the runtime type, and passes true, gets the type name handled here.
            WriteXsiTypeStartElement(n, ns, o, needType, "XPathQuerySettings", Ns);
            // The shared base part is split into an attribute call and an element call so that a
            // type's own attributes can be written between them, as SqlQueryParmDef, TableSettings
            // and ListItemDef do.
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            // When RequiresOverrideSpecified is false the element is left out entirely rather than
            // written as false; XmlConvert renders the bool as "true" or "false".
            if ((o.RequiresOverrideSpecified)) {
                WriteElementStringRaw("RequiresOverride", Ns, global::System.Xml.XmlConvert.ToString(o.RequiresOverride));
            }
            // Sits after RequiresOverride and before the type's own fields, the same position used
            // by every settings writer here.
            Write_RuleExceptionValueVersionsAndOverrides(o);
            // A null list writes no Parameters element, while an empty list writes an empty
            // wrapper; a list of two entries gives a Parameters element holding two "string"
            // children in list order.
            global::System.Collections.Specialized.StringCollection parameters = o.Parameters;
            if ((((object)(parameters)) != null)) {
                WriteStartElement("Parameters", Ns, ((object)(null)), false);
                int parametersCount = parameters.Count;
                // Count is read once before the loop, so the number of children equals the size
                // seen on entry.
                for (int i = 0; (i < parametersCount); i = (i + 1)) {
                    WriteNullableStringLiteral(@"string", Ns, parameters[i]);
                }
                WriteEndElement();
            }
            // DataElementName and QueryText have no Specified flag and are written on every call,
            // after the parameter list.
            WriteElementString("DataElementName", Ns, o.DataElementName);
            WriteElementString("QueryText", Ns, o.QueryText);
            // Closes the element opened by WriteXsiTypeStartElement, after its last child.
            WriteEndElement(o);
        }
        /// <summary>
        /// Writes XmlDocumentSettings. Besides the shared part, the three cache and preload flags,
        /// the endpoint path and the inline XML each appear only when their Specified flag is set,
        /// while SourceType is always written.
        /// </summary>
        private void Write_XmlDocumentSettings(string n, string ns, global::IxbeLix.Repository.XmlDocumentSettings o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            if (((!(needType) 
                        && !((o.GetType() == typeof(global::IxbeLix.Repository.XmlDocumentSettings)))))) {
                throw CreateUnknownTypeException(o);
            }
            WriteXsiTypeStartElement(n, ns, o, needType, "XmlDocumentSettings", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            if ((o.RequiresOverrideSpecified)) {
                WriteElementStringRaw("RequiresOverride", Ns, global::System.Xml.XmlConvert.ToString(o.RequiresOverride));
            }
            Write_RuleExceptionValueVersionsAndOverrides(o);
            // Each boolean option is written independently, so any mix of the three may appear, in
            // the fixed order PreLoadXmlDocument, CacheXmlDocument, CacheLookupResults.
            if ((o.PreLoadXmlDocumentSpecified)) {
                WriteElementStringRaw("PreLoadXmlDocument", Ns, global::System.Xml.XmlConvert.ToString(o.PreLoadXmlDocument));
            }
            if ((o.CacheXmlDocumentSpecified)) {
                WriteElementStringRaw("CacheXmlDocument", Ns, global::System.Xml.XmlConvert.ToString(o.CacheXmlDocument));
            }
            if ((o.CacheLookupResultsSpecified)) {
                WriteElementStringRaw("CacheLookupResults", Ns, global::System.Xml.XmlConvert.ToString(o.CacheLookupResults));
            }
            if ((o.SourceLocationXmlDocumentPathEndpointSpecified)) {
                WriteElementString("SourceLocationXmlDocumentPathEndpoint", Ns, o.SourceLocationXmlDocumentPathEndpoint);
            }
            // SourceType is mandatory: a value outside Linked and Inline makes
            // GetXmlDocumentSourceType throw after the start element and earlier children are
            // already written.
            WriteElementString("SourceType", Ns, GetXmlDocumentSourceType(o.SourceType));
            if ((o.InlineXmlSpecified)) {
                WriteElementString("InlineXml", Ns, o.InlineXml);
            }
            WriteEndElement(o);
        }
        /// <summary>
        /// Maps the enum to element text by member name. A value cast from 5, for example, matches
        /// no case and throws with "5" as its value text, formatted with the invariant culture.
        /// </summary>
        private string GetXmlDocumentSourceType(global::IxbeLix.Repository.XmlDocumentSourceType v) {
            switch (v) {
                case global::IxbeLix.Repository.XmlDocumentSourceType.Linked:
                return "Linked";
                case global::IxbeLix.Repository.XmlDocumentSourceType.Inline:
                return "Inline";
                default:
                throw CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.XmlDocumentSourceType");
            }
        }
        /// <summary>
        /// Writes one SQL query parameter. Its DataType goes out as an attribute, converted by
        /// Write_DataType, and its direction element appears only when
        /// SQLQueryParameterDirectionSpecified is set.
        /// </summary>
        private void Write_SqlQueryParmDef(string n, string ns, global::IxbeLix.Repository.SqlQueryParmDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            if (((!(needType) 
                        && !((o.GetType() == typeof(global::IxbeLix.Repository.SqlQueryParmDef)))))) {
                throw CreateUnknownTypeException(o);
            }
            WriteXsiTypeStartElement(n, ns, o, needType, "SqlQueryParmDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            // Own attributes go here, after the base attributes and before
            // Write_RuleRepositoryDefBase_XmlElements begins child content, because an XmlWriter
            // rejects an attribute once element content has started; the empty namespace keeps the
            // attribute unqualified.
            WriteAttribute("DataType", "", Write_DataType(o.DataType));
            Write_RuleRepositoryDefBase_XmlElements(o);
            if ((o.SQLQueryParameterDirectionSpecified)) {
                WriteElementString("SQLQueryParameterDirection", Ns, GetParameterDirection(o.SQLQueryParameterDirection));
            }
            WriteEndElement(o);
        }
        /// <summary>
        /// Each of the four directions maps to its own name; any other value throws with its
        /// numeric value as text.
        /// </summary>
        private string GetParameterDirection(global::IxbeLix.Repository.SqlQueryParmDef.ParameterDirection v) {
            switch (v) {
                case global::IxbeLix.Repository.SqlQueryParmDef.ParameterDirection.Input:
                return "Input";
                case global::IxbeLix.Repository.SqlQueryParmDef.ParameterDirection.InputOutput:
                return "InputOutput";
                case global::IxbeLix.Repository.SqlQueryParmDef.ParameterDirection.Output:
                return "Output";
                case global::IxbeLix.Repository.SqlQueryParmDef.ParameterDirection.ReturnValue:
                return "ReturnValue";
                default:
                throw CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.SqlQueryParmDef.ParameterDirection");
            }
        }
        /// <summary>
        /// Writes TableSettings: the shared part with SourceTableName as an extra attribute,
        /// optional RequiresOverride and CacheDuration, the inline data set, then
        /// DatabaseEndPointName, Filter and TableSourceType, which are always written.
        /// </summary>
        private void Write_TableSettings(string n, string ns, global::IxbeLix.Repository.TableSettings o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            if (((!(needType) 
                        && !((o.GetType() == typeof(global::IxbeLix.Repository.TableSettings)))))) {
                throw CreateUnknownTypeException(o);
            }
            WriteXsiTypeStartElement(n, ns, o, needType, "TableSettings", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            // Written between the base attribute and base element calls so that every attribute
            // precedes the first child element.
            WriteAttribute("SourceTableName", "", o.SourceTableName);
            Write_RuleRepositoryDefBase_XmlElements(o);
            if ((o.RequiresOverrideSpecified)) {
                WriteElementStringRaw("RequiresOverride", Ns, global::System.Xml.XmlConvert.ToString(o.RequiresOverride));
            }
            Write_RuleExceptionValueVersionsAndOverrides(o);
            // Unlike SqlQuerySettings, which always writes CacheDuration, this writer emits it
            // only when CacheDurationSpecified is set.
            if ((o.CacheDurationSpecified)) {
                WriteElementStringRaw("CacheDuration", Ns, global::System.Xml.XmlConvert.ToString(o.CacheDuration));
            }
            // The inline data set is handed to WriteSerializable under the InlineDataSet name in
            // Ns, after CacheDuration and before the endpoint name.
            WriteSerializable(o.InlineDataSet, "InlineDataSet", Ns, false, true);
            WriteElementString("DatabaseEndPointName", Ns, o.DatabaseEndPointName);
            WriteElementString("Filter", Ns, o.Filter);
            // The source type comes last; a value GetTableSourceType does not map throws here.
            WriteElementString("TableSourceType", Ns, GetTableSourceType(o.TableSourceType));
            WriteEndElement(o);
        }
        /// <summary>
        /// Only LinkedTable and Inline have text; every other value throws.
        /// </summary>
        private string GetTableSourceType(global::IxbeLix.Repository.TableSourceType v) {
            switch (v) {
                case global::IxbeLix.Repository.TableSourceType.LinkedTable:
                return "LinkedTable";
                case global::IxbeLix.Repository.TableSourceType.Inline:
                return "Inline";
                default:
                throw CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.TableSourceType");
            }
        }
        /// <summary>
        /// Supplies the SqlQuerySource element of SqlQuerySettings; DatabaseEndPoint and
        /// InlineTable are the two values it accepts.
        /// </summary>
        private string GetSqlQuerySource(global::IxbeLix.Repository.SqlQuerySource v) {
            switch (v) {
                case global::IxbeLix.Repository.SqlQuerySource.DatabaseEndPoint:
                return "DatabaseEndPoint";
                case global::IxbeLix.Repository.SqlQuerySource.InlineTable:
                return "InlineTable";
                default:
                throw CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.SqlQuerySource");
            }
        }
        /// <summary>
        /// Five return kinds map to their names and fill the CommandReturnType element of
        /// SqlQuerySettings; any other value throws.
        /// </summary>
        private string GetCommandReturnType(global::IxbeLix.Repository.CommandReturnType v) {
            switch (v) {
                case global::IxbeLix.Repository.CommandReturnType.None:
                return "None";
                case global::IxbeLix.Repository.CommandReturnType.Identity:
                return "Identity";
                case global::IxbeLix.Repository.CommandReturnType.NumModifiedRows:
                return "NumModifiedRows";
                case global::IxbeLix.Repository.CommandReturnType.Value:
                return "Value";
                case global::IxbeLix.Repository.CommandReturnType.Rows:
                return "Rows";
                default:
                throw CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.CommandReturnType");
            }
        }
        /// <summary>
        /// Three command kinds map to their names for the CommandType element; any other value
        /// throws.
        /// </summary>
        private string GetCommandType(global::IxbeLix.Repository.CommandType v) {
            switch (v) {
                case global::IxbeLix.Repository.CommandType.Execute:
                return "Execute";
                case global::IxbeLix.Repository.CommandType.Select:
                return "Select";
                case global::IxbeLix.Repository.CommandType.SelectValue:
                return "SelectValue";
                default:
                throw CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.CommandType");
            }
        }
        /// <summary>
        /// Writes SqlQuerySettings: shared part, optional RequiresOverride, the exception value
        /// block, an optional list of parameter definitions, then seven elements that are always
        /// written in a fixed order.
        /// </summary>
        private void Write_SqlQuerySettings(string n, string ns, global::IxbeLix.Repository.SqlQuerySettings o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            if (((!(needType) 
                        && !((o.GetType() == typeof(global::IxbeLix.Repository.SqlQuerySettings)))))) {
                throw CreateUnknownTypeException(o);
            }
            WriteXsiTypeStartElement(n, ns, o, needType, "SqlQuerySettings", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            if ((o.RequiresOverrideSpecified)) {
                WriteElementStringRaw("RequiresOverride", Ns, global::System.Xml.XmlConvert.ToString(o.RequiresOverride));
            }
            Write_RuleExceptionValueVersionsAndOverrides(o);
            // A null collection writes no Parameters wrapper, and an empty one writes an empty
            // wrapper.
            global::IxbeLix.Repository.SqlQueryParmDefCollection parameters = o.Parameters;
            if ((((object)(parameters)) != null)) {
                WriteStartElement("Parameters", Ns, ((object)(null)), false);
                int parametersCount = parameters.Count;
                for (int i = 0; (i < parametersCount); i = (i + 1)) {
                    // Each item is written with isNullable true and needType false, so a null item
                    // goes to the null handling and an item of a class derived from
                    // SqlQueryParmDef throws.
                    Write_SqlQueryParmDef("SqlQueryParmDef", Ns, parameters[i], true, false);
                }
                WriteEndElement();
            }
            // From here on every element is unconditional, and each enum passes through its Get
            // method, which throws on an unmapped value.
            WriteElementString("CommandType", Ns, GetCommandType(o.CommandType));
            WriteElementString("CommandReturnType", Ns, GetCommandReturnType(o.CommandReturnType));
            WriteElementString("DatabaseEndPointName", Ns, o.DatabaseEndPointName);
            WriteElementString("SqlQuerySource", Ns, GetSqlQuerySource(o.SqlQuerySource));
            WriteElementString("QueryText", Ns, o.QueryText);
            // CacheDuration is always written here, with no Specified check.
            WriteElementStringRaw("CacheDuration", Ns, global::System.Xml.XmlConvert.ToString(o.CacheDuration));
            // ReturnDataType is a child element here, whereas SqlQueryParmDef sends its DataType
            // through the same Write_DataType into an attribute.
            WriteElementString("ReturnDataType", Ns, Write_DataType(o.ReturnDataType));
            WriteEndElement(o);
        }
        /// <summary>
        /// Writes ListSettings: shared part, optional RequiresOverride, the exception value block,
        /// optional inline items, then the source type, three query names and SourceListGuid, all
        /// of which are always written.
        /// </summary>
        private void Write_ListSettings(string n, string ns, global::IxbeLix.Repository.ListSettings o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            if (((!(needType) 
                        && !((o.GetType() == typeof(global::IxbeLix.Repository.ListSettings)))))) {
                throw CreateUnknownTypeException(o);
            }
            WriteXsiTypeStartElement(n, ns, o, needType, "ListSettings", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            if ((o.RequiresOverrideSpecified)) {
                WriteElementStringRaw("RequiresOverride", Ns, global::System.Xml.XmlConvert.ToString(o.RequiresOverride));
            }
            Write_RuleExceptionValueVersionsAndOverrides(o);
            // As with the other wrapped lists, null omits InlineListItems and an empty list writes
            // an empty wrapper.
            global::IxbeLix.Repository.ListItemDefCollection inlineListItems = o.InlineListItems;
            if ((((object)(inlineListItems)) != null)) {
                WriteStartElement("InlineListItems", Ns, ((object)(null)), false);
                int inlineListItemsCount = inlineListItems.Count;
                for (int i = 0; (i < inlineListItemsCount); i = (i + 1)) {
                    // Items are written with isNullable true and needType false, so each one must
                    // be exactly a ListItemDef.
                    Write_ListItemDef("ListItemDef", Ns, inlineListItems[i], true, false);
                }
                WriteEndElement();
            }
            // GetListSourceType has text only for Inline, so any other ListSourceType value throws
            // at this point.
            WriteElementString("ListSourceType", Ns, GetListSourceType(o.ListSourceType));
            WriteElementString("SqlQueryName", Ns, o.SqlQueryName);
            WriteElementString("SqlQueryValueColumnName", Ns, o.SqlQueryValueColumnName);
            WriteElementString("SqlQueryDisplayNameColumnName", Ns, o.SqlQueryDisplayNameColumnName);
            // Always written, as the text form XmlConvert gives a Guid.
            WriteElementStringRaw("SourceListGuid", Ns, global::System.Xml.XmlConvert.ToString(o.SourceListGuid));
            WriteEndElement(o);
        }
        private string GetListSourceType(global::IxbeLix.Repository.ListSourceType v) {
            switch (v) {
                case global::IxbeLix.Repository.ListSourceType.Inline:
                return "Inline";
                // Inline is the only case; every other value, named or not, lands here.
                default:
                throw CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.ListSourceType");
            }
        }
        /// <summary>
        /// Writes a single list item, which carries its data only in attributes; after the base
        /// elements it adds no child of its own.
        /// </summary>
        private void Write_ListItemDef(string n, string ns, global::IxbeLix.Repository.ListItemDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            if (((!(needType) 
                        && !((o.GetType() == typeof(global::IxbeLix.Repository.ListItemDef)))))) {
                throw CreateUnknownTypeException(o);
            }
            WriteXsiTypeStartElement(n, ns, o, needType, "ListItemDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            // Value, DisplayName and SortKey sit between the two base helper calls so that all
            // attributes precede any child element.
            WriteAttribute("Value", "", o.Value);
            WriteAttribute("DisplayName", "", o.DisplayName);
            WriteAttribute("SortKey", "", o.SortKey);
            Write_RuleRepositoryDefBase_XmlElements(o);
            WriteEndElement(o);
        }
        /// <summary>
        /// Writes any supported rule element by finding the writer for its exact runtime type and
        /// calling it with needType true. Called with needType true, it returns after the null
        /// check without writing anything.
        /// </summary>
        public void Write_RuleElementDef(string n, string ns, global::IxbeLix.Repository.RuleElements.RuleElementDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            if (needType) {
                return ;
            }
            // Each test compares types with ==, not with is, so the order of the tests never
            // decides which writer wins; an instance of a class derived from a listed type matches
            // none of them.
            global::System.Type t = o.GetType();
            // isNullable is passed on unchanged and needType becomes true; Write_RuleSetFolderDef
            // and Write_RuleSetDef skip their exact-type check when needType is true.
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.RuleSetFolderDef))) {
                Write_RuleSetFolderDef(n, ns, ((global::IxbeLix.Repository.RuleElements.RuleSetFolderDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.RuleSetDef))) {
                Write_RuleSetDef(n, ns, ((global::IxbeLix.Repository.RuleElements.RuleSetDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.RuleFlowDef))) {
                Write_RuleFlowDef(n, ns, ((global::IxbeLix.Repository.RuleElements.RuleFlowDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.TemplateValueDef))) {
                Write_TemplateValueDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.TemplateValueDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.LanguageRuleDef))) {
                Write_LanguageRuleDef(n, ns, ((global::IxbeLix.Repository.RuleElements.LanguageRuleDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.DecisionTables.DecisionTableDef))) {
                Write_DecisionTableDef(n, ns, ((global::IxbeLix.Repository.DecisionTables.DecisionTableDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.SimpleRuleDef))) {
                Write_SimpleRuleDef(n, ns, ((global::IxbeLix.Repository.RuleElements.SimpleRuleDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.WhileRuleDef))) {
                Write_WhileRuleDef(n, ns, ((global::IxbeLix.Repository.RuleElements.WhileRuleDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExclusiveRuleDefaultRootDef))) {
                Write_ExclusiveRuleDefaultRootDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExclusiveRuleDefaultRootDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExclusiveRuleDef))) {
                Write_ExclusiveRuleDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExclusiveRuleDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.RuleActionDef))) {
                Write_RuleActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.RuleActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.RuleSetParameterDef))) {
                Write_RuleSetParameterDef(n, ns, ((global::IxbeLix.Repository.RuleElements.RuleSetParameterDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ForEachActionDef))) {
                Write_ForEachActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ForEachActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.MapDataActionDef))) {
                Write_MapDataActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.MapDataActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExecuteMemberRuleSetActionDef))) {
                Write_ExecuteMemberRuleSetActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExecuteMemberRuleSetActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.DeactivateCategoryActionDef))) {
                Write_DeactivateCategoryActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.DeactivateCategoryActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ActivateCategoryActionDef))) {
                Write_ActivateCategoryActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ActivateCategoryActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.DeactivateRuleSetActionDef))) {
                Write_DeactivateRuleSetActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.DeactivateRuleSetActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ActivateRuleSetActionDef))) {
                Write_ActivateRuleSetActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ActivateRuleSetActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.HaltRuleSetActionDef))) {
                Write_HaltRuleSetActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.HaltRuleSetActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.CopyCollectionActionDef))) {
                Write_CopyCollectionActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.CopyCollectionActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.SortCollectionActionDef))) {
                Write_SortCollectionActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.SortCollectionActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.SetValueActionDef))) {
                Write_SetValueActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.SetValueActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.SetFieldInvalidActionDef))) {
                Write_SetFieldInvalidActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.SetFieldInvalidActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.SendMailActionDef))) {
                Write_SendMailActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.SendMailActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.RemoveCollectionMemberActionDef))) {
                Write_RemoveCollectionMemberActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.RemoveCollectionMemberActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.FireNotificationActionDef))) {
                Write_FireNotificationActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.FireNotificationActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExecuteJavaScriptFunctionActionDef))) {
                Write_ExecuteJavaScriptFunctionActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExecuteJavaScriptFunctionActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExecuteMethodActionDef))) {
                Write_ExecuteMethodActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExecuteMethodActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.RefreshFieldsActionDef))) {
                Write_RefreshFieldsActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.RefreshFieldsActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.FireEventActionDef))) {
                Write_FireEventActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.FireEventActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExecuteWorkflowActionDef))) {
                Write_ExecuteWorkflowActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExecuteWorkflowActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExecuteRestServiceActionDef))) {
                Write_ExecuteRestServiceActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExecuteRestServiceActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExecuteWebServiceOperationActionDef))) {
                Write_ExecuteWebServiceOperationActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExecuteWebServiceOperationActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExecuteXPathQueryActionDef))) {
                Write_ExecuteXPathQueryActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExecuteXPathQueryActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionDef))) {
                Write_ExecuteSqlQueryActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExecuteActionDef))) {
                Write_ExecuteActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExecuteActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.DeclareVariableActionDef))) {
                Write_DeclareVariableActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.DeclareVariableActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.CopyEntityActionDef))) {
                Write_CopyEntityActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.CopyEntityActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ClearCollectionActionDef))) {
                Write_ClearCollectionActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ClearCollectionActionDef)(o)), isNullable, true);
                return ;
            }
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.AddCollectionMemberActionDef))) {
                Write_AddCollectionMemberActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.AddCollectionMemberActionDef)(o)), isNullable, true);
                return ;
            }
            // ExecuteDecisionActionDef is the one type in this list whose writer name differs from
            // its type name: it goes to Write_HybridExecuteDecisionActionDef.
            if ((t == typeof(global::IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef))) {
                Write_HybridExecuteDecisionActionDef(n, ns, ((global::IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef)(o)), isNullable, true);
                return ;
            }
            // Reached only when the runtime type equals none of the listed classes, for example a
            // further subclass of RuleSetDef.
            throw CreateUnknownTypeException(o);
        }
        /// <summary>
        /// Writes a rule set: the shared part and versions, optional parameters, optional
        /// DefaultActivation, both modes, the rules, the context version settings and an optional
        /// vocabulary.
        /// </summary>
        private void Write_RuleSetDef(string n, string ns, global::IxbeLix.Repository.RuleElements.RuleSetDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            // With needType false, a RuleFlowDef is redirected to Write_RuleFlowDef with needType
            // true, an exact RuleSetDef falls through, and any other derived type throws.
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::IxbeLix.Repository.RuleElements.RuleSetDef))) {
                    if ((t == typeof(global::IxbeLix.Repository.RuleElements.RuleFlowDef))) {
                        Write_RuleFlowDef(n, ns, ((global::IxbeLix.Repository.RuleElements.RuleFlowDef)(o)), isNullable, true);
                        return ;
                    }
                    else {
                        throw CreateUnknownTypeException(o);
                    }
                }
            }
            // At this point needType is either true, or false with o exactly a RuleSetDef.
            WriteXsiTypeStartElement(n, ns, o, needType, "RuleSetDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            // Parameters, DefaultActivation and Vocabulary each sit behind a Specified flag;
            // FireMode, RunMode, Rules and the context version settings are always written.
            if ((o.ParametersSpecified)) {
                Write_RuleSetParameterDefCollection("Parameters", Ns, o.Parameters);
            }
            if ((o.DefaultActivationSpecified)) {
                WriteElementStringRaw("DefaultActivation", Ns, global::System.Xml.XmlConvert.ToString(o.DefaultActivation));
            }
            // FireMode precedes RunMode, and both throw on a value outside their switch.
            WriteElementString("FireMode", Ns, GetRuleSetFireMode(o.FireMode));
            WriteElementString("RunMode", Ns, GetRuleSetRunMode(o.RunMode));
            // Write_RuleElementDefCollection reads Count with no null check, so o.Rules must not
            // be null here.
            Write_RuleElementDefCollection("Rules", Ns, o.Rules);
            Write_ContextVersionSettings(o);
            if ((o.VocabularySpecified)) {
                // Written last before the close, after the context version settings, with
                // isNullable and needType both false.
                Write_VocabularyDef("Vocabulary", Ns, o.Vocabulary, false, false);
            }
            WriteEndElement(o);
        }
        /// <summary>
        /// Always writes the wrapper named name in ns, even for an empty collection, and inside it
        /// each rule as a RuleElementDef element, sent through the exact-type dispatch with
        /// needType false.
        /// </summary>
        private void Write_RuleElementDefCollection(string name, string ns, global::IxbeLix.Repository.RuleElements.RuleElementDefCollection rules) {
            _writer.WriteStartElement(name, ns);
            // A null collection fails here, since Count is read before any element content.
            int c = rules.Count;
            for (int i = 0; (i < c); i = (i + 1)) {
                Write_RuleElementDef("RuleElementDef", ns, rules[i], true, false);
            }
            _writer.WriteEndElement();
        }
        /// <summary>
        /// Writes the items alone, inside the wrapper element the caller has written: the items of
        /// a rule set collection as RuleSetDefBase, as Write_RuleSetDefBaseCollection does, others
        /// as RuleElementDef.
        /// </summary>
        internal void Write_RuleElementDefCollectionItems(global::IxbeLix.Repository.RuleElements.RuleElementDefCollection rules) {
            // The as cast yields null when the collection is not a RuleSetDefBaseCollection, and
            // that one result decides the branch for every item; ruleSets[i] uses that
            // collection's own typed indexer.
            var ruleSets = rules as global::IxbeLix.Repository.RuleElements.RuleSetDefBaseCollection;
            // Count is re-read on each pass here, unlike the other collection loops, which read it
            // once before starting.
            for (int i = 0; (i < rules.Count); i = (i + 1)) {
                if (ruleSets != null)
                    Write_RuleSetDefBase("RuleSetDefBase", Ns, ruleSets[i], true, false);
                else
                    Write_RuleElementDef("RuleElementDef", Ns, rules[i], true, false);
            }
        }
        /// <summary>
        /// Same wrapper shape as Write_RuleElementDefCollection, but each item goes through
        /// Write_RuleSetDefBase as a RuleSetDefBase element, with isNullable true and needType
        /// false.
        /// </summary>
        private void Write_RuleSetDefBaseCollection(string name, string ns, global::IxbeLix.Repository.RuleElements.RuleSetDefBaseCollection ruleSets) {
            _writer.WriteStartElement(name, ns);
            int c = ruleSets.Count;
            for (int i = 0; (i < c); i = (i + 1)) {
                Write_RuleSetDefBase("RuleSetDefBase", ns, ruleSets[i], true, false);
            }
            _writer.WriteEndElement();
        }
        /// <summary>
        /// RuleSetDef calls this when ParametersSpecified is set; each parameter goes to
        /// Write_RuleSetParameterDef in index order, with isNullable true and needType false.
        /// </summary>
        private void Write_RuleSetParameterDefCollection(string name, string ns, global::IxbeLix.Repository.RuleElements.RuleSetParameterDefCollection parameters) {
            _writer.WriteStartElement(name, ns);
            int c = parameters.Count;
            for (int i = 0; (i < c); i = (i + 1)) {
                Write_RuleSetParameterDef("RuleSetParameterDef", ns, parameters[i], true, false);
            }
            _writer.WriteEndElement();
        }
        /// <summary>
        /// Same wrapper pattern for simple rules: each item is written as a SimpleRuleDef element
        /// through Write_SimpleRuleDef, with needType false.
        /// </summary>
        private void Write_SimpleRuleDefCollection(string name, string ns, global::IxbeLix.Repository.RuleElements.SimpleRuleDefCollection simpleRules) {
            _writer.WriteStartElement(name, ns);
            int c = simpleRules.Count;
            for (int i = 0; (i < c); i = (i + 1)) {
                Write_SimpleRuleDef("SimpleRuleDef", ns, simpleRules[i], true, false);
            }
            _writer.WriteEndElement();
        }
        /// <summary>
        /// Writes one version entry: the shared part, both dates through FromDateTime, the Active
        /// flag, the versioned rule element, IsDefault and the two date formulas. None of these has
        /// a Specified flag.
        /// </summary>
        private void Write_RuleElementVersion(string n, string ns, global::IxbeLix.Repository.RuleElements.RuleElementVersion o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            if (((!(needType) 
                        && !((o.GetType() == typeof(global::IxbeLix.Repository.RuleElements.RuleElementVersion)))))) {
                throw CreateUnknownTypeException(o);
            }
            WriteXsiTypeStartElement(n, ns, o, needType, "RuleElementVersion", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            // Both dates go through FromDateTime, and EffectiveDate is always written before
            // ImplementedDate.
            WriteElementStringRaw("EffectiveDate", Ns, FromDateTime(o.EffectiveDate));
            WriteElementStringRaw("ImplementedDate", Ns, FromDateTime(o.ImplementedDate));
            WriteElementStringRaw("Active", Ns, global::System.Xml.XmlConvert.ToString(o.Active));
            // The wrapped element is written under the RuleElement name with isNullable false and
            // needType false, so it still passes through the exact-type dispatch of
            // Write_RuleElementDef.
            Write_RuleElementDef("RuleElement", Ns, o.RuleElement, false, false);
            WriteElementStringRaw("IsDefault", Ns, global::System.Xml.XmlConvert.ToString(o.IsDefault));
            WriteElementString("EffectiveDateFormula", Ns, o.EffectiveDateFormula);
            WriteElementString("ImplementedDateFormula", Ns, o.ImplementedDateFormula);
            WriteEndElement(o);
        }
        /// <summary>
        /// Writes a folder: the shared part, its versions, then its rule sets.
        /// </summary>
        private void Write_RuleSetFolderDef(string n, string ns, global::IxbeLix.Repository.RuleElements.RuleSetFolderDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, ((object)(o)), isNullable))) {
                return ;
            }
            if (((!(needType) 
                        && !((o.GetType() == typeof(global::IxbeLix.Repository.RuleElements.RuleSetFolderDef)))))) {
                throw CreateUnknownTypeException(o);
            }
            WriteXsiTypeStartElement(n, ns, o, needType, "RuleSetFolderDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            // RuleSets is always wrapped, even when empty, and must not be null, since the
            // collection writer reads Count directly.
            Write_RuleSetDefBaseCollection("RuleSets", Ns, o.RuleSets);
            WriteEndElement(o);
        }
        /// <summary>
        /// Six run modes map to their names for the RunMode element written by Write_RuleSetDef;
        /// any other value throws.
        /// </summary>
        private string GetRuleSetRunMode(global::IxbeLix.Repository.RuleElements.RuleSetRunMode v) {
            switch (v) {
                case global::IxbeLix.Repository.RuleElements.RuleSetRunMode.RunOnce:
                return "RunOnce";
                case global::IxbeLix.Repository.RuleElements.RuleSetRunMode.RunUntilResolved:
                return "RunUntilResolved";
                case global::IxbeLix.Repository.RuleElements.RuleSetRunMode.RunUntilFullyResolved:
                return "RunUntilFullyResolved";
                case global::IxbeLix.Repository.RuleElements.RuleSetRunMode.Optimized:
                return "Optimized";
                case global::IxbeLix.Repository.RuleElements.RuleSetRunMode.Sequential:
                return "Sequential";
                case global::IxbeLix.Repository.RuleElements.RuleSetRunMode.SequentialRunOnce:
                return "SequentialRunOnce";
                default:
                throw CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.RuleElements.RuleSetRunMode");
            }
        }
        /// <summary>
        /// Three fire modes map to their names for the FireMode element; any other value throws
        /// with its numeric value.
        /// </summary>
        private string GetRuleSetFireMode(global::IxbeLix.Repository.RuleElements.RuleSetFireMode v) {
            switch (v) {
                case global::IxbeLix.Repository.RuleElements.RuleSetFireMode.Auto:
                return "Auto";
                case global::IxbeLix.Repository.RuleElements.RuleSetFireMode.Procedural:
                return "Procedural";
                case global::IxbeLix.Repository.RuleElements.RuleSetFireMode.Explicit:
                return "Explicit";
                default:
                throw CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.RuleElements.RuleSetFireMode");
            }
        }
    }
}
#pragma warning restore 1591
