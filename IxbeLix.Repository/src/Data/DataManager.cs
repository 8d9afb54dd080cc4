/*
 * Resolves a rule application's data definitions into usable data: it picks the dated version of a
 * rule exception value, runs XPath queries against inline or file-based XML documents, and builds
 * value lists from inline items or from SQL tables and queries. Lookups go to the rule application
 * first, then a same-named entry in the public override collections replaces the base definition.
 * XML documents are parsed once and then held in a per-instance cache keyed by document name.
 * SQL-backed lists are run through ExecuteSqlQuery, which receives both override collections, and
 * the first result table is turned into list items.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.ValueLists;
using System.ComponentModel;


namespace IxbeLix.Repository.Data
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DataManager
    {
        /// <summary>
        /// Source of every data element, endpoint and field lookup made by this instance.
        /// </summary>
        private RuleApplicationDef _ruleApp;
        /// <summary>
        /// Parsed XML documents keyed by the XmlDocumentDef name they were requested under; an
        /// entry is never removed, so a document is loaded at most once per instance.
        /// </summary>
        private Dictionary<string, XmlDocument> _cachedXmlDocuments = new Dictionary<string, XmlDocument>();
        /// <summary>
        /// Endpoints here replace ruleapp endpoints of the same name; the first match wins, and the
        /// name must also exist in the ruleapp.
        /// </summary>
        public EndPointDefCollection EndPointOverrides = new EndPointDefCollection();
        /// <summary>
        /// Data elements here replace ruleapp data elements of the same name; the first match wins,
        /// and the name must also exist in the ruleapp.
        /// </summary>
        public DataElementDefCollection DataElementOverrides = new DataElementDefCollection();

        // EndPointOverrides and DataElementOverrides accessed by ExecuteSqlQuery
        public DataManager(RuleApplicationDef ruleApp)
        {
            _ruleApp = ruleApp;
        }

        [Obfuscation]
        internal int CurrentCachedSqlQueryResultDepth => 0;

        internal int CurrentCachedSqlQueryTotalSizeBytes => 0;

        /// <summary>
        /// Picks the version with the latest EffectiveDate not after effectiveDateTouse,
        /// considering only versions created by creationDateToUse when the ruleapp uses creation
        /// dates. Ties on effective date go to the later CreatedAsOfDate, and full ties keep the
        /// earlier list entry. Example: versions A (effective day 10, created day 5) and B
        /// (effective day 20, created day 12), asked for effective day 30 and creation day 8, give
        /// A, because B is too new. If no version qualifies, the base value is returned.
        /// </summary>
        public static RuleExceptionValue GetRuleExceptionValueToUse(DateTime effectiveDateTouse, DateTime creationDateToUse, RuleExceptionValue def)
        {
            // No versions, or versioning switched off for the ruleapp, means the base value is
            // used as is.
            if (def.Versions.Count == 0 || ! def.ThisRuleApp.UseRuleVersions)
                return def;
            bool useCreationDates = def.ThisRuleApp.UseVersionCreationDates;
            RuleVersion itemToUse = null;
            foreach (RuleVersion item in def.Versions)
            {
                // With creation dates off, every version passes this filter and only the effective
                // date decides.
                if (item.CreatedAsOfDate <= creationDateToUse || ! useCreationDates)
                {
                    if (item.EffectiveDate <= effectiveDateTouse)
                    {
                        if (itemToUse == null)
                            itemToUse = item;
                        else if (item.EffectiveDate > itemToUse.EffectiveDate)
                            itemToUse = item;
                        else if (item.EffectiveDate == itemToUse.EffectiveDate && item.CreatedAsOfDate > itemToUse.CreatedAsOfDate)
                            itemToUse = item;
                    }
                }
            }
            if (itemToUse != null)
                return itemToUse.ExceptionValue;
            return def;
        }

        public XPathQueryDef GetXPathQueryDef(string xpathQueryName)
        {
            // Goes through the override lookup, so a missing name throws inside
            // GetDataElementToUse; null comes back only when the element found is not an
            // XPathQueryDef.
            return GetDataElementToUse(xpathQueryName) as XPathQueryDef;
        }

        public XmlNodeList RunXPathQuery(string xpathQueryName, string[] args)
        {
            XPathQueryDef def = GetXPathQueryDef(xpathQueryName);
            if (def == null)
                throw new RuleException("XPathQueryDef '" + xpathQueryName + "' not found.");
            return RunXPathQuery(def, args);
        }

        public XmlNodeList RunXPathQuery(XPathQueryDef xpathQuery, string[] args)
        {
            // The definition is looked up again by name, so an override of the same name supplies
            // the query text and target document. The parameter list checked and substituted below
            // comes from the passed object.
            XPathQueryDef def = GetXPathQueryDef(xpathQuery.Name);
            if (def == null)
                throw new RuleException("XPathQueryDef '" + xpathQuery.Name + "' not found.");

            // The target document is looked up without overrides here; QueryXmlDocumentElement
            // applies them afterwards.
            XmlDocumentDef docElem = _ruleApp.DataElementsRoot.FindDataElement(def.XPathQuerySettings.DataElementName) as XmlDocumentDef;
            if (docElem == null)
                throw new RuleException("XmlDocumentDef '" + def.XPathQuerySettings.DataElementName + "' not found.");
            // Arguments are matched to parameters by position, so the counts must be equal.
            if (args.Length != xpathQuery.XPathQuerySettings.Parameters.Count)
                throw new RuleException("Passed arg count '" + args.Length.ToString() + "' differs from query params count '" + xpathQuery.XPathQuerySettings.Parameters.Count.ToString());

            string xpath = def.XPathQuerySettings.QueryText;
            // Substitution is plain text replacement of each parameter token, done in parameter
            // order. Example: text "/a[@id='P1']" with parameter "P1" and arg "7" becomes
            // "/a[@id='7']". Every occurrence is replaced, and text inserted by an earlier
            // argument is still open to later replacements.
            for (int i = 0; i < xpathQuery.XPathQuerySettings.Parameters.Count; i++)
                xpath = xpath.Replace(xpathQuery.XPathQuerySettings.Parameters[i], args[i]);

            return QueryXmlDocumentElement(docElem, xpath);
        }

        public XmlNodeList QueryXmlDocumentElement(XmlDocumentDef xmlDocumentDef, string xPathQuery)
        {
            if (xmlDocumentDef == null)
                throw new RuleException("Required XmlDocumentDef is null.");
            // The override decides how the document is loaded, but the cache below is keyed by the
            // name of the definition passed in.
            XmlDocumentDef xmlDocumentDefAfterOverride = GetDataElementToUse(xmlDocumentDef.Name) as XmlDocumentDef;
            if (xmlDocumentDefAfterOverride == null)
                throw new RuleException("XmlDocumentDef override '" + xmlDocumentDef.Name + "' has invalid type.");
            XmlDocumentSettings settings = xmlDocumentDefAfterOverride.Settings;
            XmlDocument xmlDocument;
            // Once a name is cached, later changes to overrides, settings or the file on disk are
            // not seen by this instance.
            if (! CachedXmlDocuments.TryGetValue(xmlDocumentDef.Name, out xmlDocument))
            {
                xmlDocument = new XmlDocument();
                // Clearing the resolver stops the parser from fetching external DTDs or entities
                // while it loads.
                xmlDocument.XmlResolver = null;
                switch (settings.SourceType)
                {
                    case XmlDocumentSourceType.Linked:
                        // A linked document reads its file path from an XmlDocumentPathDef
                        // endpoint, with endpoint overrides applied.
                        XmlDocumentPathDef endpoint = GetEndPointToUse(settings.SourceLocationXmlDocumentPathEndpoint) as XmlDocumentPathDef;
                        if (endpoint == null)
                            throw new RuleException("XmlDocumentPathDef '" + settings.SourceLocationXmlDocumentPathEndpoint + "' not found in ruleapp.");
                        using (FileStream stream = File.OpenRead(endpoint.XmlPath))
                        {
                            xmlDocument.Load(stream);
                        }
                        break;
                    case XmlDocumentSourceType.Inline:
                        xmlDocument.LoadXml(settings.InlineXml);
                        break;
                    default:
                        throw new RuleException("Unsupported SourceType: " + settings.SourceType.ToString());
                }
                CachedXmlDocuments[xmlDocumentDef.Name] = xmlDocument;
            }
            // An XPath that selects nothing yields an empty node list, while an invalid XPath
            // throws from SelectNodes.
            return xmlDocument.SelectNodes(xPathQuery);
        }

        private Dictionary<string, XmlDocument> CachedXmlDocuments => _cachedXmlDocuments;

        public ListItemDefCollection GetFieldValueList(Guid fieldGuid)
        {
            // Defaults to the current time for both version dates, no reference parameters, fresh
            // statistics and a command timeout of 30.
            return GetFieldValueList(fieldGuid, new VersionDateParameters(DateTime.Now, DateTime.Now), new string[0]);
        }

        public ListItemDefCollection GetFieldValueList(Guid fieldGuid, VersionDateParameters versionDateParameters, string[] referenceParamValues)
        {
            FieldDef fieldElem = _ruleApp.LookupItem(fieldGuid) as FieldDef;
            // An unknown GUID, or an item that is not a FieldDef, gives null instead of throwing.
            if (fieldElem == null)
                return null;

            // The field's value list is resolved by its source list name, so field-level settings
            // play no part after this point.
            return GetValueList(fieldElem.ValueList.SourceValueListName, versionDateParameters, referenceParamValues, new ExecStatInfo(), 30);
        }

        public ListItemDefCollection GetValueList(ValueListReferenceDef valueListReference)
        {
            return GetValueList(valueListReference.SourceValueListName);
        }

        public ListItemDefCollection GetValueList(string valueListName)
        {
            return GetValueList(valueListName, new VersionDateParameters(DateTime.Now, DateTime.Now), new string[0], new ExecStatInfo(), 30);
        }

        public ListItemDefCollection GetValueList(ValueListReferenceDef valueListReference, string[] referenceParamValues)
        {
            return GetValueList(valueListReference.SourceValueListName, new VersionDateParameters(DateTime.Now, DateTime.Now), referenceParamValues, new ExecStatInfo(), 30);
        }

        public ListItemDefCollection GetValueList(string valueListName, DateTime effectiveDate, DateTime implementationDate, string[] paramValues, ExecStatInfo extQueryStats, int commandTimeout)
        {
            return GetValueList(valueListName, new VersionDateParameters(effectiveDate, implementationDate), paramValues, extQueryStats, commandTimeout);
        }

        public ListItemDefCollection GetValueList(InlineValueListDef inlineValueListDef)
        {
            return PopulateListItemsFromStaticFieldValueList(inlineValueListDef);
        }

        // Get a value list def from a value list name.
        public ValueListDef GetValueListDef(string valueListName)
        {
            // Searches DataElements directly and does not consult DataElementOverrides, unlike the
            // XML and XPath paths.
            return _ruleApp.DataElements.FindElement(valueListName) as ValueListDef;
        }

        /// <summary>
        /// Three outcomes besides the list itself: an unknown name gives null, an unavailable SQL
        /// list gives an empty collection, and any other list type throws.
        /// </summary>
        private ListItemDefCollection GetValueList(string valueListName, VersionDateParameters versionDateParameters, string[] referenceParamValues, ExecStatInfo extQueryStats, int commandTimeout)
        {
            ValueListDef valueListDef = GetValueListDef(valueListName);
            if (valueListDef == null)
                return null;

            if (valueListDef is InlineValueListDef)
            {
                return PopulateListItemsFromStaticFieldValueList((InlineValueListDef)valueListDef);
            }
            if (valueListDef is SqlValueListDef)
            {
                if (((SqlValueListDef)valueListDef).IsAvailable)
                {
                    return PopulateListItemsFromLinkedValueList(versionDateParameters, (SqlValueListDef)valueListDef, referenceParamValues, extQueryStats, commandTimeout);
                }
                else
                {
                    return new ListItemDefCollection();
                }
            }
            throw new Exception("Unknown field value list format");
        }

        /// <summary>
        /// Copies each inline item's value and display text into new list items, in the same order.
        /// </summary>
        private ListItemDefCollection PopulateListItemsFromStaticFieldValueList(InlineValueListDef inlineListDef)
        {
            ListItemDefCollection populatedListItems = new ListItemDefCollection();

            for (int i = 0; i < inlineListDef.Items.Count; ++i)
            {
                ValueListItemDef item = inlineListDef.Items[i];
                populatedListItems.Add(new ListItemDef(item.Value, item.DisplayText));
            }
            return populatedListItems;
        }

        private ListItemDefCollection PopulateListItemsFromLinkedValueList(VersionDateParameters versionDateParameters, SqlValueListDef sqlValueListDef, string[] referenceParamValues, ExecStatInfo extQueryStats, int commandTimeout)
        {
            // Return a dataset of the table if driving sql data element is a table type
            DataElementDef baseElement = _ruleApp.DataElementsRoot.LookupItemThisNode(sqlValueListDef.SourceDataElementName) as DataElementDef;

            if (baseElement is TableDef)
            {
                TableDef tableElement = (TableDef)baseElement;
                // A table source is turned into a query that selects the whole table, so value
                // lists over tables need no query definition of their own.
                SqlQueryDef synthSqlQuery = new SqlQueryDef();

                if (tableElement.TableSettings.TableSourceType == TableSourceType.LinkedTable)
                {
                    // Only linked tables get a cache duration; other table sources keep the
                    // default of the new query settings.
                    synthSqlQuery.SqlQuerySettings.CacheDuration = 60;
                }

                SqlQuerySettings qrySettings = synthSqlQuery.SqlQuerySettings;
                qrySettings.CommandType = CommandType.Select;
                qrySettings.SqlQuerySource = SqlQuerySource.InlineTable;
                qrySettings.QueryText = "select * from " + sqlValueListDef.SourceDataElementName;

                // Attaches the synthesized settings to the value list definition, which is also
                // passed to ExecuteQuery as the owning element.
                qrySettings.SetParent(null);
                qrySettings.SetParent(sqlValueListDef);
                // A whole-table select takes no arguments, hence the empty array.
                DataSet tableSet = ExecuteSqlQuery.ExecuteQuery(versionDateParameters, qrySettings, new string[0], EndPointOverrides, DataElementOverrides, sqlValueListDef, extQueryStats, commandTimeout);
                return DataSetToListItemDefs(tableSet, sqlValueListDef);
            }

            if (baseElement is SqlQueryDef)
            {
                SqlQueryDef sqlQueryDef = (SqlQueryDef)baseElement;

                // when the referenced ruleapp sqlquerydef's value list is a sql query, use params
                // from the reference sqlquerydef - passthru param if applicable

                List<string> paramStripped = new List<string>();

                // Builds one argument per value-list parameter, in the value list's order, which
                // is the order ExecuteQuery receives them.
                for (int i = 0; i < sqlValueListDef.Parameters.Count; ++i)
                {
                    SqlValueListParameterDef vlParam = sqlValueListDef.Parameters[i];

                    string expr;
                    if (vlParam.Passthru)
                    {
                        // A passthru parameter takes its caller value from referenceParamValues at
                        // the same index. It is formatted as a database literal using the data
                        // type of the query's parameter of the same name.
                        SqlQueryParmDef qryParm = sqlQueryDef.SqlQuerySettings.Parameters[vlParam.Name];
                        // A missing caller value becomes null, and GetDBLiteral formats it.
                        string valueListRefExpr = (i < referenceParamValues.Length ? referenceParamValues[i] : null);
                        expr = ExecuteSqlQuery.GetDBLiteral(qryParm.DataType, valueListRefExpr);
                    }
                    else
                    {
                        expr = vlParam.Value;
                    }
                    // Every argument, fixed or passed through, is validated against the query
                    // parameter and unwrapped from its quotes before it is sent.
                    paramStripped.Add(StripDelimitersIfNeeded(sqlQueryDef.SqlQuerySettings, vlParam.Name, expr));
                }

                DataSet ds = ExecuteSqlQuery.ExecuteQuery(versionDateParameters, sqlQueryDef.SqlQuerySettings, paramStripped.ToArray(), EndPointOverrides, DataElementOverrides, sqlValueListDef, extQueryStats, commandTimeout);
                return DataSetToListItemDefs(ds, sqlValueListDef);
            }
            throw new RuleException("Unhandled data element def type");
        }

        /// <summary>
        /// take a string expression and strip off the delimiters, if there are any.  currently throws if the
        /// delimiters do not match but the datatype is a non-string datatype
        /// </summary>        
        /// <param name="qrySettings">settings of the query that owns the parameter</param>
        /// <param name="paramName">name of the query parameter</param>
        /// <param name="paramValue">expression from rule that is used as arg to query</param>
        /// <returns>the stripped/unwrapped value</returns>
        private string StripDelimitersIfNeeded(SqlQuerySettings qrySettings, string paramName, string paramValue)
        {
            # region Validate query exists and sql parameter is a valid sql query parameter
            // Parameter lookup is by name, and a name the query lacks gives a null here, checked
            // just below.
            SqlQueryParmDef queryParameter = qrySettings.Parameters[paramName];
            string argument = paramValue;

            if (queryParameter == null)
                throw new RuleException("Action param name '" + paramName + "' is not a valid query name for query '" + qrySettings.Parent.Name);

            // The repository's direction is turned into the System.Data enum by name, ignoring
            // case, so the two enums must share member names.
            ParameterDirection queryParameterDirection = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), queryParameter.SQLQueryParameterDirection.ToString(), true);

            // Output and return-value parameters take no input value and always pass null to the
            // query.
            if (queryParameterDirection == ParameterDirection.Output || queryParameterDirection == ParameterDirection.ReturnValue)
            {
                if (argument != string.Empty)
                    throw new RuleException("Argument must be null or empty for param '" + paramName + "with" + queryParameter.SQLQueryParameterDirection.ToString());
                argument = null;
                return argument;
            }

            if (argument == string.Empty)
                throw new RuleException("Argument may not be empty for param '" + paramName);
            #endregion  

            // Leading and trailing delimiters are checked separately, so mixed pairs such as a
            // single quote followed by a double quote are accepted.
            char leadingChar = argument[0];
            char trailingChar = argument[argument.Length - 1];

            switch (queryParameter.DataType)
            {
                // Numeric and boolean arguments pass through unchanged, with no delimiter check.
                case DataType.Integer:
                case DataType.Number:
                case DataType.Boolean:
                    return argument;

                case DataType.Date:
                case DataType.DateTime:
                    switch (leadingChar)
                    {
                        case '\'':
                        case '"':
                        case '#':
                            break;

                        default:
                            throw new RuleException("Date / DateTime expression must start with a #, single or double quote for param '" + paramName + "': '" + argument + "'");
                    }

                    switch (trailingChar)
                    {
                        case '\'':
                        case '"':
                        case '#':
                            break;

                        default:
                            throw new RuleException("Date / DateTime expression must end with a #, single or double quote for param '" + paramName + "': '" + argument + "'");
                    }

                    // Removes one character from each end. Example: "#x#" becomes "x" and "'abc'"
                    // becomes "abc".
                    return argument.Substring(1, argument.Length - 2);

                case DataType.String:
                    switch (leadingChar)
                    {
                        case '"':
                        case '\'':
                            break;

                        default:
                            throw new RuleException("String expression must start with a single or double quote for param '" + paramName + "': '" + argument + "'");
                    }
                    switch (trailingChar)
                    {
                        case '"':
                        case '\'':
                            break;

                        default:
                            throw new RuleException("String expression must end with a single or double quote for param '" + paramName + "': '" + argument + "'");
                    }

                    // String arguments may be wrapped only in single or double quotes; '#' is
                    // accepted for dates alone.
                    return argument.Substring(1, argument.Length - 2);

                default:
                    throw new RuleException("Invalid datatype '" + queryParameter.DataType.ToString() + "' for param '" + queryParameter.Name);
            }
        }
        /// <summary>
        /// The name must exist in the ruleapp even when an override of that name is present, since
        /// a missing base element throws before the overrides are searched.
        /// </summary>
        private DataElementDef GetDataElementToUse(string dataElementName)
        {
            DataElementDef defToUse = _ruleApp.DataElementsRoot.FindDataElement(dataElementName);
            if (defToUse == null)
                throw new RuleException("DataElement '" + dataElementName + "' not found in ruleapp.");
            foreach (DataElementDef item in DataElementOverrides)
            {
                if (item.Name == defToUse.Name)
                {
                    defToUse = item;
                    break;
                }
            }
            return defToUse;
        }
        /// <summary>
        /// Same resolution rule as GetDataElementToUse, applied to endpoints: the ruleapp entry
        /// must exist, and the first override with its name replaces it.
        /// </summary>
        private EndPointDef GetEndPointToUse(string endPointName)
        {
            EndPointDef defToUse = _ruleApp.EndPoints[endPointName];
            if (defToUse == null)
                throw new RuleException("EndPoint '" + endPointName + "' not found in ruleapp.");
            foreach (EndPointDef item in EndPointOverrides)
            {
                if (item.Name == defToUse.Name)
                {
                    defToUse = item;
                    break;
                }
            }
            return defToUse;
        }

        /// <summary>
        /// Reads only the first table of the result. Column names are checked inside the row loop,
        /// so an empty result gives an empty list even when the column settings are wrong.
        /// </summary>
        private ListItemDefCollection DataSetToListItemDefs(DataSet ds, SqlValueListDef dbListDef)
        {
            // Used for sql based value lists            
            ListItemDefCollection items = new ListItemDefCollection();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if ((dbListDef.ValueColumnName == null) || (dbListDef.ValueColumnName == string.Empty))
                {
                    throw new RuleException("A value column must be specified.");
                }
                else if (!(dr.Table.Columns.Contains(dbListDef.ValueColumnName)))
                {
                    throw new RuleException("A column with the name '" + dbListDef.ValueColumnName + "' does not exist.");
                }
                else
                {
                    // With no display column set, each item is built from the value alone.
                    if ((dbListDef.DisplayNameColumnName == null) || (dbListDef.DisplayNameColumnName == string.Empty))
                    {
                        // A database null in the value column converts to an empty string through
                        // ToString.
                        items.Add(new ListItemDef(dr[dbListDef.ValueColumnName].ToString()));
                    }
                    else if (!(dr.Table.Columns.Contains(dbListDef.DisplayNameColumnName)))
                    {
                        throw new RuleException("A column with the name '" + dbListDef.DisplayNameColumnName + "' does not exist.");
                    }
                    else
                    {
                        items.Add(new ListItemDef(dr[dbListDef.ValueColumnName].ToString(), dr[dbListDef.DisplayNameColumnName].ToString()));
                    }
                }
            }
            return items;
        }
    }
}
