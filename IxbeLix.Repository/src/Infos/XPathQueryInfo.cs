/*
 * Holds an XPath query data info, its parameters, and the loader that builds both from a query
 * def. The loader validates the def first, checking the query text, the parameter names and the
 * target XML document, and returns without adding anything if a check fails. Only then does it add
 * the query info, link its source def and XML document, and append one string input parameter per
 * name, in order. The parameters collection is tied back to its query: each reported change sets
 * Parameters_HasMembers and drops the cached read-only copy that the interface hands out.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
    internal class ReadOnlyXPathQueryInfoParametersCollection : ReadOnlyInfoCollection<IParameterInfo>, IXPathQueryInfoParametersCollection
    {
        internal ReadOnlyXPathQueryInfoParametersCollection(List<IParameterInfo> inner)
            : base(inner)
        {
        }
    }

    internal class XPathQueryInfoParametersCollection : InfoCollection<ParameterInfo, IParameterInfo>
    {
        public XPathQueryInfoParametersCollection(XPathQueryInfo parentInfo)
            : base(parentInfo.Provider)
        {
            this.XPathQueryInfo = parentInfo;
        }

        public XPathQueryInfo XPathQueryInfo { get; private set; }

        /// <summary>
        /// Read-only view, built lazily and cleared whenever a collection change is reported, so
        /// the next read rebuilds it from the current members.
        /// </summary>
        private ReadOnlyXPathQueryInfoParametersCollection _readOnlyCopy;

        public ReadOnlyXPathQueryInfoParametersCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                    _readOnlyCopy = new ReadOnlyXPathQueryInfoParametersCollection(this.ToReadOnlyList());

                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Runs on each reported change before passing it on to the base; resetting the cache here
        /// makes the next ReadOnly read reflect the change.
        /// </summary>
        protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
        {
            this.XPathQueryInfo.Parameters_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }

    internal class XPathQueryInfo : DataInfo, IXPathQueryInfo
    {
        private XPathQueryInfoParametersCollection _parameters;

        protected override void Initialize()
        {
            base.Initialize();
            // The parameters collection takes this info as its parent and uses its Provider, so it
            // is created after base.Initialize has run.
            _parameters = new XPathQueryInfoParametersCollection(this);
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            // Records that the query consumes its XML document, giving the usage table a link from
            // the query to the document.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.XmlDocumentInfo);
        }

        IXmlDocumentInfo IXPathQueryInfo.XmlDocumentInfo
        {
            get { return this.XmlDocumentInfo; }
        }
        IXPathQueryInfoParametersCollection IXPathQueryInfo.Parameters
        {
            // Callers going through the interface get the cached read-only copy, not the editable
            // collection.
            get { return this.Parameters.ReadOnly; }
        }

        public string QueryText { get; set; }
        public XmlDocumentInfo XmlDocumentInfo { get; set; }
        public XPathQueryInfoParametersCollection Parameters { get { return _parameters; } }


        public bool Parameters_HasMembers { get; set; }

        protected override string GetIconName()
        {
            return "XPathQuery";
        }

        public override bool RequiresVersionDatesToResolve
        {
            get { return false; }
        }

        public ParameterInfo GetParameter(int parameterIndex)
        {
            // Copies the parameters into a new list on each call and indexes into it; an index
            // outside 0 to Count-1 throws ArgumentOutOfRangeException.
            return new List<ParameterInfo>(this.Parameters)[parameterIndex];
        }

        internal class XPathQueryDefLoader
        {
            public static void Load_XPathQueryDef(InfoLoadEngine engine, XPathQueryDef queryDef)
            {
                // A def without settings is a hard failure thrown as a BuildException, whereas a
                // failed check below only makes the load return.
                if (queryDef.XPathQuerySettings == null) throw new BuildException(AuthoringErrorMessages.Factory.QuerySettingsAreNull(queryDef.Name));
                XPathQuerySettings settings = queryDef.XPathQuerySettings;

                // validation stuff
                if (!engine.AuthoringErrorCheckers.Ensure_NonIsNullOrWhitespaceProperty(queryDef, "QueryText", settings.QueryText)) return;
                // Parameter checks run before the XML document is resolved, and any failure leaves
                // no query info added.
                if (!Ensure_NoParameterAuthoringErrors(engine, queryDef)) return;
                XmlDocumentInfo xmlDocumentInfo;
                if (!engine.AuthoringErrorCheckers.Ensure_ResolveToXmlDocument(queryDef, "XmlDocument", settings.DataElementName, out xmlDocumentInfo)) return;


                XPathQueryInfo queryInfo = engine.RuleAppInfo.DataInfos.AddNew<XPathQueryInfo>();
                engine.CreateSourceDefInfo(queryDef, queryInfo);

                queryInfo.Name = queryDef.Name;
                queryInfo.XmlDocumentInfo = xmlDocumentInfo;
                queryInfo.QueryText = queryDef.XPathQuerySettings.QueryText;
                foreach (string parameter in queryDef.XPathQuerySettings.Parameters)
                {
                    ParameterInfo parameterInfo = queryInfo.Parameters.AddNew();
                    parameterInfo.ParameterName = parameter;
                    // Count already includes the new parameter, so Count - 1 is its zero-based
                    // position; for example, the third name gets index 2.
                    parameterInfo.ParameterIndex = queryInfo.Parameters.Count - 1;
                    // Every XPath parameter is typed as a string input, whatever its name.
                    parameterInfo.ParameterType = engine.DataTypes.String;
                    parameterInfo.ParameterDirection = ParameterDirection.Input;
                }
            }

            private static bool Ensure_NoParameterAuthoringErrors(InfoLoadEngine engine, XPathQueryDef queryDef)
            {
                XPathQuerySettings settings = queryDef.XPathQuerySettings;

                List<string> paramNameStrings = new List<string>();
                foreach (string parameterName in settings.Parameters) paramNameStrings.Add(parameterName);

                bool failed = false;

                // Each name is checked in turn and each failure is recorded, so one bad name does
                // not hide the others. Example: $id passes; an empty name is blank; $a b has an
                // inner space; id lacks the leading $. A name with a leading space before $id also
                // fails, because the $ test uses the untrimmed name.
                foreach (string parameterName in settings.Parameters)
                {
                    if (string.IsNullOrWhiteSpace(parameterName))
                    {
                        engine.RecordAuthoringError(queryDef, "ParameterName", AuthoringErrorMessages.Factory.QueryParameterNameIsBlank());
                        failed = true;
                    }
                    else if (parameterName.Trim().Contains(" "))
                    {
                        engine.RecordAuthoringError(queryDef, "ParameterName", AuthoringErrorMessages.Factory.QueryParameterNameIsInvalid(parameterName));
                        failed = true;
                    }
                    else if (!parameterName.StartsWith("$"))
                    {
                        engine.RecordAuthoringError(queryDef, "ParameterName", AuthoringErrorMessages.Factory.QueryParameterNameIsInvalid(parameterName));
                        failed = true;
                    }
                }

                // Uniqueness is checked even when earlier names failed; the method returns false
                // if any check failed.
                if (!engine.AuthoringErrorCheckers.Ensure_ParameterNamesAreUnique(queryDef, "ParameterNames", paramNameStrings)) failed = true;

                return !failed;
            }

        }
    }
}
