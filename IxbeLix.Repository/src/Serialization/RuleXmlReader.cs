/*
 * Turns rule-repository settings XML into objects by walking one shared XmlReader forward with no
 * backtracking. Each per-type reader first lets CheckNull return null, then creates the object and
 * reads its attributes, then its child elements. At each node, shared readers run first:
 * Read_RuleRepositoryDefBaseAttribute or Read_RuleRepositoryDefBaseElement, then
 * Read_RuleExceptionValueBase. A shared reader returns true when it has consumed the node, and
 * only if all of them return false does the type match its own names. Any node still unmatched
 * goes to UnknownNode with a comma-separated list of the accepted names. Enum text is converted by
 * static switch methods that throw on any unmatched string.
 */
namespace IxbeLix.Repository.Serialization {
    using IxbeLix.Common;
    using IxbeLix.Repository;
    using IxbeLix.Repository.Serialization;
    using IxbeLix.Repository.Vocabulary;
    using IxbeLix.Repository.EndPoints;
    using System.Linq;
    using System.Collections;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System;
    using System.Diagnostics.CodeAnalysis;

#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
    internal sealed partial class RuleXmlReader {
        Hashtable _ruleUserRolePermissionsValues;
        /// <summary>
        /// Every element name below is matched only in this namespace, so a child with a matching
        /// local name in any other namespace is treated as unknown.
        /// </summary>
        const string Ns = "http://www.ixbelix.com/XmlSchema/Schema";
        /// <summary>
        /// The current XML Schema instance namespace URI, beside the 1999 and 2000/10 draft URIs on
        /// the next two lines.
        /// </summary>
        const string InstanceNsId = @"http://www.w3.org/2001/XMLSchema-instance";
        const string InstanceNs1999Id = "http://www.w3.org/1999/XMLSchema-instance";
        const string InstanceNs2000Id = "http://www.w3.org/2000/10/XMLSchema-instance";
        /// <summary>
        /// Comma-separated list of the base attribute names in the form passed to UnknownNode. A
        /// leading colon with nothing before it marks a name with no namespace, which is how
        /// unprefixed attributes are matched below.
        /// </summary>
        const string UnknownRuleRepositoryDefBaseAttributeNames = @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName";
        /// <summary>
        /// The one cursor that every Read_ method advances. Each method must be entered with the
        /// reader on the start tag of the element it reads, because the attribute loop calls
        /// MoveToNextAttribute on that element.
        /// </summary>
        readonly XmlReader _reader;
        public XmlDeserializationEvents _events = new XmlDeserializationEvents();
        System.Xml.XmlDocument _xdoc = new System.Xml.XmlDocument();
        Hashtable _templateScopeValues;

        /// <summary>
        /// Handles the three children shared by exception-value types: RequiresOverride, Versions
        /// and Overrides. It returns true after consuming one of them and false otherwise, leaving
        /// the reader untouched. This lets each caller chain it ahead of its own element names.
        /// </summary>
        bool Read_RuleExceptionValueBase(RuleExceptionValue o) {
            // The namespace is tested before the switch, so a RequiresOverride in another
            // namespace falls through to the false return and reaches the caller's unknown-node
            // path.
            if (((_reader.NamespaceURI == Ns))) {
                switch (_reader.LocalName) {
                    case @"RequiresOverride":
                        // XmlConvert.ToBoolean accepts "true", "false", "1" and "0", with
                        // surrounding whitespace trimmed. For example,
                        // <RequiresOverride>1</RequiresOverride> sets true, and "yes" throws
                        // FormatException.
                        o.RequiresOverride = XmlConvert.ToBoolean(_reader.ReadElementString());
                        return true;
                    case @"Versions":
                        // When ReadNull reports true, no version is added, yet the case still
                        // returns true, so the caller treats the element as handled.
                        if ((!ReadNull())) {
                            // A self-closing <Versions/> has no separate end tag, so the
                            // ReadStartElement/ReadEndElement pair below would fail on it. Skip
                            // steps past it and leaves the collection as it was.
                            if ((_reader.IsEmptyElement)) {
                                _reader.Skip();
                            }
                            else {
                                // Consumes the <Versions> start tag so the reader moves onto the
                                // first child node.
                                _reader.ReadStartElement();
                                
                                // MoveToContent skips whitespace, comments and processing
                                // instructions, so the loop test below sees an element or the
                                // closing tag.
                                _reader.MoveToContent();
                                
                                // Stops at the closing </Versions> tag, or at NodeType None when
                                // input runs out, so a truncated document cannot keep the loop
                                // running.
                                while (((_reader.NodeType != XmlNodeType.EndElement) && (_reader.NodeType != XmlNodeType.None))) {
                                    if ((_reader.NodeType == XmlNodeType.Element)) {
                                        if ((((_reader.LocalName == @"RuleVersion") 
                                                    && (_reader.NamespaceURI == Ns)))) {
                                            // Each RuleVersion child is parsed as nullable with
                                            // type checking and appended in document order.
                                            // o.Versions must already exist, because Add is called
                                            // on it directly.
                                            o.Versions.Add(Read_RuleVersion(true, true));
                                        }
                                        else {
                                            // The loop only advances past a wrong element if
                                            // UnknownNode moves the reader. The null first
                                            // argument means no target object is passed for a
                                            // collection item.
                                            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleVersion");
                                        }
                                    }
                                    else {
                                        // Covers non-element nodes left between items, such as
                                        // stray text.
                                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleVersion");
                                    }
                                    // Re-aligns to the next content node before the loop test,
                                    // after either branch above has run.
                                    _reader.MoveToContent();
                                }
                                // Consumes the closing </Versions> tag. This is reached only on
                                // the non-empty path, matching the ReadStartElement above.
                                ReadEndElement();
                            }
                        }
                        return true;
                    // Same collection pattern as Versions, filling o.Overrides with RuleOverride
                    // children.
                    case @"Overrides":
                        if ((!ReadNull())) {
                            if ((_reader.IsEmptyElement)) {
                                _reader.Skip();
                            }
                            else {
                                _reader.ReadStartElement();
                                
                                _reader.MoveToContent();
                                
                                while (((_reader.NodeType != XmlNodeType.EndElement) && (_reader.NodeType != XmlNodeType.None))) {
                                    if ((_reader.NodeType == XmlNodeType.Element)) {
                                        if ((((_reader.LocalName == @"RuleOverride") 
                                                    && (_reader.NamespaceURI == Ns)))) {
                                            // Items are appended, so any overrides already in the
                                            // collection stay ahead of those read here.
                                            o.Overrides.Add(Read_RuleOverride(true, true));
                                        }
                                        else {
                                            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleOverride");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleOverride");
                                    }
                                    _reader.MoveToContent();
                                }
                                ReadEndElement();
                            }
                        }
                        return true;
                }
            }
            // Reached for any other namespace or local name. The reader has not moved, so the
            // caller can test its own names on the same element.
            return false;
        }

