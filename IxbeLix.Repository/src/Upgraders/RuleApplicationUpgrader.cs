/*
 * Rewrites a rule application's serialized XML, kept in an IUpgraderState, so that documents from
 * older feature versions can be deserialized into RuleApplicationDef. Subclasses implement Load.
 * The shared helpers read FeatureVersion and RepositoryAssemblyFileVersion from the root,
 * XSD-validate documents newer than the current version, and run UpgradeXmlBeforeDeserIfNec. That
 * method applies version-gated rewrites in ascending order; each loads the working XML from the
 * state and stores its output back with UpdateWorkingXml. Web-service rewrites rebuild a
 * WebServiceDef from old XML, import its WSDL, carry the new operation shapes and mappings into
 * the old elements, and gather DefUpgradeError entries into one RuleException. Other helpers
 * handle documents without the expected namespace, fallbacks chosen by FeatureVersion after a
 * failed deserialization, and fix-ups on the deserialized object.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Common.Xml.Schema.Xsd;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.ViewsAndControllers;

namespace IxbeLix.Repository.Upgraders
{
    /// <summary>
    /// Base for concrete upgraders. It holds the loaded feature version, which gates every rewrite
    /// step, plus static helpers that work on XDocument or XmlReader views of the working XML.
    /// </summary>
    internal abstract class RuleApplicationUpgrader
    {
        /// <summary>
        /// Element names used in the queries below. All are qualified with
        /// UpgraderState.NamespaceUri, so they match only elements already in that namespace, not
        /// unqualified ones.
        /// </summary>
        public static class XmlElementNames
        {
            public static readonly XName FieldMapping = XName.Get("FieldMapping", UpgraderState.NamespaceUri);
            public static readonly XName FieldMappings = XName.Get("FieldMappings", UpgraderState.NamespaceUri);
            public static readonly XName MappedPath = XName.Get("MappedPath", UpgraderState.NamespaceUri);
            public static readonly XName FieldPath = XName.Get("FieldPath", UpgraderState.NamespaceUri);
            public static readonly XName TypeMapping = XName.Get("TypeMapping", UpgraderState.NamespaceUri);
            public static readonly XName DataType = XName.Get("DataType", UpgraderState.NamespaceUri);
            public static readonly XName Name = XName.Get("Name", UpgraderState.NamespaceUri);
            public static readonly XName Services = XName.Get("Services", UpgraderState.NamespaceUri);
            public static readonly XName ServicesDef = XName.Get("ServicesDef", UpgraderState.NamespaceUri);
            public static readonly XName EndPointDef = XName.Get("EndPointDef", UpgraderState.NamespaceUri);
            public static readonly XName Binding = XName.Get("Binding", UpgraderState.NamespaceUri);
            public static readonly XName PortName = XName.Get("PortName", UpgraderState.NamespaceUri);
            public static readonly XName WsdlUri = XName.Get("WsdlUri", UpgraderState.NamespaceUri);
            public static readonly XName AnyType = XName.Get("anyType", UpgraderState.NamespaceUri);
            public static readonly XName ServiceName = XName.Get("ServiceName", UpgraderState.NamespaceUri);
            public static readonly XName EmbeddedWsdl = XName.Get("EmbeddedWsdl", UpgraderState.NamespaceUri);
            public static readonly XName UseEmbeddedWsdl = XName.Get("UseEmbeddedWsdl", UpgraderState.NamespaceUri);
            public static readonly XName WebServiceEndPointName = XName.Get("WebServiceEndPointName", UpgraderState.NamespaceUri);
            public static readonly XName RuleElementDef = XName.Get("RuleElementDef", UpgraderState.NamespaceUri);
            public static readonly XName Operations = XName.Get("Operations", UpgraderState.NamespaceUri);
            public static readonly XName OperationDef = XName.Get("OperationDef", UpgraderState.NamespaceUri);
            public static readonly XName Inputs = XName.Get("Inputs", UpgraderState.NamespaceUri);
            public static readonly XName Outputs = XName.Get("Outputs", UpgraderState.NamespaceUri);
            public static readonly XName RequestHeaders = XName.Get("RequestHeaders", UpgraderState.NamespaceUri);
            public static readonly XName ResponseHeaders = XName.Get("ResponseHeaders", UpgraderState.NamespaceUri);
            public static readonly XName FireEventActionArgDef = XName.Get("FireEventActionArgDef", UpgraderState.NamespaceUri);
            public static readonly XName ArgName = XName.Get("ArgName", UpgraderState.NamespaceUri);
            public static readonly XName FormulaText = XName.Get("FormulaText", UpgraderState.NamespaceUri);
            public static readonly XName Attributes = XName.Get("Attributes", UpgraderState.NamespaceUri);
            public static readonly XName Collection = XName.Get("Collection", UpgraderState.NamespaceUri);
            public static readonly XName TimeoutMs = XName.Get("TimeoutMs", UpgraderState.NamespaceUri);
            public static readonly XName Retry = XName.Get("Retry", UpgraderState.NamespaceUri);
            public static readonly XName OperationName = XName.Get("OperationName", UpgraderState.NamespaceUri);
            public static readonly XName PortDef = XName.Get("PortDef", UpgraderState.NamespaceUri);
            public static readonly XName SchemaIsActivated = XName.Get("SchemaIsActivated", UpgraderState.NamespaceUri);
            public static readonly XName IsComplex = XName.Get("IsComplex", UpgraderState.NamespaceUri);
            public static readonly XName Parameters = XName.Get("Parameters", UpgraderState.NamespaceUri);
            public static readonly XName RuleSetParameterDef = XName.Get("RuleSetParameterDef", UpgraderState.NamespaceUri);
            public static readonly XName BindEnumerationFieldsToValueLists = XName.Get("BindEnumerationFieldsToValueLists", UpgraderState.NamespaceUri);
            public static readonly XName CreateConstraintsForEnumerationFields = XName.Get("CreateConstraintsForEnumerationFields", UpgraderState.NamespaceUri);
            public static readonly XName DisableConstraintAndValueListForEnumerations = XName.Get("DisableConstraintAndValueListForEnumerations", UpgraderState.NamespaceUri);
            public static readonly XName FeatureVersion = XName.Get("FeatureVersion", UpgraderState.NamespaceUri);
            public static readonly XName UpgraderMessageList = XName.Get("UpgraderMessageList", UpgraderState.NamespaceUri);
            public static readonly XName Entities = XName.Get("Entities", UpgraderState.NamespaceUri);
            public static readonly XName EntityDef = XName.Get("EntityDef", UpgraderState.NamespaceUri);
            public static readonly XName Categories = XName.Get("Categories", UpgraderState.NamespaceUri);
            public static readonly XName CategoryDef = XName.Get("CategoryDef", UpgraderState.NamespaceUri);
            public static readonly XName Comments = XName.Get("Comments", UpgraderState.NamespaceUri);
            public static readonly XName RuleApplicationDef = XName.Get("RuleApplicationDef", UpgraderState.NamespaceUri);
            public static readonly XName AuthoringSettings = XName.Get("AuthoringSettings", UpgraderState.NamespaceUri);
            public static readonly XName TargetPlatform = XName.Get("TargetPlatform", UpgraderState.NamespaceUri);
            public static readonly XName CreateNewLinkedToLinked = XName.Get("CreateNewLinkedToLinked", UpgraderState.NamespaceUri);
            public static readonly XName CopyMode = XName.Get("CopyMode", UpgraderState.NamespaceUri);
            public static readonly XName UseCompatibilityMode = XName.Get("UseCompatibilityMode", UpgraderState.NamespaceUri);
        }

        /// <summary>
        /// Attribute names for the queries. Key, Value and Name are unqualified, matching plain
        /// attributes such as Name="..." on definition elements.
        /// </summary>
        public static class XmlAttributeNames
        {
            /// <summary>
            /// Matches xsi:type in the XML Schema instance namespace; the upgrade steps read it to
            /// tell apart subclasses serialized under one element name, such as RuleElementDef or
            /// EndPointDef.
            /// </summary>
            public static readonly XName XsType = XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance");
            public static readonly XName Key = XName.Get("Key");
            public static readonly XName Value = XName.Get("Value");
            public static readonly XName Name = XName.Get("Name");
        }

        /// <summary>
        /// One problem found while upgrading web-service content. WsdlUnavailable separates the two
        /// kinds, and the final report in UpgradeXmlPreVer70_ExecuteWebServiceMappings groups
        /// errors on that flag.
        /// </summary>
        public sealed class DefUpgradeError
        {
            /// <summary>
            /// Error for an end point whose WSDL could not be imported; DefName is the end point
            /// name and the mapping fields stay null.
            /// </summary>
            public DefUpgradeError(string defName, string wsdlUri)
            {
                DefName = defName;
                WsdlUri = wsdlUri;
                WsdlUnavailable = true;
            }

            /// <summary>
            /// Error for an Execute Web Service action whose old mapping has no match in the new
            /// WSDL shape; DefName is the action name and WsdlUri stays null.
            /// </summary>
            public DefUpgradeError(string defName, string missingMappedField, string missingMappedFieldDataType)
            {
                DefName = defName;
                WsdlUri = null;
                WsdlUnavailable = false;
                MissingMappedField = missingMappedField;
                MissingMappedFieldDataType = missingMappedFieldDataType;
            }

            public string DefName { get; private set; }
            public string WsdlUri { get; private set; }
            public bool WsdlUnavailable { get; private set; }
            public string MissingMappedField { get; private set; }
            public string MissingMappedFieldDataType { get; private set; }
        }

        /// <summary>
        /// Feature version of the document being upgraded. It is compared against
        /// CurrentFeatureVersion in XsdValidateIfAppropriate and against the version thresholds in
        /// UpgradeXmlBeforeDeserIfNec, so it must hold the document's value before either runs.
        /// </summary>
        public int LoadedFeatureVersion;
        /// <summary>
        /// Produces the upgraded RuleApplicationDef; each subclass defines how the helpers here are
        /// combined.
        /// </summary>
        public abstract RuleApplicationDef Load();

        /// <summary>
        /// Streams the working XML until the first element whose local name is FeatureVersion, at
        /// any depth and in any namespace, and parses its text. The root must be RuleApplicationDef
        /// with a Guid attribute, or XmlValidationException is raised; a missing FeatureVersion
        /// also raises it. A non-integer value raises RuleException: for
        /// &lt;FeatureVersion&gt;abc&lt;/FeatureVersion&gt; the text "abc" fails int.TryParse.
        /// </summary>
        protected int GetFeatureVersion(IUpgraderState upgraderState)
        {
            using (var xmlReader = upgraderState.GetXmlReader())
            {
                // Skips the declaration, comments and whitespace so LocalName is the root
                // element's name.
                xmlReader.MoveToContent();

                if( xmlReader.LocalName != "RuleApplicationDef" )
                    throw new XmlValidationException("Missing required element", new string[] { "Expected element '/RuleApplicationDef', got '/" + xmlReader.LocalName + "'" });
                if( xmlReader.GetAttribute("Guid") == null )
                    throw new XmlValidationException("Missing required attribute", new string[] { "Required attribute '/RuleApplicationDef/Guid' not found" });

                while( xmlReader.Read() )
                {
                    if( xmlReader.NodeType == XmlNodeType.Element && xmlReader.LocalName == "FeatureVersion" )
                    {
                        xmlReader.Read(); // reads the actual text in the node (after the start node element)
                        int ret;
                        // For an empty element such as <FeatureVersion/> or
                        // <FeatureVersion></FeatureVersion>, the read lands on a node whose Value
                        // is empty, so TryParse fails and RuleException is thrown.
                        if( int.TryParse(xmlReader.Value, out ret) == false)
                            throw new RuleException("Invalid FeatureVersion value: " + xmlReader.Value);
                        return ret;
                    }
                }

                throw new XmlValidationException("Missing required element", new string[] { "Required element '/RuleApplicationDef/ir:FeatureVersion' not found" });
            }
        }

        /// <summary>
        /// Passed to InvalidIxbeLixVersionException by XsdValidateIfAppropriate;
        /// GetRepositoryVersion only returns the value and does not set this field.
        /// </summary>
        protected string RepositoryVersion = string.Empty;

        /// <summary>
        /// Applies the same root checks as GetFeatureVersion, then returns the root's
        /// RepositoryAssemblyFileVersion attribute, or an empty string when the attribute is
        /// absent.
        /// </summary>
        protected string GetRepositoryVersion(IUpgraderState upgraderState)
        {
            using (var xmlReader = upgraderState.GetXmlReader())
            {
                xmlReader.MoveToContent();

                if( xmlReader.LocalName != "RuleApplicationDef" )
                    throw new XmlValidationException("Missing required element", new string[] { "Expected element '/RuleApplicationDef', got '/" + xmlReader.LocalName + "'" });
                if( xmlReader.GetAttribute("Guid") == null )
                    throw new XmlValidationException("Missing required attribute", new string[] { "Required attribute '/RuleApplicationDef/Guid' not found" });
                var retVal = xmlReader.GetAttribute("RepositoryAssemblyFileVersion");
                if (retVal != null)
                    return retVal;
            }
            return "";
        }

        /// <summary>
        /// Runs only when the document's feature version is above the current one. In that case the
        /// XML is checked against RuleApplicationDef._schema, and any validation message causes
        /// InvalidIxbeLixVersionException with the loaded version and RepositoryVersion. Documents
        /// at or below the current version are not validated here.
        /// </summary>
        protected void XsdValidateIfAppropriate(IUpgraderState upgraderState)
        {
            if( LoadedFeatureVersion > RuleApplicationDef.CurrentFeatureVersion )
            {
                using ( var xmlReader = upgraderState.GetXmlReader() )
                {
                    // Constructing the check reads the XML and gathers all schema messages into
                    // ValidationMessages; an empty array means the document validated.
                    var xsdValidator = new XmlValidatingReaderCheck(xmlReader, RuleApplicationDef._schema);
                    if( xsdValidator.ValidationMessages.Length > 0 )
                    {
                        if( LoadedFeatureVersion != RuleApplicationDef.CurrentFeatureVersion )
                            throw new InvalidIxbeLixVersionException(LoadedFeatureVersion, this.RepositoryVersion);
                        else
                        {
                            var xml = upgraderState.GetXml();
                            throw new XmlValidationException("Rule application did not validate.", xsdValidator.ValidationMessages, xml);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the pre-deserialization rewrites whose threshold is above LoadedFeatureVersion, in
        /// ascending order. Each step loads the XML from upgraderState and stores its result with
        /// UpdateWorkingXml, so every later step starts from a reader taken after the earlier steps
        /// have run. Example: version 60 skips the pre-42 and pre-55 steps and runs the pre-70
        /// pair, then the 73, 74, 77, 79 and 102 steps. Only the pre-42 step uses the reader opened
        /// here.
        /// </summary>
        protected void UpgradeXmlBeforeDeserIfNec(IUpgraderState upgraderState)
        {
            using( var xmlReader = upgraderState.GetXmlReader() )
            {
                if( LoadedFeatureVersion < 42 )
                    UpgradeXmlBeforeDeserIfNecPreVer42(xmlReader, upgraderState);
                if( LoadedFeatureVersion < 55 )
                    UpgradeXmlBeforeDeserIfNecPreVer55(upgraderState);
                if( LoadedFeatureVersion < 70 )
                {
                    //Need to upgrade fire events before parsing for web services since some Execute Web Service definitions
                    //are contained within them
                    UpgradeXmlBeforeDeserIfNectPreVer70FireEvents(upgraderState);
                    UpgradeXmlPreVer70_ExecuteWebServiceMappings(upgraderState);
                }
                if (LoadedFeatureVersion < 73)
                {
                    UpgradeGetAttribute(upgraderState);
                }
                if (LoadedFeatureVersion < 74)
                {
                    UpgradeCollectionIndent(upgraderState);
                }
                if (LoadedFeatureVersion < 77)
                {
                    UpgradeWebServiceAttributesToXml(upgraderState);
                }
                if (LoadedFeatureVersion < 79)
                {
                    UpgradeConstraintAndValueListCreationSettings(upgraderState);
                }
                if (LoadedFeatureVersion < 102)
                {
                    UpgradeCopyCollectionAndAddCollectionMemberActions(upgraderState);
                }
            }
        }

        /// <summary>
        /// Replaces the boolean CreateNewLinkedToLinked on AddCollectionMember and CopyCollection
        /// actions with a CopyMode element, and gives every CopyEntityActionDef a ShallowCopy
        /// CopyMode, then saves the document.
        /// </summary>
        private void UpgradeCopyCollectionAndAddCollectionMemberActions(IUpgraderState upgraderState)
        {
            var xDoc = XDocument.Load(upgraderState.GetXmlReader(), LoadOptions.PreserveWhitespace);
            var copyCollectionAndAddCollectionMemberActions = xDoc.Descendants(XmlElementNames.RuleElementDef)
                .Where(ruleElement => ruleElement.Attribute(XmlAttributeNames.XsType).Value.Equals("AddCollectionMemberActionDef", StringComparison.Ordinal) || ruleElement.Attribute(XmlAttributeNames.XsType).Value.Equals("CopyCollectionActionDef", StringComparison.Ordinal));
            foreach (var element in copyCollectionAndAddCollectionMemberActions)
            {
                var createLinkedToLinked = element.Element(XmlElementNames.CreateNewLinkedToLinked);
                // A missing element or the exact text "false" maps to ByReference; any other text,
                // such as "true" or "False", maps to ShallowCopy.
                if (createLinkedToLinked == null || createLinkedToLinked.Value == "false")
                    element.Add(new XElement(XmlElementNames.CopyMode, CopyMode.ByReference.ToString()));
                else
                    element.Add(new XElement(XmlElementNames.CopyMode, CopyMode.ShallowCopy.ToString()));
                // The old element is dropped after the new CopyMode is added, so the rewritten
                // action carries only CopyMode.
                createLinkedToLinked?.Remove();
            }
            // CopyEntityActionDef has no older flag to translate, so ShallowCopy is added
            // unconditionally.
            var copyEntityActions = xDoc.Root.Descendants(XmlElementNames.RuleElementDef)
                .Where(ruleElement =>
                    ruleElement.Attribute(XmlAttributeNames.XsType).Value.Equals("CopyEntityActionDef",
                        StringComparison.Ordinal));
            foreach (var copy in copyEntityActions)
            {
                copy.Add(new XElement(XmlElementNames.CopyMode, CopyMode.ShallowCopy.ToString()));
            }

            upgraderState.UpdateWorkingXml(xDoc.ToString());
        }

        /// <summary>
        /// For AssemblyDef and XmlSchemaDef end points, replaces
        /// DisableConstraintAndValueListForEnumerations with two settings,
        /// BindEnumerationFieldsToValueLists and CreateConstraintsForEnumerationFields. Both new
        /// settings get the inverse of the old flag.
        /// </summary>
        private void UpgradeConstraintAndValueListCreationSettings(IUpgraderState upgraderState)
        {
            var doc = XDocument.Load(upgraderState.GetXmlReader(), LoadOptions.PreserveWhitespace);
            var endPointsWithBindingSettings = doc.Descendants(XmlElementNames.EndPointDef)
                .Where(endpoints =>
                    endpoints.Attribute(XmlAttributeNames.XsType).Value.Equals("AssemblyDef", StringComparison.Ordinal) ||
                    endpoints.Attribute(XmlAttributeNames.XsType).Value.Equals("XmlSchemaDef",
                        StringComparison.Ordinal));
            foreach (var element in endPointsWithBindingSettings)
            {
                var schemaIsActivated = element.Elements(XmlElementNames.SchemaIsActivated)
                    .FirstOrDefault();
                // An end point with SchemaIsActivated set to anything other than a parseable true
                // is left unchanged; an end point without that element is still upgraded.
                if (schemaIsActivated != null)
                {
                    var isActivated = false;
                    bool.TryParse(schemaIsActivated.Value, out isActivated);
                    if (!isActivated)
                        continue;
                }
                // When the old flag is missing or unparseable, disableSettings stays false, so
                // both new settings become "true". Example:
                // <DisableConstraintAndValueListForEnumerations>True</…> parses as true and
                // produces two "false" settings.
                var disableConstraints = element
                    .Elements(XmlElementNames.DisableConstraintAndValueListForEnumerations)
                    .FirstOrDefault();
                var disableSettings = false;
                if (disableConstraints != null)
                {
                    bool.TryParse(disableConstraints.Value, out disableSettings);
                    disableConstraints.Remove();
                }
                XElement bindSetting;
                XElement createSetting;
                if (disableSettings)
                {
                     bindSetting = new XElement(XmlElementNames.BindEnumerationFieldsToValueLists)
                        { Value = "false" };
                     createSetting = new XElement(XmlElementNames.CreateConstraintsForEnumerationFields)
                        { Value = "false" };
                    element.Add(bindSetting);
                    element.Add(createSetting);
                }
                else
                {
                     bindSetting = new XElement(XmlElementNames.BindEnumerationFieldsToValueLists)
                        { Value = "true" };
                     createSetting = new XElement(XmlElementNames.CreateConstraintsForEnumerationFields)
                        { Value = "true" };
                    element.Add(bindSetting);
                    element.Add(createSetting);
                }

                // The save happens once per upgraded end point; when no end point reaches this
                // line, the working XML is left as it was.
                upgraderState.UpdateWorkingXml(doc.ToString());
            }
        }

        /// <summary>
        /// Moves the Timeout and Retry entries of each Execute Web Service Operation action out of
        /// its legacy Attributes dictionary into TimeoutMs and Retry elements placed first in the
        /// action. Emptied containers are pruned. Actions that yielded no entry receive defaults
        /// for whichever of the two elements they lack.
        /// </summary>
        static void UpgradeWebServiceAttributesToXml(IUpgraderState upgraderState)
        {
            XNamespace ns = (XNamespace)UpgraderState.NamespaceUri;
            // These two template elements are shared across every action; each action receives
            // its own copies of them, so a later Value assignment changes only the template.
            var timeoutElementTemplate = new XElement(ns + nameof(WebServiceDef.TimeoutMs));
            var retryElementTemplate = new XElement(ns + nameof(WebServiceDef.Retry));

            var xDoc = XDocument.Load(upgraderState.GetXmlReader(), LoadOptions.PreserveWhitespace);
            // ToList fixes the set of actions before the loop edits their subtrees.
            var executeWebOperationActions = xDoc.Descendants(XmlElementNames.RuleElementDef)
                .Where(executeWebServiceActionDef => executeWebServiceActionDef.Attribute(XmlAttributeNames.XsType).Value.Equals("ExecuteWebServiceOperationActionDef"))
                .ToList();
            foreach (var element in executeWebOperationActions)
            {
                var modifiedXmlElements = new List<XElement>();
                var legacyAttributes = element.Element(XmlElementNames.Attributes);
                if (legacyAttributes != null )
                {
                    // Only children that carry attributes are examined; children without
                    // attributes are neither converted nor removed.
                    foreach (var attributeElement in legacyAttributes.Elements().Where(element1 => element1.HasAttributes).ToList())
                    {
                        var collectionElement = attributeElement.Element(XmlElementNames.Collection);
                        if (collectionElement != null)
                        {
                            foreach (var memberElement in collectionElement.Elements().ToList())
                            {
                                var keyAttribute = memberElement.Attribute(XmlAttributeNames.Key);
                                var valueAttribute = memberElement.Attribute(XmlAttributeNames.Value);
                                if (keyAttribute != null && valueAttribute != null)
                                {
                                    // Only these two keys are moved; members with other keys stay
                                    // in the collection. Example: Key="Timeout" Value="30000"
                                    // becomes a TimeoutMs element with 30000, and the member is
                                    // removed.
                                    switch (keyAttribute.Value)
                                    {
                                        case "Timeout":
                                            timeoutElementTemplate.Value = valueAttribute.Value;
                                            modifiedXmlElements.Add(timeoutElementTemplate);
                                            memberElement.Remove();
                                            continue;
                                        case nameof(WebServiceDef.Retry):
                                            retryElementTemplate.Value = valueAttribute.Value;
                                            modifiedXmlElements.Add(retryElementTemplate);
                                            memberElement.Remove();
                                            break;
                                    }
                                }
                            }
                            // A collection is removed once its last member has moved; the lookup
                            // that follows then finds none and removes the attribute element as
                            // well.
                            if(!collectionElement.HasElements)
                                collectionElement.Remove();
                        }

                        // Re-read because the previous block may have removed the collection; an
                        // attribute element with no Collection child is always removed, whether or
                        // not it had one at the start.
                        collectionElement = attributeElement.Element(XmlElementNames.Collection);
                        if (collectionElement == null)
                            attributeElement.Remove();
                    }

                    if (!legacyAttributes.HasElements)
                        legacyAttributes.Remove();
                }

                // Defaults apply only when nothing was migrated, so an action that yielded just
                // Timeout gets no Retry default. An action with no entries gets TimeoutMs 60000
                // and Retry 0, each added only when missing.
                if (!modifiedXmlElements.Any())
                {
                    if (element.Element(XmlElementNames.TimeoutMs) == null)
                    {
                        timeoutElementTemplate.Value = Convert.ToString(60000);
                        modifiedXmlElements.Add(timeoutElementTemplate);
                    }
                    if (element.Element(XmlElementNames.Retry) == null)
                    {
                        retryElementTemplate.Value = Convert.ToString(0);
                        modifiedXmlElements.Add(retryElementTemplate);
                    }
                }

                // The list holds the templates themselves, so the copies made here take the values
                // current at this point; a key seen twice yields two elements with the last value.
                if(modifiedXmlElements.Count > 0)
                    element.AddFirst(modifiedXmlElements.Select(modifiedXmlElement => new XElement(modifiedXmlElement)));
            }

            // Saved without formatting so the preserved whitespace from loading is not reindented.
            upgraderState.UpdateWorkingXml(xDoc.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Replaces each FireEventActionDef with an informational FireNotificationActionDef of the
        /// same name. The notification's message text joins each argument as its name followed by
        /// its formula in &lt;% %&gt;.
        /// </summary>
        static void UpgradeXmlBeforeDeserIfNectPreVer70FireEvents(IUpgraderState upgraderState)
        {
            XDocument xDoc = XDocument.Load(upgraderState.GetXmlReader(), LoadOptions.PreserveWhitespace);

            IEnumerable<XElement> fireEvents = xDoc.Descendants(XmlElementNames.RuleElementDef)
                .Where(fire => fire.Attribute(XmlAttributeNames.XsType).Value.Equals("FireEventActionDef", StringComparison.Ordinal));

            StringBuilder sb = new StringBuilder();
            // ToArray is needed because each event element is replaced inside the loop, which
            // would otherwise alter the sequence being enumerated.
            foreach (var evt in fireEvents.ToArray())
            {
                sb.Clear();
                foreach (XElement arg in evt.Descendants(XmlElementNames.FireEventActionArgDef))
                {
                    string separator = string.Empty;
                    StringBuilder fieldName = new StringBuilder();
                    XElement argName = arg.Element(XmlElementNames.ArgName);
                    if (argName != null)
                        fieldName.Append(argName.Value);

                    // Takes the first FormulaText under the argument; First throws when an
                    // argument has none, so each argument must contain one.
                    string formula = arg.Descendants(XmlElementNames.FormulaText).First().Value;
                    if (sb.Length > 0)
                        separator = "|";

                    // Example: arguments (Amount, "a+1") and (Code, "c") produce
                    // "Amount|<%a+1%>|Code|<%c%>"; a missing ArgName leaves an empty name before
                    // the bar.
                    sb.AppendFormat("{0}{1}|<%{2}%>", separator, fieldName, formula);
                }

                // The event's Name attribute names both the wrapper rule set and the action; First
                // throws when the attribute is absent.
                RuleSetDef def = new RuleSetDef(evt.Attributes(XmlAttributeNames.Name).First().Value);
                FireNotificationActionDef action = new FireNotificationActionDef(evt.Attributes(XmlAttributeNames.Name).First().Value);
                action.NotificationType = NotificationType.Informational;
                action.NotificationMessageText = sb.ToString();
                def.Rules.Add(action);

                // The notification is serialized inside a rule set so the XmlSerializer writes it
                // in the same RuleElementDef form the document uses, with the xsi prefix for its
                // type attribute.
                XmlSerializer ser = new XmlSerializer(typeof(RuleSetDef));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                XDocument newelm;
                using ( Stream s = new MemoryStream() )
                {
                    ser.Serialize(s, def, ns);
                    s.Seek(0, SeekOrigin.Begin);
                    newelm = XDocument.Load(s, LoadOptions.PreserveWhitespace);
                }

                // The event is replaced with every RuleElementDef found under the serialized rule
                // set's root, which holds the single action added above.
                if (newelm.Root != null)
                    evt.ReplaceWith(newelm.Root.Descendants(XmlElementNames.RuleElementDef));
            }

            upgraderState.UpdateWorkingXml(xDoc.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Serializes the definition's Services collection and returns its ServicesDef children,
        /// which carry the port and operation shapes imported from the WSDL. RuleException is
        /// raised when the serialized document has no root.
        /// </summary>
        public static List<XElement> GetServiceXmlElements(WebServiceDef webServiceDef)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WebServiceDef.ServicesDefCollection));
            XElement services;
            using (Stream s = new MemoryStream())
            {
                serializer.Serialize(s, webServiceDef.Services);
                s.Seek(0, SeekOrigin.Begin);
                services = XDocument.Load(s, LoadOptions.PreserveWhitespace).Root;
            }
            if (services == null)
                throw new RuleException("Unable to find Web Service definitions");

            return services.Elements(XmlElementNames.ServicesDef).ToList();
        }

        /// <summary>
        /// Builds a WebServiceDef from the old end-point XML and imports its WSDL through
        /// WebServiceDefController. On RuleException from the import, a WSDL-unavailable error is
        /// added to errors and null is returned, so callers skip that end point.
        /// </summary>
        public static WebServiceDef CreateWebServiceDefFromXml(XElement webServiceDefElement, string webServiceDefName, List<DefUpgradeError> errors)
        {
            // Legacy settings are stored as anyType dictionary items whose Key and Value
            // attributes name and hold the setting.
            var anyTypes = webServiceDefElement.Descendants(XmlElementNames.AnyType)
                .Where(attr => attr.Attribute(XmlAttributeNames.XsType).Value.Equals("XmlSerializableStringDictionaryItem"));
            
            var newWebServiceDef = new WebServiceDef(webServiceDefName);
            
            var wsdlUriElement = webServiceDefElement.Element(XmlElementNames.WsdlUri);
            if (wsdlUriElement != null)
                newWebServiceDef.WsdlUri = wsdlUriElement.Value;

            var serviceNameElement = webServiceDefElement.Element(XmlElementNames.ServiceName);
            if (serviceNameElement != null)
                newWebServiceDef.ServiceName = serviceNameElement.Value;

            var useEmbeddedWsdlElement = webServiceDefElement.Element(XmlElementNames.UseEmbeddedWsdl);
            // Only the exact text "true" enables the flag; SetEmbeddedWsdl below sets it again
            // from whether an EmbeddedWsdl element exists, so that presence decides the value used
            // by Import.
            newWebServiceDef.UseEmbeddedWsdl = useEmbeddedWsdlElement != null && useEmbeddedWsdlElement.Value.Equals("true");

            // Keys other than these three are ignored. Retry and Timeout go through
            // Convert.ToInt32, which throws FormatException on non-numeric text; that exception is
            // not the RuleException caught below.
            foreach (var anyType in anyTypes)
            {
                // Pull out valid items here
                switch (anyType.Attribute(XmlAttributeNames.Key).Value)
                {
                    case nameof(WebServiceDef.X509Certificate):
                        newWebServiceDef.X509Certificate = anyType.Attribute(XmlAttributeNames.Value).Value;
                        break;
                    case nameof(WebServiceDef.Retry):
                        newWebServiceDef.Retry = Convert.ToInt32(anyType.Attribute(XmlAttributeNames.Value).Value);
                        break;
                    case "Timeout":
                        newWebServiceDef.TimeoutMs = Convert.ToInt32(anyType.Attribute(XmlAttributeNames.Value).Value);
                        break;
                }
            }

            SetEmbeddedWsdl(webServiceDefElement, newWebServiceDef);

            try
            {
                // Import fetches or reads the WSDL and fills Services, which GetServiceXmlElements
                // later serializes.
                var wsController = new WebServiceDefController(newWebServiceDef);
                wsController.Import(newWebServiceDef.UseEmbeddedWsdl);
            }
            catch (RuleException)
            {
                errors.Add(new DefUpgradeError(newWebServiceDef.Name, newWebServiceDef.WsdlUri));
                return null;
            }
            return newWebServiceDef;
        }

        /// <summary>
        /// Migrates pre-70 web-service end points that have no Binding element and do have
        /// PortName. Each is rebuilt from its WSDL; for every old operation matched by name in the
        /// chosen port, the new header, input and output shapes are attached to the old operation.
        /// Each matching Execute Web Service action's mappings are then rewritten against those
        /// shapes. All errors are collected and reported together in one RuleException at the end.
        /// </summary>
        static void UpgradeXmlPreVer70_ExecuteWebServiceMappings(IUpgraderState upgraderState)
        {
            XDocument xDoc = XDocument.Load(upgraderState.GetXmlReader(), LoadOptions.PreserveWhitespace);
            if (xDoc.Root == null)
                return;

            List<DefUpgradeError> errors = new List<DefUpgradeError>();

            // Lazy query; it is enumerated in the loop below, after the action list has been
            // taken.
            IEnumerable<XElement> webServiceDefs = xDoc.Descendants(XmlElementNames.EndPointDef)
                .Where(endPoint => endPoint.Attribute(XmlAttributeNames.XsType).Value.Equals("WebServiceDef", StringComparison.Ordinal));

            // Actions are paired with their end point name once, up front; actions with a missing
            // or blank WebServiceEndPointName never take part.
            var webServiceActions = xDoc.Descendants(XmlElementNames.RuleElementDef)
                .Where(ruleElement => ruleElement.Attribute(XmlAttributeNames.XsType).Value.Equals("ExecuteWebServiceOperationActionDef", StringComparison.Ordinal))
                .Select(ruleElement => new { EndPointName = ruleElement.Element(XmlElementNames.WebServiceEndPointName), RuleElement = ruleElement })
                .Where(pair => pair.EndPointName != null && !string.IsNullOrWhiteSpace(pair.EndPointName.Value))
                .ToList();
            
            // Presence of a Binding descendant marks an end point already in the new format, so it
            // is skipped.
            foreach (var webServiceDef in webServiceDefs.Where(wsElement => !wsElement.Descendants(XmlElementNames.Binding).Any()))
            {
                XElement oldPortName = webServiceDef.Element(XmlElementNames.PortName);
                if (oldPortName == null)
                    continue;

                //Migrate to new XML on the fly for upgrade only...
                var webServiceDefName = webServiceDef.Attribute(XmlAttributeNames.Name).Value;
                // Null means the WSDL import failed; the error is already recorded, and this end
                // point and its actions stay unchanged.
                var newWebServiceDef = RuleApplicationUpgrader.CreateWebServiceDefFromXml(webServiceDef, webServiceDefName, errors);
                if (newWebServiceDef == null)
                    continue;

                // Actions are matched to the end point by exact, case-sensitive name.
                List<XElement> executeWebServiceActions = webServiceActions
                    .Where(pair => pair.EndPointName.Value.Equals(newWebServiceDef.Name, StringComparison.Ordinal))
                    .Select(pair => pair.RuleElement)
                    .ToList();

                // Picks the first PortDef in the imported services whose Name equals the old
                // PortName; without one, the end point is skipped with no error recorded.
                var portDef = RuleApplicationUpgrader.GetServiceXmlElements(newWebServiceDef).Descendants(XmlElementNames.PortDef)
                    .Select(portDef1 => new { newPortDef = portDef1, newPortDefName = portDef1.Element(XmlElementNames.Name) })
                    .Where(pair => pair.newPortDefName != null && pair.newPortDefName.Value.Equals(oldPortName.Value, StringComparison.Ordinal))
                    .Select(pair => pair.newPortDef)
                    .FirstOrDefault();
                    
                if (portDef == null)
                    continue;

                // Old operations are taken from under Operations and matched by Name to the new
                // port's OperationDef; unmatched operations are skipped silently.
                var oldOperations = webServiceDef.Elements(XmlElementNames.Operations).Descendants(XmlElementNames.OperationDef).ToList();
                foreach (var oldOperation in oldOperations)
                {
                    XElement oldOperationName = oldOperation.Element(XmlElementNames.Name);
                    if (oldOperationName == null)
                        continue;

                    var newOperationDef = portDef.Descendants(XmlElementNames.OperationDef)
                        .Select(newOperationDefElement => new { newOperationDefElement, newOperationDefName = newOperationDefElement.Element(XmlElementNames.Name)})
                        .Where(pair => pair.newOperationDefName != null && pair.newOperationDefName.Value.Equals(oldOperationName.Value, StringComparison.Ordinal))
                        .Select(pair => pair.newOperationDefElement)
                        .FirstOrDefault();
                    if (newOperationDef == null)
                        continue;

                    XElement responseHeaders = newOperationDef.Element(XmlElementNames.ResponseHeaders);
                    XElement requestHeaders = newOperationDef.Element(XmlElementNames.RequestHeaders);
                    XElement inputs = newOperationDef.Element(XmlElementNames.Inputs);
                    XElement outputs = newOperationDef.Element(XmlElementNames.Outputs);

                    // A null from a missing element is ignored by Add. The same variables are then
                    // passed as the new side to UpgradeTypeMappings, where a missing element holds
                    // no mappings, so an old mapping there is reported as missing.
                    oldOperation.Add(responseHeaders);
                    oldOperation.Add(requestHeaders);
                    oldOperation.Add(inputs);
                    oldOperation.Add(outputs);

                    // Only actions whose OperationName equals this operation's name are upgraded,
                    // and each mapping group present on the action is matched against the group of
                    // the same kind.
                    foreach (var executeWebServiceAction in executeWebServiceActions.Select(ruleElementDef => new { ruleElementDef, OperationName = ruleElementDef.Element(XmlElementNames.OperationName) })
                        .Where(pair => pair.OperationName != null && pair.OperationName.Value.Equals(oldOperationName.Value, StringComparison.Ordinal))
                        .Select(pair => pair.ruleElementDef))
                    {
                        XElement responseHeaderMappings = executeWebServiceAction.Element(XmlElementNames.ResponseHeaders);
                        XElement requestHeaderMappings = executeWebServiceAction.Element(XmlElementNames.RequestHeaders);
                        XElement inputMappings = executeWebServiceAction.Element(XmlElementNames.Inputs);
                        XElement outputMappings = executeWebServiceAction.Element(XmlElementNames.Outputs);
                        string executeActionName = executeWebServiceAction.Attribute(XmlAttributeNames.Name).Value;
                        if (responseHeaderMappings != null)
                            UpgradeTypeMappings(executeActionName, responseHeaderMappings, responseHeaders, errors);
                        if (requestHeaderMappings != null)
                            UpgradeTypeMappings(executeActionName, requestHeaderMappings, requestHeaders, errors);
                        if (inputMappings != null)
                            UpgradeTypeMappings(executeActionName, inputMappings, inputs, errors);
                        if (outputMappings != null)
                            UpgradeTypeMappings(executeActionName, outputMappings, outputs, errors);
                    }
                }

                // Saved once per end point that reaches this line, so any errors raised later
                // still leave the migrated end points in the working XML.
                upgraderState.UpdateWorkingXml(xDoc.ToString(SaveOptions.DisableFormatting));
            }

            // Errors are split by kind; the "1) " and "2) " prefixes appear only when both kinds
            // are present. For example, two end points with no WSDL and no mapping errors give one
            // unnumbered section listing both end points.
            if (errors.Any())
            {
                var wsdlUnavailableErrors = errors.Where(error => error.WsdlUnavailable).ToList();
                var missingFieldErrors = errors.Where(error => !error.WsdlUnavailable).ToList();

                var sb = new StringBuilder();
                if (wsdlUnavailableErrors.Count > 0)
                {
                    sb.AppendFormat("{0}Unable to upgrade the following Web Service End Points because the source WSDL is not embedded or available to download:", missingFieldErrors.Any() ? "1) " : "").AppendLine().AppendLine();
                    foreach (var webServiceError in wsdlUnavailableErrors)
                    {
                        sb.AppendFormat("{0}: {1}", webServiceError.DefName, webServiceError.WsdlUri).AppendLine();
                    }
                    sb.AppendLine().AppendLine("To resolve this, either:");
                    sb.AppendLine("\ta) Make sure the WSDL is available from the following URI(s) during this upgrade");
                    sb.AppendLine("\tb) Open the Rule Application in irAuthor v4.1, select the 'Embed WSDL' option and click the 'Reload' button for each WebService End Point listed above. After saving the Rule Application, attempt to open it again in the latest version of irAuthor.");
                    sb.AppendLine();
                }

                if (missingFieldErrors.Count > 0)
                {
                    sb.AppendFormat("{0}Unable to upgrade the following Execute Web Service actions because a Field mapping was missing:", wsdlUnavailableErrors.Any() ? "2) " : "").AppendLine().AppendLine();
                    foreach (var webServiceError in missingFieldErrors)
                    {
                        sb.AppendFormat("{0}: {1} ({2})", webServiceError.DefName, webServiceError.MissingMappedField, webServiceError.MissingMappedFieldDataType).AppendLine();
                    }
                    sb.AppendLine().AppendLine("Please contact IxbeLix Support to resolve these Field mapping issues.");
                    sb.AppendLine();
                }

                throw new RuleException(sb.ToString());
            }
        }

        /// <summary>
        /// Rebuilds one mapping group of an action from the new shape. Each old TypeMapping is
        /// matched by Name to a new one. When all match, the old container's content is replaced
        /// with the matched new mappings. When one fails, an error is recorded and the method
        /// returns, leaving the old container unchanged.
        /// </summary>
        static void UpgradeTypeMappings(string executeActionName, XElement oldTypeMappings, XElement newTypeMappings, List<DefUpgradeError> errors)
        {
            // A missing new group counts as holding no mappings, so every old mapping in it
            // becomes an error.
            List<XElement> newTypeMappingList = newTypeMappings == null ? new List<XElement>() : newTypeMappings.Elements(XmlElementNames.TypeMapping).ToList(); 
            // Keyed by the Name attribute; ToDictionary throws ArgumentException when two old
            // mappings share a name, and a mapping without Name throws while the key is read.
            Dictionary<string, XElement> oldTypeMappingList = oldTypeMappings.Elements(XmlElementNames.TypeMapping).ToDictionary(element => element.Attribute(XmlAttributeNames.Name).Value);
            List<XElement> xsiNilFields = new List<XElement>();

            foreach (var pair in oldTypeMappingList)
            {
                string oldTypeMappingName = pair.Key;
                var oldTypeMappingDataTypeElement = pair.Value.Element(XmlElementNames.DataType);
                var newTypeMapping = newTypeMappingList.FirstOrDefault(mapping => mapping.Attribute(XmlAttributeNames.Name).Value.Equals(oldTypeMappingName, StringComparison.Ordinal));
                // An unmatched old mapping is tolerated only as a Boolean "...Specified" companion
                // whose base field also exists in the old group.
                if (newTypeMapping == null)
                {
                    if (oldTypeMappingName.EndsWith("Specified", StringComparison.Ordinal) && oldTypeMappingDataTypeElement != null && oldTypeMappingDataTypeElement.Value.Equals("Boolean", StringComparison.Ordinal))
                    {
                        // Example: "AgeSpecified" of type Boolean becomes "Age"; when "Age" is
                        // another old mapping, the companion is skipped and does not appear in the
                        // rebuilt group.
                        var fieldName = oldTypeMappingName.Replace("Specified", "");
                        if(!string.IsNullOrWhiteSpace(fieldName) && oldTypeMappingList.ContainsKey(fieldName))
                        {
                            continue;
                        }
                        else
                        {
                            errors.Add(new DefUpgradeError(executeActionName, oldTypeMappingName, oldTypeMappingDataTypeElement.Value));
                            return;
                        }
                    }
                    else
                    {
                        errors.Add(new DefUpgradeError(executeActionName, oldTypeMappingName, oldTypeMappingDataTypeElement == null ? "<Unknown DataType>" : oldTypeMappingDataTypeElement.Value));
                        return;
                    }                
                }
                else
                {
                    // Collected before the field check so the rebuilt group keeps the new mapping;
                    // it is only written back if every mapping succeeds.
                    xsiNilFields.Add(newTypeMapping);

                    // Field mappings are compared only when the new mapping declares a DataType;
                    // otherwise the new mapping is accepted as is.
                    if (newTypeMapping.Element(XmlElementNames.DataType) != null)
                    {
                        if (!UpgradeFieldMappings(executeActionName, pair.Value.Element(XmlElementNames.FieldMappings), newTypeMapping.Element(XmlElementNames.FieldMappings), errors))
                            return;
                    }
                }
            }

            // RemoveAll clears the old container's attributes as well as its children, then the
            // matched new mappings are appended in the order they were found.
            oldTypeMappings.RemoveAll();
            foreach (var typeMapping in xsiNilFields)
            {
                oldTypeMappings.Add(typeMapping);
            }
        }

        /// <summary>
        /// Checks that every old FieldMapping with a MappedPath has a new one with the same
        /// MappedPath, and copies the old FieldPath value into it. Child mappings are checked
        /// recursively. It returns false after recording the first mismatch, and true when both
        /// sides are null or all paths match.
        /// </summary>
        static bool UpgradeFieldMappings(string executeActionName, XElement oldFieldMappings, XElement newFieldMappings, List<DefUpgradeError> errors)
        {
            if (oldFieldMappings == null && newFieldMappings == null) return true;
            if (newFieldMappings == null ) // Field mappings removed during upgrade (eg, empty XsiNil)
            {
                // The reported path and type come from the first MappedPath and DataType directly
                // under the old container, or placeholder text when there are none.
                errors.Add(new DefUpgradeError(executeActionName, 
                    oldFieldMappings.Elements(XmlElementNames.MappedPath).Any() ? oldFieldMappings.Elements(XmlElementNames.MappedPath).First().Value : "<Unknown MappedPath>", 
                    oldFieldMappings.Elements(XmlElementNames.DataType).Any() ? oldFieldMappings.Elements(XmlElementNames.DataType).First().Value : "<Unknown DataType>" ));
                return false;
            }
            // With no old mappings there is nothing to carry over, whatever the new side holds.
            if (oldFieldMappings == null) return true;

            foreach (var oldFieldMapping in oldFieldMappings.Elements(XmlElementNames.FieldMapping))
            {
                XElement oldMappedPath = oldFieldMapping.Element(XmlElementNames.MappedPath);
                if (oldMappedPath == null)
                    continue;
                XElement xpath = oldFieldMapping.Element(XmlElementNames.FieldPath);
                // MappedPath values are compared with ordinal string equality; the first new
                // mapping with an equal path is used.
                var newFieldMapping =
                    newFieldMappings.Elements(XmlElementNames.FieldMapping)
                        .FirstOrDefault(fieldMapping =>
                        {
                            var newMappedPath = fieldMapping.Element(XmlElementNames.MappedPath);
                            return newMappedPath != null && newMappedPath.Value.Equals(oldMappedPath.Value);
                        });
                if (newFieldMapping == null)
                {
                    errors.Add(new DefUpgradeError(executeActionName, oldMappedPath.Value, oldFieldMapping.Element(XmlElementNames.DataType) != null ? oldFieldMapping.Element(XmlElementNames.DataType).Value : "<Unknown DataType>"));
                    return false;
                }
                else
                {
                    // The old FieldPath wins, so any expression the user had is kept; when either
                    // side lacks FieldPath, nothing is copied.
                    var newXpath = newFieldMapping.Element(XmlElementNames.FieldPath);
                    if (xpath != null && newXpath != null)
                        newXpath.SetValue(xpath.Value);

                    // Recursion follows nested FieldMappings under the old mapping and compares
                    // them with the new mapping's nested group, which may be null and then
                    // triggers the error branch above.
                    var childMappings = oldFieldMapping.Element(XmlElementNames.FieldMappings);
                    if (childMappings != null)
                    {
                        var complexTypeElement = oldFieldMapping.Element(XmlElementNames.DataType);
                        // System.Nullable`1 is reported by old implementations of the web service engine.
                        // Assuming if a complex type is being upgraded that it's an actual complex type
                        // and won't be a null value, so the check is skipped.
                        if (complexTypeElement == null || !complexTypeElement.Value.Equals("Nullable`1", StringComparison.Ordinal))
                        {
                            if (
                                !UpgradeFieldMappings(executeActionName, childMappings,
                                    newFieldMapping.Element(XmlElementNames.FieldMappings), errors))
                                return false;
                        }
                    }
                }
            }
            return true;
        }

        #region WSDL

        /// <summary>
        /// Sets UseEmbeddedWsdl from whether the old XML has an EmbeddedWsdl element. When it does,
        /// each child is deserialized into an EmbeddedXmlSchema and the array is stored on the
        /// definition. An empty EmbeddedWsdl element yields an empty array.
        /// </summary>
        static void SetEmbeddedWsdl(XElement webservice, WebServiceDef webServiceDef)
        {
            var embeddedwsdl = webservice.Element(XmlElementNames.EmbeddedWsdl);
            webServiceDef.UseEmbeddedWsdl = embeddedwsdl != null;

            if (webServiceDef.UseEmbeddedWsdl)
            {
                List<EmbeddedXmlSchema> schemas = new List<EmbeddedXmlSchema>();
                // Old versions of WebServiceDef allowed for null to be an embedded wsdl, but the constructor always creates one
                if (embeddedwsdl != null)
                {
                    foreach (XElement schema in embeddedwsdl.Elements())
                    {
                        // Each schema is reparsed on its own and only its root element loses its
                        // namespace, since the false argument stops RemoveNamespace after the
                        // root.
                        XDocument doc = RemoveNamespace(XDocument.Parse(schema.ToString(SaveOptions.DisableFormatting),
                            LoadOptions.PreserveWhitespace), false);
                        if (doc.Root != null)
                        {
                            using (StringReader strReader = new StringReader(doc.Root.ToString(SaveOptions.DisableFormatting)))
                            {
                                using (XmlReader xmlReader = XmlReader.Create(strReader))
                                {
                                    // Deserialization throws InvalidOperationException when a
                                    // child does not fit EmbeddedXmlSchema; nothing here catches
                                    // it.
                                    var ser = new XmlSerializer(typeof(EmbeddedXmlSchema));
                                    var xsdSchema = (EmbeddedXmlSchema)ser.Deserialize(xmlReader);
                                    schemas.Add(xsdSchema);
                                }
                            }
                        }

                    }
                }

                EmbeddedXmlSchema[] embeddedxmlschemas = schemas.ToArray();
                webServiceDef.EmbeddedWsdl = embeddedxmlschemas;
            }
        }

        /// <summary>
        /// Moves the element name into no namespace, drops its xmlns declarations and re-creates
        /// namespaced attributes under their local names. Example: &lt;xs:schema xmlns:xs="…"
        /// xs:lang="en"&gt; becomes &lt;schema lang="en"&gt;. Child elements are not touched.
        /// </summary>
        static void RemoveNamespace(XElement xElement)
        {
            if (xElement.Name.Namespace != XNamespace.None)
                xElement.Name = XNamespace.None.GetName(xElement.Name.LocalName);
            // ReplaceAttributes skips the null entries, which is how declarations are dropped
            // while other attributes keep their order.
            if (xElement.Attributes().Any(a => a.IsNamespaceDeclaration || a.Name.Namespace != XNamespace.None))
                xElement.ReplaceAttributes(xElement.Attributes().Select(a =>
                    a.IsNamespaceDeclaration
                        ? null
                        : a.Name.Namespace != XNamespace.None
                            ? new XAttribute(XNamespace.None.GetName(a.Name.LocalName), a.Value)
                            : a));
        }

        /// <summary>
        /// With removeDescendantNamespaces true, every element is stripped. With false, only the
        /// root is: DescendantsAndSelf yields the root first, and the next element has a parent,
        /// which ends the loop.
        /// </summary>
        static XDocument RemoveNamespace(XDocument xdoc, bool removeDescendantNamespaces)
        {
            if (xdoc.Root == null) return xdoc;
            foreach (XElement xElement in xdoc.Root.DescendantsAndSelf())
            {
                if (removeDescendantNamespaces)
                    RemoveNamespace(xElement);
                else
                {
                    if (xElement.Parent != null) break;
                    RemoveNamespace(xElement);
                }
            }

            return xdoc;
        }

        #endregion

        /// <summary>
        /// Converts rule-set Fields lists into Parameters lists. A streaming pass first checks for
        /// any Fields start element inside RuleSets, and returns without loading a DOM when there
        /// is none. Otherwise the document is loaded, and each Fields under a RuleSetDefBase under
        /// RuleSets is replaced with a Parameters element built from its FieldDefs.
        /// </summary>
        static void UpgradeXmlBeforeDeserIfNecPreVer55(IUpgraderState upgraderState)
        {
            // Find if rule apppliation contains any /RuleSets/.../RuleSetDefBase/Fields elements that we need to upgrade
            //	If not, do nothing
            using (XmlReader xmlReader = upgraderState.GetXmlReader())
            {
                // Keep track of all /RuleSets/.../RuleSetDefBase/Fields nodes found.
                List<int /*DocumentNodeNumber*/> docNodeNumbersOfAllFieldsFoundInsideRuleSetDefBase = new List<int>();
                // Keep track of all document node numbers (independent of nodeType, which may change during the 'read' loop).
                int docNodeCount = 0;

                // Node numbers are recorded for each Fields found, but only whether the list ends
                // up empty decides what follows.
                while ( !xmlReader.EOF )
                {
                    xmlReader.Read(); ++docNodeCount;
                    xmlReader.MoveToContent();

                    if ( xmlReader.LocalName.Equals("RuleSets", StringComparison.Ordinal) && xmlReader.IsStartElement() )
                    {
                        // Depth of the RuleSets start tag; the inner loop reads until the reader
                        // leaves that subtree, so an empty <RuleSets/> ends it after one read.
                        int ruleSetsNodeDepth = xmlReader.Depth;
                        do
                        {
                            xmlReader.Read(); ++docNodeCount;
                            xmlReader.MoveToContent();

                            // Any Fields start element inside RuleSets is counted here, while the
                            // rewrite below touches only Fields under a RuleSetDefBase element.
                            if ( xmlReader.LocalName.Equals("Fields", StringComparison.Ordinal) && xmlReader.IsStartElement() )
                                docNodeNumbersOfAllFieldsFoundInsideRuleSetDefBase.Add(docNodeCount);
                        } while ( xmlReader.Depth > ruleSetsNodeDepth );
                    }
                }

                // Returning here leaves the working XML unchanged.
                if ( docNodeNumbersOfAllFieldsFoundInsideRuleSetDefBase.Count == 0 )
                    return;
            }

            // Create a read position upgrader target; we use 'xDoc.ToString()' once when done; no need to set the DOM and then make use of it.
            using ( XmlReader xmlReader = upgraderState.GetXmlReader() )
            {
                XDocument xDoc;
                try
                {
                    // The reader is disposed as soon as the document is loaded; the using block
                    // disposes it again.
                    xDoc = XDocument.Load(xmlReader);
                }
                finally
                {
                    xmlReader.Dispose();
                }

                // Starts from the first RuleApplicationDef, with or without the upgrader
                // namespace, and visits each RuleSets below it.
                foreach ( XElement ruleSetsNode in Utility.DescendantsWithOrWithoutNamespace(Utility.DescendantsWithOrWithoutNamespace(xDoc, "RuleApplicationDef", UpgraderState.NamespaceUri).FirstOrDefault(), "RuleSets", UpgraderState.NamespaceUri) )
                {
                    foreach ( XElement ruleSetDefBaseNode in Utility.DescendantsWithOrWithoutNamespace(ruleSetsNode, "RuleSetDefBase", UpgraderState.NamespaceUri) )
                    {
                        // Copied into a list first because ReplaceWith detaches the Fields node,
                        // which would disturb a live descendant query.
                        var fieldsNodes = new List<XElement>(Utility.DescendantsWithOrWithoutNamespace(ruleSetDefBaseNode, "Fields", UpgraderState.NamespaceUri));
                        for ( int i=0; i < fieldsNodes.Count; ++i )
                        {
                            XElement parametersNode = UpgradeRuleSetFieldsNodeToParametersNode(fieldsNodes[i]);

                            fieldsNodes[i].ReplaceWith(parametersNode);
                        }
                    }
                }

                upgraderState.UpdateWorkingXml(xDoc.ToString(SaveOptions.DisableFormatting));
            }
        }
        /// <summary>
        /// Builds a Parameters element holding one RuleSetParameterDef per FieldDef descendant.
        /// Each gets a new Guid and copies Name, DataType and DataTypeEntityName. The Name,
        /// DataType and DataTypeEntityName attributes must exist, since their values are read
        /// directly.
        /// </summary>
        static XElement UpgradeRuleSetFieldsNodeToParametersNode(XElement fieldsNode)
        {
            XElement parametersNode = new XElement(XmlElementNames.Parameters);
            foreach( XElement fieldDef in Utility.DescendantsWithOrWithoutNamespace(fieldsNode, "FieldDef", UpgraderState.NamespaceUri) )
            {
                XElement parameterDef = new XElement(XmlElementNames.RuleSetParameterDef);
                    parameterDef.SetAttributeValue("Guid", Guid.NewGuid());
                    parameterDef.SetAttributeValue("Name", fieldDef.Attribute("Name").Value);
                    string dataType = fieldDef.Attribute("DataType").Value;
                    // EntityReference parameters become Entity parameters; other type names are
                    // copied as they are. Example: DataType="EntityReference" yields
                    // DataType="Entity".
                    parameterDef.SetAttributeValue("DataType", dataType == DataType.EntityReference.ToString() ? DataType.Entity.ToString() : dataType );
                    parameterDef.SetAttributeValue("DataTypeEntityName", fieldDef.Attribute("DataTypeEntityName").Value);
                    // Any DefaultValue descendant of the field, whatever its content, sets
                    // AutoCreate to true; a field without one gets no AutoCreate attribute.
                    foreach ( XElement defaultValue in Utility.DescendantsWithOrWithoutNamespace(fieldDef, "DefaultValue", UpgraderState.NamespaceUri) )
                    {
                        if ( defaultValue != null )
                            parameterDef.SetAttributeValue("AutoCreate", true);
                    }
                    parametersNode.Add(parameterDef);
            }
            return parametersNode;
        }

        /// <summary>
        /// Uses the caller's reader to look for a DataElementDef whose type attribute is TableDef,
        /// followed later by an element whose type ends in ":dateTime". Only when such a pair is
        /// found does it load the document and let TableSettings.RemoveTimeAndTzPortionsIfNec
        /// adjust each InlineDataSet under TableSettings.
        /// </summary>
        static void UpgradeXmlBeforeDeserIfNecPreVer42(XmlReader reader, IUpgraderState upgraderState)
        {
            bool isDateTimeFoundInsideTable = false;
            // The outer scan stops at end of input or once a dateTime has been found.
            while( !reader.EOF && isDateTimeFoundInsideTable == false )
            {
                reader.Read();
                reader.MoveToContent();
                if( reader.IsStartElement() && reader.LocalName.Equals("DataElementDef", StringComparison.Ordinal) )
                {
                    bool isTable = false;
                    // Any attribute with local name "type" counts, whatever its prefix, so both
                    // xsi:type and an unprefixed type match.
                    while( reader.MoveToNextAttribute() )
                    {
                        if( reader.LocalName.Equals("type", StringComparison.Ordinal) && reader.Value != null && reader.Value.Equals("TableDef", StringComparison.Ordinal) )
                        {
                            isTable = true;
                            break;
                        }
                    }
                    if( isTable )
                    {
                        // This inner scan is not bounded by the table's end tag; it continues to
                        // the end of the document, so a dateTime element anywhere after the first
                        // table also sets the flag.
                        while( !reader.EOF && isDateTimeFoundInsideTable == false )
                        {
                            reader.Read();
                            reader.MoveToContent();
                            if( reader.IsStartElement() && reader.LocalName.Equals("element", StringComparison.Ordinal) )
                            {
                                while( reader.MoveToNextAttribute() )
                                {
                                    // Matches any prefix, for example "xs:dateTime" or
                                    // "xsd:dateTime", but not an unprefixed "dateTime".
                                    if( reader.LocalName.Equals("type", StringComparison.Ordinal) && reader.Value != null && reader.Value.EndsWith(":dateTime", StringComparison.Ordinal) )
                                    {
                                        isDateTimeFoundInsideTable = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if( !isDateTimeFoundInsideTable )
                return;                 // rule application does not contain any Tables with datetimes; nothing needs to be be adjusted here.

            // Create a read position upgrader target; we use 'xDoc.ToString()' once when done; no need to set the DOM and then make use of it.
            using( XmlReader xmlReader = upgraderState.GetXmlReader() )
            {
                XDocument xDoc;
                xDoc = XDocument.Load(xmlReader);

                // Both levels are found with or without the upgrader namespace; the adjustment
                // acts on the inline data set node in place before the document is saved.
                foreach( XElement tableSettingsNode in Utility.DescendantsWithOrWithoutNamespace(xDoc, "TableSettings", UpgraderState.NamespaceUri) )
                {
                    foreach( XElement inlineDataSetNode in Utility.DescendantsWithOrWithoutNamespace(tableSettingsNode, "InlineDataSet", UpgraderState.NamespaceUri) )
                    {
                        TableSettings.RemoveTimeAndTzPortionsIfNec(inlineDataSetNode);
                    }
                }
                upgraderState.UpdateWorkingXml(xDoc.ToString());
            }
        }

        /// <summary>
        /// Treats a deserialized application with no entities, data elements or end points as one
        /// whose XML lacked the expected namespace. It re-namespaces the working XML, deserializes
        /// again and reports that through isRenameSpace. Otherwise the input object is returned
        /// unchanged.
        /// </summary>
        protected RuleApplicationDef CheckReNameSpaceUpgradeCond(RuleApplicationDef ruleAppDef, IUpgraderState upgraderState, out bool isRenameSpace)
        {
            isRenameSpace = false;
            // All three counts must be zero; a single entity, data element or end point keeps the
            // original object.
            if (ruleAppDef.Entities.Count == 0 && ruleAppDef.DataElements.Count == 0 && ruleAppDef.EndPoints.Count == 0)
            {
                isRenameSpace = true;
                // We need to rename nameSpace and need to deserialize again so we can access data.
                ruleAppDef = SetIxbeLixNamespace(upgraderState);
            }

            return ruleAppDef;
        }

        /// <summary>
        /// Rewrites the working XML into RuleApplicationDef's namespace, stores it as the new
        /// working XML, then deserializes it; GetRenamespacedXmlToWriter raises RuleException when
        /// the type declares no namespace.
        /// </summary>
        static RuleApplicationDef SetIxbeLixNamespace(IUpgraderState upgraderState)
        {
            var sb = new System.Text.StringBuilder();
            string xmlStr;
            using (var xr = upgraderState.GetXmlReader())
            {
                xr.MoveToContent();
                // The writer targets a StringBuilder, so the string passed to UpdateWorkingXml is
                // the re-namespaced document as written here.
                var xwSettings = new XmlWriterSettings { Encoding = Encoding.UTF8 };
                using (var xw = XmlWriter.Create(sb, xwSettings))
                {
                    GetRenamespacedXmlToWriter(xr, xw, typeof(RuleApplicationDef));
                }
            }
            xmlStr = sb.ToString();
            // The state is updated before deserializing, so later steps read the re-namespaced XML
            // even if the deserialization below throws.
            upgraderState.UpdateWorkingXml(xmlStr);
            return (RuleApplicationDef)XmlSerializationUtility.GetObjectFromXmlString(xmlStr, typeof(RuleApplicationDef));
        }

        /// <summary>
        /// Fallback used after deserialization has thrown thrownEx. It drops UpgraderMessageList
        /// and Services from the root and re-namespaces the document if FeatureVersion is not
        /// found. It then picks an upgrade path by feature version and stamps that version on the
        /// result. When the document has no root, null is returned.
        /// </summary>
        protected RuleApplicationDef UpgradeFromFeatureVersion(XDocument xdoc, Exception thrownEx, IUpgraderState upgraderState)
        {
            RuleApplicationDef result = null;

            if (xdoc.Root != null)
            {
                XElement featureVerElm = xdoc.Root.Element(XmlElementNames.FeatureVersion);

                // Both elements are removed before any of the deserialization attempts below.
                var warningsElm = xdoc.Root.Element(XmlElementNames.UpgraderMessageList);
                if (warningsElm != null) warningsElm.Remove();

                var servicesElm = xdoc.Root.Element(XmlElementNames.Services);
                if (servicesElm != null) servicesElm.Remove();

                // A missing FeatureVersion under the namespaced name suggests unqualified
                // elements, so the copy is re-namespaced and the lookup repeated.
                if (featureVerElm == null)
                {
                    using (var xr = System.Xml.XmlReader.Create(new StringReader(xdoc.ToString())))
                    {
                        xdoc = SetIxbeLixNamespaceWithoutDefDeserialize(xr);
                    }
                    featureVerElm = xdoc.Root.Element(XmlElementNames.FeatureVersion);
                }

                // A document that still has no FeatureVersion is handled as version 0 here and
                // then rejected after the switch.
                int featVer = featureVerElm == null ? 0 : Convert.ToInt32(featureVerElm.Value);
                switch (featVer)
                {
                    // Versions 0 and 1 stored these boolean attributes in other casing;
                    // lowercasing gives "true"/"false" (for example "True" becomes "true") before
                    // the legacy loader reads them.
                    case 0:
                    case 1:
                        {
                            foreach( string attrib in new[] { "IsCollection", "IsCalculated", "IndentCollectionMemberXml", "ExcludeFromXmlState" } )
                            {
                                string nameToFind = attrib;
                                foreach( XAttribute attr in xdoc.Root.Descendants().Attributes().Where(a => a.Name.LocalName == nameToFind) )
                                {
                                    attr.Value = attr.Value.ToLower();
                                }
                            }

                            result = new LoadLegacyDocumentUpgrader(xdoc).Load();
                            break;
                        }
                    // Versions 7 to 10 go through the dynamic value list upgrade; a failure there
                    // is rethrown as RuleException whose message also carries the original
                    // deserialization message.
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        try
                        {
                            result = RuleApplicationUpgraders.UpgradeToDynamicValueListsOnDeserializeError(xdoc);
                        }
                        catch (Exception ex)
                        {
                            throw new RuleException(ex.Message + " (" + thrownEx.Message + ")");
                        }
                        break;

                    // Versions 2 to 6 and 11 upward land here. Each cleanup that changes the
                    // document triggers a fresh deserialization plus an upgrader message; when
                    // neither applies, only the Execute Web Service reference case is accepted,
                    // with the original message kept as a warning.
                    default:
                        try
                        {
                            // Returns true when irInteract content was found and removed, which
                            // makes the cleaned document worth deserializing again.
                            bool irInteractItems = RuleApplicationUpgraders.CleanIrInteractDefsinRuleAppXml(xdoc);
                            if (irInteractItems)
                            {
                                result = (RuleApplicationDef)XmlSerializationUtility.GetObjectFromXmlString(xdoc.ToString(), typeof(RuleApplicationDef), false);
                                result._upgraderMessageList.Add(string.Format("irInterAct is no longer supported.{0}All related items like UIElements Nodes,Actions like 'ClosePopupAction' and 'ShowPopupAction' are removed from the ruleapp during Upgrade.", Environment.NewLine));
                            }

                            // Runs even after the previous cleanup; when it also changes the
                            // document, result is replaced by a new deserialization of the
                            // twice-cleaned XML.
                            bool providerStateExists = RuleApplicationUpgraders.RemoveProviderState(xdoc);
                            if (providerStateExists)
                            {
                                result = (RuleApplicationDef)XmlSerializationUtility.GetObjectFromXmlString(xdoc.ToString(), typeof(RuleApplicationDef), false);
                                result._upgraderMessageList.Add(string.Format("ProviderState is no longer supported.{0}All elements with ProviderState will now be designated as EntityState.", Environment.NewLine));
                            }
                            // With no cleanup applied, the original failure stands unless its
                            // message names an Execute Web Service action reference.
                            if (result == null )
                            {
                                if( thrownEx.Message.Contains("Execute Web Service action referencing") )
                                {
                                    result = (RuleApplicationDef)XmlSerializationUtility.GetObjectFromXmlString(xdoc.ToString(), typeof(RuleApplicationDef), false);
                                    result.UpgraderWarnings.Add(thrownEx.Message);
                                }
                                else
                                    throw thrownEx;
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure in this branch, including the rethrow above, surfaces as
                            // the original deserialization exception.
                            throw thrownEx;
                        }
                        break;
                }

                // Reached only by documents without FeatureVersion after re-namespacing, which
                // were handled as version 0 above.
                if (featureVerElm == null)
                    throw new RuleException("Could not locate FeatureVersion ixbelix application XML");

                // The version stored is the one read from the document, not the current version.
                if (result != null)
                    result.FeatureVersion = featVer;

            }
            return result;
        }

        /// <summary>
        /// Same re-namespacing as SetIxbeLixNamespace, but it returns the rewritten XML as an
        /// XDocument and neither deserializes it nor updates the upgrader state.
        /// </summary>
        static XDocument SetIxbeLixNamespaceWithoutDefDeserialize(XmlReader rdr)
        {
            rdr.MoveToContent();
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings xws = new XmlWriterSettings { Encoding = Encoding.UTF8 };

            using (XmlWriter wdr = XmlWriter.Create(sb, xws))
            {
                GetRenamespacedXmlToWriter(rdr, wdr, typeof(RuleApplicationDef));
            }

            return XDocument.Load(new StringReader(sb.ToString()));
        }

        /// <summary>
        /// For applications below feature version 36, runs the classification short name, entity
        /// notification and entity action upgrades. It then reserializes the result so the
        /// attribute upgrade can work on the updated XML. It returns null for newer applications,
        /// so callers must treat null as "no change".
        /// </summary>
        protected static RuleApplicationDef UpgradePreAsimovApps_NoDeserializationErrors(RuleApplicationDef ret, string xml)
        {
            // Example: FeatureVersion 35 takes this branch; 36 and higher return null at the end.
            if (ret.FeatureVersion < 36)
            {
                var result = RuleApplicationUpgraders.UpgradeClassificationDefShortNames(xml, ret);
                result = RuleApplicationUpgraders.UpgradeEntityNotifications(xml, result);
                result = RuleApplicationUpgraders.UpgradeEntityActions(result);
                xml = XmlSerializationUtility.ObjectToXML(result);

                // A null from the attribute upgrade keeps the result of the earlier steps.
                RuleApplicationDef ra = RuleApplicationUpgraders.UpgradeAttributes(xml, result._upgraderMessageList);
                if (ra != null)
                    result = ra;
                return result;
            }
            return null;
        }

        // N.B.: We could do this without needing the base RuleApplicationDef, except that we would need all name values for DataDefBase instances, too;
        //  seems heavy-handed at this time.
        protected static void UpdateFromLegacyElementNames(XDocument xdoc, RuleApplicationDef ruleApp)
        {
            // Copies name texts from the XML onto the deserialized object. The root's Name element
            // must exist, since its value is read directly.
            var xrootApp = xdoc.Root;
            if( xrootApp == null )
                return;

            ruleApp.Name = xrootApp.Element(XmlElementNames.Name).Value;

            XElement xEntities = xrootApp.Element(XmlElementNames.Entities);
            if( xEntities != null )
            {
                // Names are assigned by position: the i-th Name found under an EntityDef goes to
                // Entities[i]. Positions line up only when every EntityDef has a Name child and
                // the object's list is in document order.
                var xentities = xEntities.Elements(XmlElementNames.EntityDef).Elements(XmlElementNames.Name);
                for( int i=0; i < xentities.Count(); ++i )
                    ruleApp.Entities[i].Name = xentities.ElementAt(i).Value;
            }

            XElement xCategories = xrootApp.Element(XmlElementNames.Categories);
            if( xCategories != null )
            {
                // Categories follow the same positional rule as entities above.
                var xcategories = xCategories.Elements(XmlElementNames.CategoryDef).Elements(XmlElementNames.Name).ToList();
                for( int i=0; i < xcategories.Count(); ++i )
                    ruleApp.Categories[i].Name = xcategories.ElementAt(i).Value;
            }
        }

        /// <summary>
        /// Delegates to the UpgradeCollectionIndent class and saves its output.
        /// </summary>
        private static void UpgradeCollectionIndent(IUpgraderState upgraderState)
        {
            // Unlike most steps, the document is loaded with LoadOptions.None, so insignificant
            // whitespace is not kept.
            var upgrader = new UpgradeCollectionIndent(XDocument.Load(upgraderState.GetXmlReader(), LoadOptions.None));
            XDocument xdoc = upgrader.Load();
            upgraderState.UpdateWorkingXml(xdoc.ToString());
        }

        /// <summary>
        /// Rewrites GetAttribute calls in formula texts into the matching procedural functions.
        /// Each call's first argument is lowercased and looked up in getAttrParameters. The
        /// function at the same index in proceduralFunctions replaces the keyword, and the quoted
        /// parameter, commas and spaces are removed. Example: GetAttribute("Name", Customer)
        /// becomes GetName(Customer).
        /// </summary>
        private static void UpgradeGetAttribute(IUpgraderState upgraderState)
        {
            var xdoc = XDocument.Load(upgraderState.GetXmlReader(), LoadOptions.PreserveWhitespace);
            var keyWord = "GetAttribute";
            // Only formula texts containing "GetAttribute(" are rewritten; the ToArray below fixes
            // the set before values change.
            var calcFormulaTexts = xdoc.Descendants(XmlElementNames.FormulaText)
                .Where(calcFormulaText => calcFormulaText.Value.Contains(keyWord + "("));

            var sb = new StringBuilder();
            // The two lists must stay parallel; index i in one names the function at index i in
            // the other.
            List<string> getAttrParameters = new List<string> { "elementid", "entityid", "entityname", "index", "name", "xpath" };
            List<string> proceduralFunctions = new List<string> { "GetElementId", "GetEntityId", "GetEntityName", "GetIndex", "GetName", "GetXPath" };
            foreach (var calcFormulaText in calcFormulaTexts.ToArray())
            {
                // Need to Reset sb
                sb.Clear();
                // Each piece after a split on the keyword begins with one call's arguments.
                // Example: "GetAttribute(\"EntityId\")" splits into "(\"EntityId\")".
                var expressions = calcFormulaText.Value.Split(new string[] { keyWord }, StringSplitOptions.RemoveEmptyEntries);

                StringBuilder oldGetAtt = new StringBuilder();
                StringBuilder modifiedGetAttribute = new StringBuilder();
                foreach (String expression in expressions)
                {
                    // The whole piece, including text after the call, is lowercased for this
                    // check, so text after the call can let a piece in.
                    if (getAttrParameters.Any(value => expression.ToLower().Contains(value)))
                    {
                        oldGetAtt.Clear();
                        modifiedGetAttribute.Clear();
                        
                        modifiedGetAttribute.Append(keyWord);
                        oldGetAtt.Append(keyWord);
                        // Keeps the text up to and including the first closing parenthesis; in the
                        // example that is ("EntityId").
                        var attirbuteAndLabel = expression.Substring(0, expression.IndexOf(")") + 1);
                        // With two or more arguments only the first is lowercased, and the text
                        // rebuilt from the first two parts ends at the first closing parenthesis.
                        var isSpecialGetAttribute = attirbuteAndLabel.Split(',');
                        
                        if (isSpecialGetAttribute.Length > 1)
                        {
                            oldGetAtt.Append(isSpecialGetAttribute[0] + "," + isSpecialGetAttribute[1]);
                            modifiedGetAttribute.Append(isSpecialGetAttribute[0].ToLower() + "," + isSpecialGetAttribute[1]);
                        }
                        else
                        {
                            oldGetAtt.Append(attirbuteAndLabel);
                            modifiedGetAttribute.Append(attirbuteAndLabel.ToLower());
                        }
                        // Lookup follows list order, so the first listed parameter contained in
                        // the text wins. Example: ("entityid") matches "entityid" at index 1,
                        // giving GetEntityId.
                        if (getAttrParameters.Any(value => modifiedGetAttribute.ToString().Contains(value)))
                        {
                            //Reset
                            sb.Clear();
                            sb.Append(modifiedGetAttribute);
                            var key = getAttrParameters.Where(value => modifiedGetAttribute.ToString().Contains(value)).ToList();

                            // The Index of the getAttrParameters List can be used to get the corresponding getAttr Function from the proceduralFunctions List
                            int i = getAttrParameters.IndexOf(key.FirstOrDefault());
                            sb.Replace(keyWord, string.Format("{0}", proceduralFunctions[i]));
                            // Removing the quoted key, then commas and spaces, turns
                            // GetEntityId("entityid") into GetEntityId(), and GetName("name",
                            // Customer) into GetName(Customer).
                            sb.Replace("\"" + key.FirstOrDefault() + "\"", "");
                            sb.Replace(",", "");
                            sb.Replace(" ", "");
                            var xstring = new StringBuilder(calcFormulaText.Value);
                            // Replaces every occurrence of the original call text in the formula
                            // with the rewritten call.
                            xstring.Replace(oldGetAtt.ToString(), sb.ToString());
                            calcFormulaText.SetValue(xstring.ToString());
                        }
                    }
                }
            }
            // Saved without formatting so the whitespace kept when loading is not reindented.
            upgraderState.UpdateWorkingXml(xdoc.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Copies the input to the writer with every element that has no namespace moved into the
        /// XmlRoot or XmlType namespace of destType; the root element moves only into an XmlRoot
        /// namespace, as the serializer reads it. RuleException is raised when destType declares
        /// neither.
        /// </summary>
        static void GetRenamespacedXmlToWriter(XmlReader xmlIn, XmlWriter xmlout, Type destType)
        {
            // rootNamespace is set only from XmlRoot; destNamespace takes XmlRoot or XmlType,
            // whichever is found first with a non-empty namespace.
            string destNamespace = null;
            string rootNamespace = null;

            // get destination namespace from XML attrib
            foreach (var attrib in destType.GetCustomAttributes(true))
            {
                // Exact type comparison, so subclasses of these attributes are not recognized.
                if (attrib.GetType().Equals(typeof(XmlRootAttribute)))
                {
                    var att = (XmlRootAttribute)attrib;
                    if (att.Namespace != null && att.Namespace.Length > 0)
                    {
                        destNamespace = rootNamespace = att.Namespace;
                        break;
                    }
                }
                if (attrib.GetType().Equals(typeof(XmlTypeAttribute)))
                {
                    var att = (XmlTypeAttribute)attrib;
                    if (att.Namespace != null && att.Namespace.Length > 0)
                    {
                        destNamespace = att.Namespace;
                        break;
                    }
                }
            }

            if (destNamespace == null)
                throw new RuleException("No XmlType or XmlRoot attrib found on destination type: " + destType.Name);

            // The whole input is loaded so that namespaces can be changed before anything is
            // written.
            var xdoc = XDocument.Load(xmlIn);

            // DataSet diffgram content has its own namespace rules; these names locate that
            // content and the hasChanges markers removed below.
            var hasChanges = XName.Get("hasChanges", "urn:schemas-microsoft-com:xml-diffgram-v1");
            var diffgram = XName.Get("diffgram", "urn:schemas-microsoft-com:xml-diffgram-v1");

            //XML out should have xml-diffgram hack fixed-up...
            foreach ( var xelm in xdoc.Descendants(diffgram) )
            {
                var targetElmInfo = xelm.Descendants().FirstOrDefault();
                if ( targetElmInfo != null )
                {
                    foreach ( var elm in targetElmInfo.Descendants() )
                    {
                        // The check is on the first element under the diffgram, not on each
                        // descendant. When that element has no xmlns attribute, each of its
                        // descendants gets xmlns="", which makes the loop below leave them out of
                        // destNamespace.
                        if ( targetElmInfo.Attribute("xmlns") == null )
                            elm.SetAttributeValue(XName.Get("xmlns"), string.Empty);

                        // The diffgram change marker is removed from each descendant of the first
                        // element under the diffgram.
                        var xmlStateAttr = elm.Attribute(hasChanges);
                        if ( xmlStateAttr != null )
                            xmlStateAttr.Remove();
                    }
                }
            }

            // An explicit xmlns attribute on the root keeps its namespace; with only an XmlType
            // namespace, the root name is left as it is.
            if( rootNamespace != null && xdoc.Root != null && xdoc.Root.Attribute("xmlns") == null )
                xdoc.Root.Name = XName.Get(xdoc.Root.Name.LocalName, rootNamespace);

            // Only descendants without an xmlns attribute and in no namespace move; elements
            // already in a namespace keep it.
            foreach( var elm in xdoc.Root.Descendants() )
            {
                if ( elm.Attribute("xmlns") == null && String.IsNullOrEmpty(elm.Name.NamespaceName) )
                    elm.Name = XName.Get(elm.Name.LocalName, destNamespace);
            }

            // Reading back from the XDocument lets WriteNode copy the whole rewritten tree to the
            // caller's writer; false means default attribute values are not added.
            using ( var xr = xdoc.CreateReader())
            {
                xr.MoveToContent();
                xmlout.WriteNode(xr, false);
            }
        }
    }
}

#pragma warning restore 1591
