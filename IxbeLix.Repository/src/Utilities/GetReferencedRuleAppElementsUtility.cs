/*
 * Collects, from rule application definitions, the names of the endpoints and data elements that
 * entities, rule sets and data elements refer to. Each public method resets four static fields,
 * walks the definitions and copies one of the name lists into a string array;
 * SelectReferencedElementsbyData does its own reset. Rule trees are walked recursively through
 * rule sets and folders, and each handled action type adds its endpoint or data element name.
 * Because the lists are static, every call replaces the previous call's results and all callers
 * share them.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Common;
using IxbeLix.Repository.Client;
using IxbeLix.Repository;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Common.Utilities;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Utilities
{
    public class GetReferencedRuleAppElementsUtility
    {
        /// <summary>
        /// Shared by all calls and recreated at the start of each lookup. The name lists are what
        /// the public methods return, while the def collections receive copies of the referencing
        /// definitions.
        /// </summary>
        internal static DataElementDefCollection _dataElementsCollection;
        internal static EndPointDefCollection _endpointsCollection;
        internal static List<object> _dataElementNames;
        internal static List<object> _endPointNames;

        /// <summary>
        /// Returns each field's value list in field order, skipping fields without one; a list used
        /// by several fields appears once per field. The copy into the typed array needs every
        /// element to be a ValueListReferenceDef at runtime.
        /// </summary>
        public static ValueListReferenceDef[] GetValueListsReferencedByEntity(EntityDef entity)
        {
            List<object> vllist = new List<object>();

            foreach (FieldDef f in entity.Fields)
            {
                if (f.ValueList != null)
                {
                    vllist.Add(f.ValueList);
                }
            }

            ValueListReferenceDef[] v = new ValueListReferenceDef[vllist.Count];
            vllist.CopyTo(v);
            return v;
        }

        /// <summary>
        /// The reset must come before the walk because the select methods only ever append.
        /// GetEndPointsReferencedByEntity runs the same walk and returns the other list.
        /// </summary>
        public static string[] GetDataElementsReferencedByEntity(EntityDef entity)
        {
            _dataElementNames = new List<object>();
            _endPointNames = new List<object>();
            _endpointsCollection = new EndPointDefCollection();
            _dataElementsCollection = new DataElementDefCollection();

            GetReferencedElements(entity.RuleElements);

            string[] dlist = new string[_dataElementNames.Count];
            _dataElementNames.CopyTo(dlist);
            return dlist;
        }

        public static string[] GetEndPointsReferencedByEntity(EntityDef entity)
        {
            _dataElementNames = new List<object>();
            _endPointNames = new List<object>();
            _endpointsCollection = new EndPointDefCollection();
            _dataElementsCollection = new DataElementDefCollection();

            GetReferencedElements(entity.RuleElements);

            string[] elist = new string[_endPointNames.Count];
            _endPointNames.CopyTo(elist);
            return elist;
        }

        public static string[] GetDataElementsReferencedByRuleSets(RuleSetDef ruleset)
        {
            _dataElementNames = new List<object>();
            _endPointNames = new List<object>();
            _endpointsCollection = new EndPointDefCollection();
            _dataElementsCollection = new DataElementDefCollection();

            GetReferencedElements(ruleset.Rules);

            string[] elist = new string[_dataElementNames.Count];
            _dataElementNames.CopyTo(elist);
            return elist;
        }

        public static string[] GetEndPointsReferencedByRuleSets(RuleSetDef ruleset)
        {
            _dataElementNames = new List<object>();
            _endPointNames = new List<object>();
            _endpointsCollection = new EndPointDefCollection();
            _dataElementsCollection = new DataElementDefCollection();

            GetReferencedElements(ruleset.Rules);

            string[] elist = new string[_endPointNames.Count];
            _endPointNames.CopyTo(elist);
            return elist;
        }

        public static string[] GetDataElementsReferencedByDataElements(DataElementDef data)
        {
            // No reset here, because SelectReferencedElementsbyData clears the shared fields
            // itself before filling them.
            SelectReferencedElementsbyData(data);
            string[] elist = new string[_dataElementNames.Count];
            _dataElementNames.CopyTo(elist);
            return elist;
        }

        public static string[] GetEndPointsReferencedByDataElements(DataElementDef data)
        {
            SelectReferencedElementsbyData(data);
            string[] elist = new string[_endPointNames.Count];
            _endPointNames.CopyTo(elist);
            return elist;
        }


        /// <summary>
        /// Recurses into rule sets and rule set folders and hands each action to
        /// SelectReferencedElementbyAction; any other element kind adds nothing. The checks are
        /// separate ifs, so an item that is more than one of these types is handled once per type.
        /// </summary>
        internal static void GetReferencedElements(RuleElementDefCollection ruleelements)
        {
            foreach (RuleElementDef item in ruleelements)
            {
                if (item is RuleSetDef)
                {
                    GetReferencedElements(((RuleSetDef)item).Rules); 
                }

                if (item is RuleActionDef)
                {
                    SelectReferencedElementbyAction((RuleActionDef)item);
                }

                if (item is RuleSetFolderDef)
                {
                    GetReferencedElements(((RuleSetFolderDef)item).RuleSets);
                }
            }
        }


        /// <summary>
        /// The cast in each case relies on RuleActionType matching the concrete class, and action
        /// types not listed add nothing. Names are not de-duplicated, so two mail actions on one
        /// server give that server twice.
        /// </summary>
        internal static void SelectReferencedElementbyAction(RuleActionDef action)
        {
            switch (action.RuleActionType)
            {
                case RuleActionType.SendMail:
                    SendMailActionDef sma = (SendMailActionDef)action;
                    _endpointsCollection.Add(sma.Copy());
                    _endPointNames.Add(sma.SendMailServer);
                    break;
                case RuleActionType.ExecuteWebServiceOperation:
                    ExecuteWebServiceOperationActionDef ews = (ExecuteWebServiceOperationActionDef)action;
                    _endpointsCollection.Add(ews.Copy());
                    _endPointNames.Add(ews.WebServiceEndPointName);
                    break;
                case RuleActionType.ExecuteMethod:
                    ExecuteMethodActionDef ema = (ExecuteMethodActionDef)action;
                    _endpointsCollection.Add(ema.Copy());
                    // An ExecuteMethod action is recorded under the name of its assembly
                    // definition rather than under a setting on the action.
                    AssemblyDef assemDef = ema.GetAssemblyDef();
                    _endPointNames.Add(assemDef.Name);
                    break;
                case RuleActionType.ExecuteSqlQuery:
                    ExecuteSqlQueryActionDef sqa = (ExecuteSqlQueryActionDef)action; 
                    _dataElementsCollection.Add(sqa.Copy());
                    _dataElementNames.Add(sqa.SqlQuery);
                    break;
                case RuleActionType.ExecuteXPathQuery:
                    ExecuteXPathQueryActionDef xqa = (ExecuteXPathQueryActionDef)action;
                    _dataElementsCollection.Add(xqa.Copy());
                    _dataElementNames.Add(xqa.XPathQuery);
                    break;
            }
        }

        /// <summary>
        /// Resets all four shared fields, then dispatches on DataElementType. Tables and SQL
        /// queries yield their database endpoint, an XML document its source path endpoint, an
        /// XPath query the data element it queries, and a linked value list its source data
        /// element. Any other type leaves both name lists empty.
        /// </summary>
        internal static void SelectReferencedElementsbyData(DataElementDef def)
        {
            _endpointsCollection = new EndPointDefCollection();
            _dataElementsCollection = new DataElementDefCollection();
            _dataElementNames = new List<object>();
            _endPointNames = new List<object>();

            switch (def.DataElementType)
            {
                case DataElementType.Table:
                    _endpointsCollection.Add(def.Copy());
                    SelectDatabaseEndPointReferencedByDataElement(def);
                    break;
                case DataElementType.SqlQuery:
                    _endpointsCollection.Add(def.Copy());
                    SelectDatabaseEndPointReferencedByDataElement(def);
                    break;
                case DataElementType.XmlDocument:
                    _endpointsCollection.Add(def.Copy());
                    SelectXMLDocPathEndPtReferencedByDataElement(def);
                    break;
                case DataElementType.XPathQuery:
                    _dataElementsCollection.Add(def.Copy());
                    SelectXMLDocumentReferencedByXPathQuery(def);
                    break;
                case DataElementType.LinkedValueList:
                    _dataElementsCollection.Add(def.Copy());
                    SelectListSourceReferencedByDataElement(def);
                    break;
            }
        }

        /// <summary>
        /// A TableDef contributes its TableSettings endpoint and an SqlQueryDef its
        /// SqlQuerySettings endpoint; when neither is present the name stays at its starting value.
        /// </summary>
        internal static void SelectDatabaseEndPointReferencedByDataElement(DataElementDef def)
        {
            string endpt="";
            if (def is TableDef )
            {
                TableDef tableDef = (TableDef)def;
                if (tableDef.TableSettings != null && tableDef.TableSettings.DatabaseEndPointName != null) {
                    endpt = tableDef.TableSettings.DatabaseEndPointName;
                }
            }
            if (def is SqlQueryDef )
            {
                SqlQueryDef queryDef = (SqlQueryDef)def;
                if (queryDef.SqlQuerySettings != null && queryDef.SqlQuerySettings.DatabaseEndPointName != null)
                {
                    endpt = queryDef.SqlQuerySettings.DatabaseEndPointName;
                }
            }
            // Unlike the other select methods, this always adds exactly one entry, even when no
            // endpoint name was found.
            _endPointNames.Add(endpt); 
        }

        /// <summary>
        /// The XmlDocument case guarantees the cast. Nothing is added when the settings or the path
        /// endpoint are null.
        /// </summary>
        internal static void SelectXMLDocPathEndPtReferencedByDataElement(DataElementDef def)
        {
            XmlDocumentDef xmlDef = (XmlDocumentDef)def;
            if (xmlDef.Settings != null && xmlDef.Settings.SourceLocationXmlDocumentPathEndpoint != null)
            {
                _endPointNames.Add(xmlDef.Settings.SourceLocationXmlDocumentPathEndpoint);
            }
        }

        /// <summary>
        /// An XPath query refers to another data element, so its name goes into the data element
        /// list, not the endpoint list.
        /// </summary>
        internal static void SelectXMLDocumentReferencedByXPathQuery(DataElementDef def)
        {
            XPathQueryDef xpaDef = (XPathQueryDef)def;
            if (xpaDef.XPathQuerySettings != null && xpaDef.XPathQuerySettings.DataElementName!= null)
            {
                _dataElementNames.Add(xpaDef.XPathQuerySettings.DataElementName);
            }
        }

        /// <summary>
        /// Reached for LinkedValueList elements, which must be SqlValueListDef instances or the
        /// cast throws InvalidCastException.
        /// </summary>
        internal static void SelectListSourceReferencedByDataElement(DataElementDef def)
        {
            SqlValueListDef slistDef = (SqlValueListDef)def;
            if (slistDef.SourceDataElementName != null)
            {
                _dataElementNames.Add(slistDef.SourceDataElementName);
            }
        }
    }
}