        /// <summary>
        /// Builds a CalcDef from the current element. It adds the LastAuthoringView attribute plus
        /// the FormulaParseFormat, ReturnType and FormulaText children to the shared base and
        /// exception-value fields. Properties whose nodes are absent keep whatever the CalcDef
        /// constructor set.
        /// </summary>
        CalcDef Read_CalcDef(bool isNullable, bool checkType) {
            // When CheckNull returns true, the method returns null before any attribute or child
            // is read.
            if (CheckNull("CalcDef", isNullable, checkType)) {
                return null;
            }
            CalcDef o = new CalcDef();
            // MoveToNextAttribute visits each attribute of the element once and returns false
            // after the last, ending the loop.
            while (_reader.MoveToNextAttribute()) {
                if ((!Read_RuleRepositoryDefBaseAttribute(o))) {
                    // An attribute counts as LastAuthoringView only if it has no namespace. A
                    // prefixed attribute of the same local name falls to the unknown path.
                    if (((_reader.LocalName == @"LastAuthoringView") 
                                && (_reader.NamespaceURI == string.Empty))) {
                        o.LastAuthoringView = Read_AuthoringView(_reader.Value);
                    }
                    else {
                        // Namespace declarations are passed over silently. Any other unrecognised
                        // attribute is reported with the accepted names, each prefixed by a bare
                        // colon for "no namespace".
                        if ((!IsXmlnsAttribute(_reader.Name))) {
                            UnknownNode(o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName, :LastAuthoringView");
                        }
                    }
                }
            }
            // When MoveToChildElements returns false, both the child loop and the closing
            // ReadEndElement are skipped, and the object is returned with only its attribute
            // values set.
            if ((MoveToChildElements())) {
                while (((_reader.NodeType != XmlNodeType.EndElement) 
                            && (_reader.NodeType != XmlNodeType.None))) {
                    if ((_reader.NodeType == XmlNodeType.Element)) {
                        // The order matters: base element names are tried first, then
                        // exception-value names, then CalcDef's own. A name claimed by an earlier
                        // reader never reaches a later one.
                        if ((!Read_RuleRepositoryDefBaseElement(o))) {
                            if ((!Read_RuleExceptionValueBase(o))) {
                                if ((((_reader.LocalName == @"FormulaParseFormat") 
                                            && (_reader.NamespaceURI == Ns)))) {
                                    // ReadElementString returns the element's text and moves past
                                    // its end tag. Read_FormulaParseFormat then maps that text to
                                    // the property's value.
                                    o.FormulaParseFormat = Read_FormulaParseFormat(_reader.ReadElementString());
                                }
                                else {
                                    if ((((_reader.LocalName == @"ReturnType") 
                                                && (_reader.NamespaceURI == Ns)))) {
                                        // The return type text goes through the same Read_DataType
                                        // conversion used for SQL parameter and return types
                                        // below.
                                        o.ReturnType = Read_DataType(_reader.ReadElementString());
                                    }
                                    else {
                                        if ((((_reader.LocalName == @"FormulaText") 
                                                    && (_reader.NamespaceURI == Ns)))) {
                                            // Stored as raw text. ReadElementString throws
                                            // XmlException if the element holds child elements, so
                                            // any markup inside a formula must be escaped or in
                                            // CDATA.
                                            o.FormulaText = _reader.ReadElementString();
                                        }
                                        else {
                                            // The accepted-names list joins
                                            // UnknownRuleRepositoryDefBaseElementNames with the
                                            // three exception-value names and CalcDef's own three,
                                            // matching the order in which they are tried.
                                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:FormulaParseFormat, http://www.ixbelix.com/XmlSchema/Schema:ReturnType, http://www.ixbelix.com/XmlSchema/Schema:FormulaText"));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        // Text or other non-element nodes directly inside the CalcDef element are
                        // reported with the same list.
                        UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:FormulaParseFormat, http://www.ixbelix.com/XmlSchema/Schema:ReturnType, http://www.ixbelix.com/XmlSchema/Schema:FormulaText"));
                    }
                    // Moves to the next element or the end tag, so the loop condition is tested on
                    // content only.
                    _reader.MoveToContent();
                }
                // Consumes the CalcDef end tag, leaving the reader on whatever follows for the
                // caller.
                ReadEndElement();
            }
            return o;
        }

        /// <summary>
        /// Builds an XPathQuerySettings. It has no attributes beyond the base set, and its own
        /// children are Parameters, DataElementName and QueryText.
        /// </summary>
        XPathQuerySettings Read_XPathQuerySettings(bool isNullable, bool checkType) {
            if (CheckNull("XPathQuerySettings", isNullable, checkType)) {
                return null;
            }
            XPathQuerySettings o = new XPathQuerySettings();
            while (_reader.MoveToNextAttribute()) {
                if ((!Read_RuleRepositoryDefBaseAttribute(o))) {
                    if ((!IsXmlnsAttribute(_reader.Name))) {
                        // No type-specific attributes exist here, so the reported list is exactly
                        // the ten base attribute names.
                        UnknownNode(o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName");
                    }
                }
            }
            if ((MoveToChildElements())) {
                while (((_reader.NodeType != XmlNodeType.EndElement) 
                            && (_reader.NodeType != XmlNodeType.None))) {
                    if ((_reader.NodeType == XmlNodeType.Element)) {
                        if ((!Read_RuleRepositoryDefBaseElement(o))) {
                            if ((!Read_RuleExceptionValueBase(o))) {
                                // Parameters is a list of elements named "string" in the schema
                                // namespace, not the XML Schema string type.
                                if ((((_reader.LocalName == @"Parameters") 
                                            && (_reader.NamespaceURI == Ns)))) {
                                    // A Parameters element for which ReadNull reports true leaves
                                    // o.Parameters as it was.
                                    if ((!ReadNull())) {
                                        if ((_reader.IsEmptyElement)) {
                                            _reader.Skip();
                                        }
                                        else {
                                            _reader.ReadStartElement();
                                            
                                            _reader.MoveToContent();
                                            
                                            while (((_reader.NodeType != XmlNodeType.EndElement) 
                                                        && (_reader.NodeType != XmlNodeType.None))) {
                                                if ((_reader.NodeType == XmlNodeType.Element)) {
                                                    if ((((_reader.LocalName == @"string") 
                                                                && (_reader.NamespaceURI == Ns)))) {
                                                        // ReadNull is checked again for each item, so the
                                                        // list gets one entry per string element, some of
                                                        // which may be null. For example, two items, the
                                                        // second reported null by ReadNull, give a count of
                                                        // 2 with a null last entry.
                                                        o.Parameters.Add((ReadNull() ? null : _reader.ReadElementString()));
                                                    }
                                                    else {
                                                        // A child with any other name is reported with the
                                                        // single expected name, but is not added to the
                                                        // list.
                                                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:string");
                                                    }
                                                }
                                                else {
                                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:string");
                                                }
                                                _reader.MoveToContent();
                                            }
                                            // Closes Parameters, after which the outer loop
                                            // resumes on the next sibling setting.
                                            ReadEndElement();
                                        }
                                    }
                                }
                                else {
                                    if ((((_reader.LocalName == @"DataElementName") 
                                                && (_reader.NamespaceURI == Ns)))) {
                                        // Element text is stored as is, with no trimming or
                                        // validation.
                                        o.DataElementName = _reader.ReadElementString();
                                    }
                                    else {
                                        if ((((_reader.LocalName == @"QueryText") 
                                                    && (_reader.NamespaceURI == Ns)))) {
                                            // Same text-only rule as FormulaText: child elements
                                            // inside QueryText make ReadElementString throw.
                                            o.QueryText = _reader.ReadElementString();
                                        }
                                        else {
                                            // Lists the base, exception-value and three XPath
                                            // element names in the order in which the readers try
                                            // them.
                                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:DataElementName, http://www.ixbelix.com/XmlSchema/Schema:QueryText"));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:DataElementName, http://www.ixbelix.com/XmlSchema/Schema:QueryText"));
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }

        /// <summary>
        /// Builds an XmlDocumentSettings from three boolean flags, a source location, a source type
        /// and inline XML, on top of the shared base and exception-value fields.
        /// </summary>
        XmlDocumentSettings Read_XmlDocumentSettings(bool isNullable, bool checkType) {
            if (CheckNull("XmlDocumentSettings", isNullable, checkType)) {
                return null;
            }
            XmlDocumentSettings o = new XmlDocumentSettings();
            while (_reader.MoveToNextAttribute()) {
                if ((!Read_RuleRepositoryDefBaseAttribute(o))) {
                    if ((!IsXmlnsAttribute(_reader.Name))) {
                        UnknownNode(o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName");
                    }
                }
            }
            if ((MoveToChildElements())) {
                while (((_reader.NodeType != XmlNodeType.EndElement) 
                            && (_reader.NodeType != XmlNodeType.None))) {
                    if ((_reader.NodeType == XmlNodeType.Element)) {
                        if ((!Read_RuleRepositoryDefBaseElement(o))) {
                            if ((!Read_RuleExceptionValueBase(o))) {
                                if ((((_reader.LocalName == @"PreLoadXmlDocument") 
                                            && (_reader.NamespaceURI == Ns)))) {
                                    // Each flag uses XmlConvert.ToBoolean, so "0" gives false and
                                    // an empty element throws FormatException rather than
                                    // defaulting.
                                    o.PreLoadXmlDocument = XmlConvert.ToBoolean(_reader.ReadElementString());
                                }
                                else {
                                    if ((((_reader.LocalName == @"CacheXmlDocument") 
                                                && (_reader.NamespaceURI == Ns)))) {
                                        o.CacheXmlDocument = XmlConvert.ToBoolean(_reader.ReadElementString());
                                    }
                                    else {
                                        if ((((_reader.LocalName == @"CacheLookupResults") 
                                                    && (_reader.NamespaceURI == Ns)))) {
                                            o.CacheLookupResults = XmlConvert.ToBoolean(_reader.ReadElementString());
                                        }
                                        else {
                                            if ((((_reader.LocalName == @"SourceLocationXmlDocumentPathEndpoint") 
                                                        && (_reader.NamespaceURI == Ns)))) {
                                                // The endpoint path is kept as plain text, and
                                                // nothing here checks that it names an existing
                                                // endpoint.
                                                o.SourceLocationXmlDocumentPathEndpoint = _reader.ReadElementString();
                                            }
                                            else {
                                                if ((((_reader.LocalName == @"SourceType") 
                                                            && (_reader.NamespaceURI == Ns)))) {
                                                    // Read_XmlDocumentSourceType throws on any text
                                                    // other than its two names. An unexpected value here
                                                    // stops deserialization instead of being skipped.
                                                    o.SourceType = Read_XmlDocumentSourceType(_reader.ReadElementString());
                                                }
                                                else {
                                                    if ((((_reader.LocalName == @"InlineXml") 
                                                                && (_reader.NamespaceURI == Ns)))) {
                                                        // Because ReadElementString rejects child elements,
                                                        // the inline document must arrive escaped or in
                                                        // CDATA, and it is kept as a string to be parsed
                                                        // elsewhere.
                                                        o.InlineXml = _reader.ReadElementString();
                                                    }
                                                    else {
                                                        // Accepted-names list for this type: the base names,
                                                        // the three exception-value names and the six
                                                        // XmlDocumentSettings names.
                                                        UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:PreLoadXmlDocument, http://www.ixbelix.com/XmlSchema/Schema:CacheXmlDocument, http://www.ixbelix.com/XmlSchema/Schema:CacheLookupResults, http://www.ixbelix.com/XmlSchema/Schema:SourceLocationXmlDocumentPathEndpoint, http://www.ixbelix.com/XmlSchema/Schema:SourceType, http://www.ixbelix.com/XmlSchema/Schema:InlineXml"));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:PreLoadXmlDocument, http://www.ixbelix.com/XmlSchema/Schema:CacheXmlDocument, http://www.ixbelix.com/XmlSchema/Schema:CacheLookupResults, http://www.ixbelix.com/XmlSchema/Schema:SourceLocationXmlDocumentPathEndpoint, http://www.ixbelix.com/XmlSchema/Schema:SourceType, http://www.ixbelix.com/XmlSchema/Schema:InlineXml"));
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }

        /// <summary>
        /// Maps element text to the enum by exact, case-sensitive match. "Inline" gives Inline,
        /// while "inline" or " Inline" reaches the default branch.
        /// </summary>
        static XmlDocumentSourceType Read_XmlDocumentSourceType(string s) {
            switch (s) {
                case @"Linked":
                    return XmlDocumentSourceType.Linked;
                case @"Inline":
                    return XmlDocumentSourceType.Inline;
                default:
                    // CreateUnknownConstantException returns the exception object, and this line
                    // throws it with the bad text and the target enum type.
                    throw CreateUnknownConstantException(s, typeof(XmlDocumentSourceType));
            }
        }

        /// <summary>
        /// Builds a TableSettings from the SourceTableName attribute and five child elements, read
        /// after the base and exception-value names.
        /// </summary>
        TableSettings Read_TableSettings(bool isNullable, bool checkType) {
            if (CheckNull("TableSettings", isNullable, checkType)) {
                return null;
            }
            TableSettings o = new TableSettings();
            while (_reader.MoveToNextAttribute()) {
                if ((!Read_RuleRepositoryDefBaseAttribute(o))) {
                    if (((_reader.LocalName == @"SourceTableName") 
                                && (_reader.NamespaceURI == string.Empty))) {
                        // The attribute value is copied as is, with no check that the table
                        // exists.
                        o.SourceTableName = _reader.Value;
                    }
                    else {
                        if ((!IsXmlnsAttribute(_reader.Name))) {
                            UnknownNode(o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName, :SourceTableName");
                        }
                    }
                }
            }
            if ((MoveToChildElements())) {
                while (((_reader.NodeType != XmlNodeType.EndElement) 
                            && (_reader.NodeType != XmlNodeType.None))) {
                    if ((_reader.NodeType == XmlNodeType.Element)) {
                        if ((!Read_RuleRepositoryDefBaseElement(o))) {
                            if ((!Read_RuleExceptionValueBase(o))) {
                                if ((((_reader.LocalName == @"CacheDuration") 
                                            && (_reader.NamespaceURI == Ns)))) {
                                    // XmlConvert.ToInt32 trims whitespace and accepts a sign. For
                                    // example, "300" gives 300 and "-1" gives -1, while "3.5"
                                    // throws FormatException and "3000000000" throws
                                    // OverflowException.
                                    o.CacheDuration = XmlConvert.ToInt32(_reader.ReadElementString());
                                }
                                else {
                                    if ((((_reader.LocalName == @"InlineDataSet") 
                                                && (_reader.NamespaceURI == Ns)))) {
                                        // A new DataSet is handed to ReadSerializable, and its
                                        // result is cast back. The cast throws
                                        // InvalidCastException if any other type is returned.
                                        o.InlineDataSet = ((System.Data.DataSet)(ReadSerializable(new System.Data.DataSet())));
                                    }
                                    else {
                                        if ((((_reader.LocalName == @"DatabaseEndPointName") 
                                                    && (_reader.NamespaceURI == Ns)))) {
                                            o.DatabaseEndPointName = _reader.ReadElementString();
                                        }
                                        else {
                                            if ((((_reader.LocalName == @"Filter") 
                                                        && (_reader.NamespaceURI == Ns)))) {
                                                // The filter is stored as raw text, and nothing here
                                                // parses it.
                                                o.Filter = _reader.ReadElementString();
                                            }
                                            else {
                                                if ((((_reader.LocalName == @"TableSourceType") 
                                                            && (_reader.NamespaceURI == Ns)))) {
                                                    // Only "LinkedTable" and "Inline" are accepted;
                                                    // other text throws through Read_TableSourceType.
                                                    o.TableSourceType = Read_TableSourceType(_reader.ReadElementString());
                                                }
                                                else {
                                                    // Accepted-names list: base names, the
                                                    // exception-value trio and the five TableSettings
                                                    // names.
                                                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:CacheDuration, http://www.ixbelix.com/XmlSchema/Schema:InlineDataSet, http://www.ixbelix.com/XmlSchema/Schema:DatabaseEndPointName, http://www.ixbelix.com/XmlSchema/Schema:Filter, http://www.ixbelix.com/XmlSchema/Schema:TableSourceType"));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:CacheDuration, http://www.ixbelix.com/XmlSchema/Schema:InlineDataSet, http://www.ixbelix.com/XmlSchema/Schema:DatabaseEndPointName, http://www.ixbelix.com/XmlSchema/Schema:Filter, http://www.ixbelix.com/XmlSchema/Schema:TableSourceType"));
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }

        /// <summary>
        /// Exact-match conversion for table source text. Note the asymmetry with the XML document
        /// source: "LinkedTable" here versus "Linked" there, while both use "Inline".
        /// </summary>
        static TableSourceType Read_TableSourceType(string s) {
            switch (s) {
                case @"LinkedTable":
                    return TableSourceType.LinkedTable;
                case @"Inline":
                    return TableSourceType.Inline;
                default:
                    throw CreateUnknownConstantException(s, typeof(TableSourceType));
            }
        }

        /// <summary>
        /// Builds a SqlQuerySettings with a Parameters collection of SqlQueryParmDef items and
        /// seven scalar children. It is the largest chain of element-name checks in this file.
        /// </summary>
        SqlQuerySettings Read_SqlQuerySettings(bool isNullable, bool checkType) {
            if (CheckNull("SqlQuerySettings", isNullable, checkType)) {
                return null;
            }
            SqlQuerySettings o = new SqlQuerySettings();
            while (_reader.MoveToNextAttribute()) {
                if ((!Read_RuleRepositoryDefBaseAttribute(o))) {
                    if ((!IsXmlnsAttribute(_reader.Name))) {
                        UnknownNode(o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName");
                    }
                }
            }
            if ((MoveToChildElements())) {
                while (((_reader.NodeType != XmlNodeType.EndElement) 
                            && (_reader.NodeType != XmlNodeType.None))) {
                    if ((_reader.NodeType == XmlNodeType.Element)) {
                        if ((!Read_RuleRepositoryDefBaseElement(o))) {
                            if ((!Read_RuleExceptionValueBase(o))) {
                                if ((((_reader.LocalName == @"Parameters") 
                                            && (_reader.NamespaceURI == Ns)))) {
                                    if ((!ReadNull())) {
                                        if ((_reader.IsEmptyElement)) {
                                            _reader.Skip();
                                        }
                                        else {
                                            // Enters the non-empty Parameters element. Each
                                            // SqlQueryParmDef child is read recursively by
                                            // Read_SqlQueryParmDef, which leaves the reader after
                                            // that child's end tag.
                                            _reader.ReadStartElement();
                                            
                                            _reader.MoveToContent();
                                            
                                            while (((_reader.NodeType != XmlNodeType.EndElement) 
                                                        && (_reader.NodeType != XmlNodeType.None))) {
                                                if ((_reader.NodeType == XmlNodeType.Element)) {
                                                    if ((((_reader.LocalName == @"SqlQueryParmDef") 
                                                                && (_reader.NamespaceURI == Ns)))) {
                                                        // Parameters are appended in document order, so
                                                        // their order in the list follows their order in the
                                                        // XML.
                                                        o.Parameters.Add(Read_SqlQueryParmDef(true, true));
                                                    }
                                                    else {
                                                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:SqlQueryParmDef");
                                                    }
                                                }
                                                else {
                                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:SqlQueryParmDef");
                                                }
                                                _reader.MoveToContent();
                                            }
                                            ReadEndElement();
                                        }
                                    }
                                }
                                else {
                                    if ((((_reader.LocalName == @"CommandType") 
                                                && (_reader.NamespaceURI == Ns)))) {
                                        // Only "Execute", "Select" and "SelectValue" are accepted;
                                        // other text throws from Read_CommandType.
                                        o.CommandType = Read_CommandType(_reader.ReadElementString());
                                    }
                                    else {
                                        if ((((_reader.LocalName == @"CommandReturnType") 
                                                    && (_reader.NamespaceURI == Ns)))) {
                                            // Five return kinds are accepted by
                                            // Read_CommandReturnType, and anything else throws.
                                            o.CommandReturnType = Read_CommandReturnType(_reader.ReadElementString());
                                        }
                                        else {
                                            if ((((_reader.LocalName == @"DatabaseEndPointName") 
                                                        && (_reader.NamespaceURI == Ns)))) {
                                                o.DatabaseEndPointName = _reader.ReadElementString();
                                            }
                                            else {
                                                if ((((_reader.LocalName == @"SqlQuerySource") 
                                                            && (_reader.NamespaceURI == Ns)))) {
                                                    // Chooses between "DatabaseEndPoint" and
                                                    // "InlineTable" by exact match, and throws
                                                    // otherwise.
                                                    o.SqlQuerySource = Read_SqlQuerySource(_reader.ReadElementString());
                                                }
                                                else {
                                                    if ((((_reader.LocalName == @"QueryText") 
                                                                && (_reader.NamespaceURI == Ns)))) {
                                                        o.QueryText = _reader.ReadElementString();
                                                    }
                                                    else {
                                                        if ((((_reader.LocalName == @"CacheDuration") 
                                                                    && (_reader.NamespaceURI == Ns)))) {
                                                            // Same Int32 conversion and failure cases as
                                                            // TableSettings.CacheDuration.
                                                            o.CacheDuration = XmlConvert.ToInt32(_reader.ReadElementString());
                                                        }
                                                        else {
                                                            if ((((_reader.LocalName == @"ReturnDataType") 
                                                                        && (_reader.NamespaceURI == Ns)))) {
                                                                // Shares Read_DataType with CalcDef.ReturnType and
                                                                // the DataType attribute of SqlQueryParmDef.
                                                                o.ReturnDataType = Read_DataType(_reader.ReadElementString());
                                                            }
                                                            else {
                                                                // Accepted-names list: base names, exception-value
                                                                // trio and the seven SqlQuerySettings names, ending
                                                                // with ReturnDataType.
                                                                UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:CommandType, http://www.ixbelix.com/XmlSchema/Schema:CommandReturnType, http://www.ixbelix.com/XmlSchema/Schema:DatabaseEndPointName, http://www.ixbelix.com/XmlSchema/Schema:SqlQuerySource, http://www.ixbelix.com/XmlSchema/Schema:QueryText, http://www.ixbelix.com/XmlSchema/Schema:CacheDuration, http://www.ixbelix.com/XmlSchema/Schema:ReturnDataType"));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:CommandType, http://www.ixbelix.com/XmlSchema/Schema:CommandReturnType, http://www.ixbelix.com/XmlSchema/Schema:DatabaseEndPointName, http://www.ixbelix.com/XmlSchema/Schema:SqlQuerySource, http://www.ixbelix.com/XmlSchema/Schema:QueryText, http://www.ixbelix.com/XmlSchema/Schema:CacheDuration, http://www.ixbelix.com/XmlSchema/Schema:ReturnDataType"));
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }

        /// <summary>
        /// Builds one SqlQueryParmDef from the DataType attribute and a SQLQueryParameterDirection
        /// child. Unlike the settings readers, its child loop does not call
        /// Read_RuleExceptionValueBase.
        /// </summary>
        SqlQueryParmDef Read_SqlQueryParmDef(bool isNullable, bool checkType) {
            if (CheckNull("SqlQueryParmDef", isNullable, checkType)) {
                return null;
            }
            SqlQueryParmDef o = new SqlQueryParmDef();
            while (_reader.MoveToNextAttribute()) {
                if ((!Read_RuleRepositoryDefBaseAttribute(o))) {
                    if (((_reader.LocalName == @"DataType") 
                                && (_reader.NamespaceURI == string.Empty))) {
                        // Unlike the other typed values here, the data type comes from an
                        // attribute, and its text is converted by Read_DataType.
                        o.DataType = Read_DataType(_reader.Value);
                    }
                    else {
                        if ((!IsXmlnsAttribute(_reader.Name))) {
                            UnknownNode(o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName, :DataType");
                        }
                    }
                }
            }
            if ((MoveToChildElements())) {
                while (((_reader.NodeType != XmlNodeType.EndElement) 
                            && (_reader.NodeType != XmlNodeType.None))) {
                    if ((_reader.NodeType == XmlNodeType.Element)) {
                        // Read_RuleExceptionValueBase is absent from this chain, so
                        // RequiresOverride, Versions or Overrides under a parameter are reported
                        // to UnknownNode.
                        if ((!Read_RuleRepositoryDefBaseElement(o))) {
                            if ((((_reader.LocalName == @"SQLQueryParameterDirection") 
                                        && (_reader.NamespaceURI == Ns)))) {
                                // The text is mapped by Read_ParameterDirection, which accepts
                                // exactly four names.
                                o.SQLQueryParameterDirection = Read_ParameterDirection(_reader.ReadElementString());
                            }
                            else {
                                // The list leaves out the exception-value names, matching the
                                // shorter chain above.
                                UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:SQLQueryParameterDirection"));
                            }
                        }
                    }
                    else {
                        UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:SQLQueryParameterDirection"));
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }

        /// <summary>
        /// Converts text to the nested ParameterDirection enum. For example, "InputOutput" gives
        /// InputOutput, while "InOut" throws.
        /// </summary>
        static SqlQueryParmDef.ParameterDirection Read_ParameterDirection(string s) {
            switch (s) {
                case @"Input":
                    return SqlQueryParmDef.ParameterDirection.Input;
                case @"InputOutput":
                    return SqlQueryParmDef.ParameterDirection.InputOutput;
                case @"Output":
                    return SqlQueryParmDef.ParameterDirection.Output;
                case @"ReturnValue":
                    return SqlQueryParmDef.ParameterDirection.ReturnValue;
                default:
                    throw CreateUnknownConstantException(s, typeof(SqlQueryParmDef.ParameterDirection));
            }
        }

        /// <summary>
        /// Converts text to CommandType by exact match; unmatched text throws.
        /// </summary>
        static CommandType Read_CommandType(string s) {
            switch (s) {
                case @"Execute":
                    return CommandType.Execute;
                case @"Select":
                    return CommandType.Select;
                case @"SelectValue":
                    return CommandType.SelectValue;
                default:
                    throw CreateUnknownConstantException(s, typeof(CommandType));
            }
        }

        /// <summary>
        /// Maps the five return-kind names. "Rows" gives Rows, while "rows" and an empty string
        /// both throw.
        /// </summary>
        static CommandReturnType Read_CommandReturnType(string s) {
            switch (s) {
                case @"None":
                    return CommandReturnType.None;
                case @"Identity":
                    return CommandReturnType.Identity;
                case @"NumModifiedRows":
                    return CommandReturnType.NumModifiedRows;
                case @"Value":
                    return CommandReturnType.Value;
                case @"Rows":
                    return CommandReturnType.Rows;
                default:
                    throw CreateUnknownConstantException(s, typeof(CommandReturnType));
            }
        }

        /// <summary>
        /// Only two source names are valid, matched exactly.
        /// </summary>
        static SqlQuerySource Read_SqlQuerySource(string s) {
            switch (s) {
                case @"DatabaseEndPoint":
                    return SqlQuerySource.DatabaseEndPoint;
                case @"InlineTable":
                    return SqlQuerySource.InlineTable;
                default:
                    throw CreateUnknownConstantException(s, typeof(SqlQuerySource));
            }
        }

        /// <summary>
        /// Builds a ListSettings from an InlineListItems collection of ListItemDef items and five
        /// scalar children naming the list source, query columns and source list.
        /// </summary>
        ListSettings Read_ListSettings(bool isNullable, bool checkType) {
            if (CheckNull("ListSettings", isNullable, checkType)) {
                return null;
            }
            ListSettings o = new ListSettings();
            while (_reader.MoveToNextAttribute()) {
                if ((!Read_RuleRepositoryDefBaseAttribute(o))) {
                    if ((!IsXmlnsAttribute(_reader.Name))) {
                        UnknownNode(o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName");
                    }
                }
            }
            if ((MoveToChildElements())) {
                while (((_reader.NodeType != XmlNodeType.EndElement) 
                            && (_reader.NodeType != XmlNodeType.None))) {
                    if ((_reader.NodeType == XmlNodeType.Element)) {
                        if ((!Read_RuleRepositoryDefBaseElement(o))) {
                            if ((!Read_RuleExceptionValueBase(o))) {
                                if ((((_reader.LocalName == @"InlineListItems") 
                                            && (_reader.NamespaceURI == Ns)))) {
                                    // A nullable InlineListItems leaves the collection untouched,
                                    // just as for the other collections.
                                    if ((!ReadNull())) {
                                        if ((_reader.IsEmptyElement)) {
                                            _reader.Skip();
                                        }
                                        else {
                                            _reader.ReadStartElement();
                                            
                                            _reader.MoveToContent();
                                            
                                            while (((_reader.NodeType != XmlNodeType.EndElement) 
                                                        && (_reader.NodeType != XmlNodeType.None))) {
                                                if ((_reader.NodeType == XmlNodeType.Element)) {
                                                    if ((((_reader.LocalName == @"ListItemDef") 
                                                                && (_reader.NamespaceURI == Ns)))) {
                                                        // Each ListItemDef is read recursively and appended
                                                        // in document order.
                                                        o.InlineListItems.Add(Read_ListItemDef(true, true));
                                                    }
                                                    else {
                                                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ListItemDef");
                                                    }
                                                }
                                                else {
                                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ListItemDef");
                                                }
                                                _reader.MoveToContent();
                                            }
                                            ReadEndElement();
                                        }
                                    }
                                }
                                else {
                                    if ((((_reader.LocalName == @"ListSourceType") 
                                                && (_reader.NamespaceURI == Ns)))) {
                                        // Converts the text with Read_ListSourceType.
                                        o.ListSourceType = Read_ListSourceType(_reader.ReadElementString());
                                    }
                                    else {
                                        if ((((_reader.LocalName == @"SqlQueryName") 
                                                    && (_reader.NamespaceURI == Ns)))) {
                                            o.SqlQueryName = _reader.ReadElementString();
                                        }
                                        else {
                                            if ((((_reader.LocalName == @"SqlQueryValueColumnName") 
                                                        && (_reader.NamespaceURI == Ns)))) {
                                                // The value and display column names are stored as
                                                // text and are not checked against the query named
                                                // by SqlQueryName.
                                                o.SqlQueryValueColumnName = _reader.ReadElementString();
                                            }
                                            else {
                                                if ((((_reader.LocalName == @"SqlQueryDisplayNameColumnName") 
                                                            && (_reader.NamespaceURI == Ns)))) {
                                                    o.SqlQueryDisplayNameColumnName = _reader.ReadElementString();
                                                }
                                                else {
                                                    if ((((_reader.LocalName == @"SourceListGuid") 
                                                                && (_reader.NamespaceURI == Ns)))) {
                                                        // XmlConvert.ToGuid throws FormatException for text
                                                        // that is not a GUID, including an empty element.
                                                        o.SourceListGuid = XmlConvert.ToGuid(_reader.ReadElementString());
                                                    }
                                                    else {
                                                        // Accepted-names list: base names, exception-value
                                                        // trio and the six ListSettings names.
                                                        UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:InlineListItems, http://www.ixbelix.com/XmlSchema/Schema:ListSourceType, http://www.ixbelix.com/XmlSchema/Schema:SqlQueryName, http://www.ixbelix.com/XmlSchema/Schema:SqlQueryValueColumnName, http://www.ixbelix.com/XmlSchema/Schema:SqlQueryDisplayNameColumnName, http://www.ixbelix.com/XmlSchema/Schema:SourceListGuid"));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:RequiresOverride, http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Overrides, http://www.ixbelix.com/XmlSchema/Schema:InlineListItems, http://www.ixbelix.com/XmlSchema/Schema:ListSourceType, http://www.ixbelix.com/XmlSchema/Schema:SqlQueryName, http://www.ixbelix.com/XmlSchema/Schema:SqlQueryValueColumnName, http://www.ixbelix.com/XmlSchema/Schema:SqlQueryDisplayNameColumnName, http://www.ixbelix.com/XmlSchema/Schema:SourceListGuid"));
                    }
                    _reader.MoveToContent();
                }
                // Consumes the ListSettings end tag, so the caller's loop continues from the
                // following node.
                ReadEndElement();
            }
            return o;
        }
    }
#pragma warning restore 219
#pragma warning restore 414
#pragma warning restore 162
}
