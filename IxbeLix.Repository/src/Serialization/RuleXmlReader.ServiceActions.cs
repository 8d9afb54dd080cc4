/*
 * Builds rule-definition objects for several action types (XPath query, web-service operation,
 * REST service and workflow) and their nested parts from the XML under _reader, creating one
 * object per element. Every Read_ method follows the same path: CheckNull may return null at once,
 * each attribute is offered to Read_RuleRepositoryDefBaseAttribute before any type-specific check,
 * and each child element is offered to Read_RuleRepositoryDefBaseElement (and, for the action
 * types, Read_Versions) before the method's own names are tried. Wrapper elements become
 * collections by calling an item reader once per child: the web-service reader calls
 * Read_TypeMapping, which calls Read_FieldMapping, which calls itself for nested mappings.
 * Anything unmatched goes to UnknownNode with the names that were expected. All methods share one
 * reader position, and once a method has read children it calls ReadEndElement so that the
 * caller's loop resumes after that element.
 */
#pragma warning disable 1591

namespace IxbeLix.Repository.Serialization {
    using System;
    using System.Xml;
    using IxbeLix.Repository;
    using IxbeLix.Repository.RuleElements;
    
    
    internal sealed partial class RuleXmlReader {
        
        /// <summary>
        /// Returns a new ExecuteXPathQueryActionDef filled from the element under the reader, or
        /// null when CheckNull returns true. isNullable and checkType go straight to CheckNull
        /// together with the type name. The object gets scalar text values, two boolean flags and
        /// two lists of NameExpressionPairDef items.
        /// </summary>
        private IxbeLix.Repository.RuleElements.ExecuteXPathQueryActionDef Read_ExecuteXPathQueryActionDef(bool isNullable, bool checkType) {
            // The null test comes before the object is created and before any attribute is read,
            // so a null result leaves every attribute and child unread by this method.
            if ((this.CheckNull("ExecuteXPathQueryActionDef", isNullable, checkType) == true)) {
                return null;
            }
            // The object exists before the attribute loop because
            // Read_RuleRepositoryDefBaseAttribute stores values directly into it.
            IxbeLix.Repository.RuleElements.ExecuteXPathQueryActionDef o = new IxbeLix.Repository.RuleElements.ExecuteXPathQueryActionDef();
            // Each attribute goes first to Read_RuleRepositoryDefBaseAttribute, which returns true
            // once it has taken the value. Only when that returns false and IsXmlnsAttribute also
            // returns false is the attribute reported. This type adds no attributes of its own, so
            // the expected list is just UnknownRuleRepositoryDefBaseAttributeNames.
            while (_reader.MoveToNextAttribute()) {
                if (!this.Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(this._reader.Name)) {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            // When MoveToChildElements returns false, the object is returned with only its
            // attribute values and ReadEndElement is not called on this path. Every property not
            // covered by an attribute keeps the value the constructor gave it.
            if (!this.MoveToChildElements()) {
                return o;
            }
            // Runs until the action's end tag, or until the reader reports None, which XmlReader
            // does once input is used up, so truncated input ends the loop instead of spinning.
            // Each pass handles one node and then calls MoveToContent before testing again.
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // The base reader is asked first, and Read_Versions only if the base reader
                    // returns false, because && short-circuits. The names below are matched only
                    // when both return false, so reordering these calls changes which reader takes
                    // a name that both accept.
                    if (!this.Read_RuleRepositoryDefBaseElement(o)
                                && !this.Read_Versions(o)) {
                        // Every name test needs both the local name and NamespaceURI equal to Ns.
                        // The same local name with no namespace, or in another namespace, falls
                        // through to UnknownNode.
                        if (((_reader.LocalName == "ColumnMappings") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // When ReadNull returns true the wrapper adds nothing. Otherwise Add
                            // is called on o.ColumnMappings without creating it first, so the
                            // collection must already be non-null at this point. The web-service
                            // reader below handles this differently and creates its lists on
                            // demand.
                            if (!this.ReadNull()) {
                                // A self-closing <ColumnMappings/> has no separate end tag for
                                // ReadStartElement and ReadEndElement to pair with, so it is
                                // skipped whole and the list keeps its earlier entries.
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    // Enters the wrapper. MoveToContent then passes over
                                    // whitespace and comments, so the loop test sees either the
                                    // first item or the wrapper's end tag.
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "NameExpressionPairDef") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Items are read with isNullable true, so an item
                                                // for which CheckNull returns true comes back as
                                                // null and null is added as an entry. Repeated
                                                // ColumnMappings wrappers all append to the same
                                                // list: wrappers holding 2 and then 3 items give 5
                                                // entries, in document order.
                                                o.ColumnMappings.Add(this.Read_NameExpressionPairDef(true, true));
                                            }
                                            else {
                                                // A foreign element inside the wrapper is reported
                                                // with null as the owner, and the expected text
                                                // names only the item element. The loop depends on
                                                // UnknownNode moving past the node, because
                                                // MoveToContent alone does not move off an element
                                                // or a text node.
                                                this.UnknownNode(null, (Ns + ":NameExpressionPairDef"));
                                            }
                                        }
                                        else {
                                            // Content that MoveToContent stops on but that is not
                                            // an element, such as text or CDATA between items, is
                                            // reported the same way.
                                            this.UnknownNode(null, (Ns + ":NameExpressionPairDef"));
                                        }
                                        // Moves past whitespace after each item, so the next test
                                        // sees the following item or the wrapper's end tag.
                                        _reader.MoveToContent();
                                    }
                                    // Consumes the wrapper's end tag through this class's
                                    // ReadEndElement, so the outer loop resumes at the sibling
                                    // after ColumnMappings.
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (((_reader.LocalName == "XPathQuery") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // ReadElementString returns the element's text and moves past its end
                            // tag. <XPathQuery/> gives an empty string, not null, and a child
                            // element inside XPathQuery makes XmlReader throw. If XPathQuery
                            // appears twice, the second value overwrites the first.
                            o.XPathQuery = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "DefaultReturnValue") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Kept as the raw element text, with no conversion here. An empty
                            // element stores an empty string.
                            o.DefaultReturnValue = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "QueryReturnAssignTo") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Uses the same text rules as XPathQuery, so a repeated element leaves
                            // the last value.
                            o.QueryReturnAssignTo = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "ParameterValues") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Follows the ColumnMappings pattern, with the same item element, null
                            // handling and reliance on an existing collection, but fills
                            // o.ParameterValues.
                            if (!this.ReadNull()) {
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "NameExpressionPairDef") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // A null item result is added as a null entry here
                                                // as well. Parameter items keep the order in which
                                                // they appear.
                                                o.ParameterValues.Add(this.Read_NameExpressionPairDef(true, true));
                                            }
                                            else {
                                                this.UnknownNode(null, (Ns + ":NameExpressionPairDef"));
                                            }
                                        }
                                        else {
                                            this.UnknownNode(null, (Ns + ":NameExpressionPairDef"));
                                        }
                                        _reader.MoveToContent();
                                    }
                                    // Ends the ParameterValues wrapper so that parsing continues
                                    // with the action's next child.
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (((_reader.LocalName == "ReturnFirstRow") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // XmlConvert.ToBoolean trims whitespace and then accepts only true,
                            // false, 1 and 0. For example, " 1 " gives true, while "True" or "yes"
                            // throws FormatException, and that exception leaves this method.
                            o.ReturnFirstRow = XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else if (((_reader.LocalName == "AppendToTargetCollection") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Parsed by the same rules as ReturnFirstRow. If the element is
                            // absent, the flag keeps its constructed value.
                            o.AppendToTargetCollection = XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else {
                            // An element name that matched nothing is reported with o and the full
                            // text of accepted names: the base names, then Versions, then every
                            // name in the if-chain above. When a property is added to the chain,
                            // this list and the non-element list below need the same entry.
                            this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:Versions" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:ColumnMappings" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:XPathQuery" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:DefaultReturnValue" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:QueryReturnAssignTo" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:ParameterValues" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:ReturnFirstRow" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:AppendToTargetCollection");
                        }
                    }
                }
                else {
                    // Reached for nodes directly inside the action that are not elements, such as
                    // stray text, and reports them with the same list of accepted names.
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:Versions" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:ColumnMappings" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:XPathQuery" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:DefaultReturnValue" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:QueryReturnAssignTo" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:ParameterValues" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:ReturnFirstRow" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:AppendToTargetCollection");
                }
                // Passes over whitespace, comments and processing instructions left after the
                // handled child, so the loop condition tests real content.
                _reader.MoveToContent();
            }
            // Consumes the action's own end tag. Without this call the caller's loop would meet
            // this end tag and stop, treating it as the end of its own element.
            ReadEndElement();
            // Returns the filled object. Scalars hold the last matching child's value, and lists
            // hold every item read.
            return o;
        }
        
        /// <summary>
        /// Reads one name/expression pair, the item type of both lists in the XPath action. Besides
        /// the base attributes and elements it knows only Expression, and it does not call
        /// Read_Versions.
        /// </summary>
        private NameExpressionPairDef Read_NameExpressionPairDef(bool isNullable, bool checkType) {
            if ((this.CheckNull("NameExpressionPairDef", isNullable, checkType) == true)) {
                return null;
            }
            // Created before the attribute loop so the base attribute reader has an object to
            // store into.
            NameExpressionPairDef o = new NameExpressionPairDef();
            while (_reader.MoveToNextAttribute()) {
                // Same attribute rule as the action readers: base reader first, then the
                // IsXmlnsAttribute test, and UnknownNode for the rest.
                if (!this.Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(this._reader.Name)) {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            // A pair without child content is returned with only its attributes set, and
            // Expression keeps its constructed value.
            if (!this.MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Only the base element reader is tried before Expression. Any other name,
                    // including Versions, goes to UnknownNode with a list that names Expression
                    // alone.
                    if (!this.Read_RuleRepositoryDefBaseElement(o)) {
                        if (((_reader.LocalName == "Expression") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Expression is read by Read_CalcDef with isNullable false. A second
                            // Expression child replaces the first, so only the last CalcDef is
                            // kept.
                            o.Expression = this.Read_CalcDef(false, true);
                        }
                        else {
                            // The expected text here is the base element names plus Expression
                            // only.
                            this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:Expression");
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:Expression");
                }
                _reader.MoveToContent();
            }
            // Ends the pair element, so the list loop in the caller continues with the next item.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a web-service operation action. Two integers and two names come from element text,
        /// and four wrapper elements each become a TypeMappingCollection whose items are read by
        /// Read_TypeMapping. Attribute handling is base-only, as in the XPath reader.
        /// </summary>
        private IxbeLix.Repository.RuleElements.ExecuteWebServiceOperationActionDef Read_ExecuteWebServiceOperationActionDef(bool isNullable, bool checkType) {
            if ((this.CheckNull("ExecuteWebServiceOperationActionDef", isNullable, checkType) == true)) {
                return null;
            }
            IxbeLix.Repository.RuleElements.ExecuteWebServiceOperationActionDef o = new IxbeLix.Repository.RuleElements.ExecuteWebServiceOperationActionDef();
            while (_reader.MoveToNextAttribute()) {
                if (!this.Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(this._reader.Name)) {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            // Without child content the action keeps all eight properties at their constructed
            // values, with only attributes applied.
            if (!this.MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Same order as the XPath reader: base elements first, then Versions, then the
                    // names below.
                    if (!this.Read_RuleRepositoryDefBaseElement(o)
                                && !this.Read_Versions(o)) {
                        if (((_reader.LocalName == "TimeoutMs") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // XmlConvert.ToInt32 parses with the invariant culture and allows
                            // surrounding whitespace and a leading sign. For example, " 5000 "
                            // gives 5000 and "-1" gives -1, while "5,000" throws FormatException
                            // and "3000000000" throws OverflowException. No range check follows,
                            // so zero or a negative value is stored as read.
                            o.TimeoutMs = XmlConvert.ToInt32(_reader.ReadElementString());
                        }
                        else if (((_reader.LocalName == "Retry") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Retry uses the same integer parsing and is stored without any bound
                            // applied here.
                            o.Retry = XmlConvert.ToInt32(_reader.ReadElementString());
                        }
                        else if (((_reader.LocalName == "WebServiceEndPointName") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Both the endpoint name and the operation name are kept as raw text,
                            // and an empty element stores an empty string.
                            o.WebServiceEndPointName = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "OperationName") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.OperationName = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "Inputs") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Unlike ColumnMappings, the list is created here if it is still null,
                            // and this happens before the empty-element test. <Inputs/> therefore
                            // leaves an empty collection, while a wrapper for which ReadNull
                            // returns true leaves o.Inputs as it was, possibly null.
                            if (!this.ReadNull()) {
                                if ((o.Inputs == null)) {
                                    o.Inputs = new IxbeLix.Repository.RuleElements.TypeMappingCollection();
                                }
                                // An empty wrapper is skipped after the collection exists, so the
                                // collection stays empty.
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "TypeMapping") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Each TypeMapping is read with isNullable true. A
                                                // null result becomes a null entry, and entries keep
                                                // document order across repeated Inputs wrappers.
                                                o.Inputs.Add(this.Read_TypeMapping(true, true));
                                            }
                                            else {
                                                // A foreign element among the items is reported with
                                                // null as the owner, naming TypeMapping as the only
                                                // expected element.
                                                this.UnknownNode(null, (Ns + ":TypeMapping"));
                                            }
                                        }
                                        else {
                                            this.UnknownNode(null, (Ns + ":TypeMapping"));
                                        }
                                        _reader.MoveToContent();
                                    }
                                    // Closes the Inputs wrapper before the outer loop continues.
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (((_reader.LocalName == "Outputs") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Outputs repeats the Inputs branch step for step, differing only in
                            // the target property. The same holds for ResponseHeaders and
                            // RequestHeaders, so a change to one of these four branches usually
                            // belongs in all four.
                            if (!this.ReadNull()) {
                                if ((o.Outputs == null)) {
                                    o.Outputs = new IxbeLix.Repository.RuleElements.TypeMappingCollection();
                                }
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "TypeMapping") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Output mappings follow the same null-entry and
                                                // ordering rules as Inputs.
                                                o.Outputs.Add(this.Read_TypeMapping(true, true));
                                            }
                                            else {
                                                this.UnknownNode(null, (Ns + ":TypeMapping"));
                                            }
                                        }
                                        else {
                                            this.UnknownNode(null, (Ns + ":TypeMapping"));
                                        }
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (((_reader.LocalName == "ResponseHeaders") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Same create-if-null and empty-wrapper rules as Inputs, filling
                            // ResponseHeaders.
                            if (!this.ReadNull()) {
                                if ((o.ResponseHeaders == null)) {
                                    o.ResponseHeaders = new IxbeLix.Repository.RuleElements.TypeMappingCollection();
                                }
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "TypeMapping") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                o.ResponseHeaders.Add(this.Read_TypeMapping(true, true));
                                            }
                                            else {
                                                this.UnknownNode(null, (Ns + ":TypeMapping"));
                                            }
                                        }
                                        else {
                                            this.UnknownNode(null, (Ns + ":TypeMapping"));
                                        }
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (((_reader.LocalName == "RequestHeaders") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Same rules again, filling RequestHeaders. This is the last name
                            // tried before UnknownNode.
                            if (!this.ReadNull()) {
                                if ((o.RequestHeaders == null)) {
                                    o.RequestHeaders = new IxbeLix.Repository.RuleElements.TypeMappingCollection();
                                }
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "TypeMapping") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                o.RequestHeaders.Add(this.Read_TypeMapping(true, true));
                                            }
                                            else {
                                                this.UnknownNode(null, (Ns + ":TypeMapping"));
                                            }
                                        }
                                        else {
                                            this.UnknownNode(null, (Ns + ":TypeMapping"));
                                        }
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else {
                            // The accepted-name text lists the base names, Versions and the eight
                            // property names matched above, in the same order as the if-chain.
                            this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:Versions" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:TimeoutMs" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:Retry" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:WebServiceEndPointName" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:OperationName" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:Inputs" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:Outputs" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:ResponseHeaders" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:RequestHeaders");
                        }
                    }
                }
                else {
                    // Non-element nodes directly inside the action are reported with the identical
                    // list.
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:Versions" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:TimeoutMs" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:Retry" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:WebServiceEndPointName" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:OperationName" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:Inputs" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:Outputs" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:ResponseHeaders" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:RequestHeaders");
                }
                _reader.MoveToContent();
            }
            // Consumes the action's end tag so the caller's loop resumes after it.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one TypeMapping, made of a DataType string and an optional FieldMappings wrapper
        /// whose FieldMapping items are read by Read_FieldMapping. It has no Versions handling.
        /// </summary>
        private IxbeLix.Repository.RuleElements.TypeMapping Read_TypeMapping(bool isNullable, bool checkType) {
            if ((this.CheckNull("TypeMapping", isNullable, checkType) == true)) {
                return null;
            }
            IxbeLix.Repository.RuleElements.TypeMapping o = new IxbeLix.Repository.RuleElements.TypeMapping();
            while (_reader.MoveToNextAttribute()) {
                if (!this.Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(this._reader.Name)) {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            // A mapping with no child content has only its attributes applied, and FieldMappings
            // keeps its constructed value.
            if (!this.MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!this.Read_RuleRepositoryDefBaseElement(o)) {
                        if (((_reader.LocalName == "DataType") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // DataType is stored as text here, and a repeated DataType overwrites
                            // the earlier one.
                            o.DataType = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "FieldMappings") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Creates the FieldMappingCollection on first use, before the empty
                            // check. <FieldMappings/> gives an empty collection, while a wrapper
                            // for which ReadNull returns true leaves the property as constructed.
                            if (!this.ReadNull()) {
                                if ((o.FieldMappings == null)) {
                                    o.FieldMappings = new IxbeLix.Repository.RuleElements.FieldMappingCollection();
                                }
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "FieldMapping") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Each FieldMapping may itself hold FieldMappings,
                                                // so this call can recurse as deep as the document
                                                // nests.
                                                o.FieldMappings.Add(this.Read_FieldMapping(true, true));
                                            }
                                            else {
                                                this.UnknownNode(null, (Ns + ":FieldMapping"));
                                            }
                                        }
                                        else {
                                            this.UnknownNode(null, (Ns + ":FieldMapping"));
                                        }
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else {
                            // The accepted-name text here is the base names plus DataType and
                            // FieldMappings.
                            this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:DataType" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:FieldMappings");
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:DataType" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:FieldMappings");
                }
                _reader.MoveToContent();
            }
            // Ends the TypeMapping element so the collection loop in the web-service reader moves
            // on to the next item.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one FieldMapping, including its nested mappings through a recursive call. Each
        /// nesting level adds one active call: a mapping nested three levels deep means three
        /// Read_FieldMapping calls on the stack at once, so the document's depth sets the stack
        /// depth.
        /// </summary>
        private IxbeLix.Repository.RuleElements.FieldMapping Read_FieldMapping(bool isNullable, bool checkType) {
            if ((this.CheckNull("FieldMapping", isNullable, checkType) == true)) {
                return null;
            }
            IxbeLix.Repository.RuleElements.FieldMapping o = new IxbeLix.Repository.RuleElements.FieldMapping();
            while (_reader.MoveToNextAttribute()) {
                if (!this.Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(this._reader.Name)) {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            // A mapping with no child content keeps its constructed flags and paths, with only
            // attributes applied.
            if (!this.MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Only the base element reader is tried first, and no Versions child is
                    // recognised here.
                    if (!this.Read_RuleRepositoryDefBaseElement(o)) {
                        if (((_reader.LocalName == "FieldPath") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // FieldPath and MappedPath are both kept as raw text. The pair is not
                            // compared or checked against each other here.
                            o.FieldPath = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "MappedPath") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.MappedPath = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "DataType") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // This DataType is the mapping's own and is independent of the
                            // enclosing TypeMapping's DataType.
                            o.DataType = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "IsCollection") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // IsCollection, IsComplex and IsSubclass are independent flags, each
                            // parsed by XmlConvert.ToBoolean with the same accepted forms. Any
                            // combination is stored as read, and an absent flag keeps its
                            // constructed value.
                            o.IsCollection = XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else if (((_reader.LocalName == "IsComplex") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.IsComplex = XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else if (((_reader.LocalName == "IsSubclass") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.IsSubclass = XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else if (((_reader.LocalName == "FieldMappings") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Nested mappings go into this mapping's own collection, created on
                            // first use. The recursive call reads its element completely, end tag
                            // included, before control returns to this loop.
                            if (!this.ReadNull()) {
                                if ((o.FieldMappings == null)) {
                                    o.FieldMappings = new IxbeLix.Repository.RuleElements.FieldMappingCollection();
                                }
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "FieldMapping") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Recursive call: it uses the same reader and
                                                // returns only after the nested element's end tag
                                                // has been consumed.
                                                o.FieldMappings.Add(this.Read_FieldMapping(true, true));
                                            }
                                            else {
                                                this.UnknownNode(null, (Ns + ":FieldMapping"));
                                            }
                                        }
                                        else {
                                            this.UnknownNode(null, (Ns + ":FieldMapping"));
                                        }
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else {
                            // The accepted-name text lists the base names and the seven names
                            // matched above.
                            this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:FieldPath" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:MappedPath" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:DataType" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:IsCollection" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:IsComplex" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:IsSubclass" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:FieldMappings");
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:FieldPath" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:MappedPath" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:DataType" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:IsCollection" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:IsComplex" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:IsSubclass" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:FieldMappings");
                }
                _reader.MoveToContent();
            }
            // Ends this FieldMapping, which at a nested level returns control to the parent
            // mapping's list loop.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a REST service action. Unlike the readers above it accepts an Operation attribute
        /// besides the base attributes, and its children are AssignReturnValueToField and an
        /// InputValues list.
        /// </summary>
        private IxbeLix.Repository.RuleElements.ExecuteRestServiceActionDef Read_ExecuteRestServiceActionDef(bool isNullable, bool checkType) {
            if ((this.CheckNull("ExecuteRestServiceActionDef", isNullable, checkType) == true)) {
                return null;
            }
            IxbeLix.Repository.RuleElements.ExecuteRestServiceActionDef o = new IxbeLix.Repository.RuleElements.ExecuteRestServiceActionDef();
            while (_reader.MoveToNextAttribute()) {
                // Attributes the base reader does not take are tested in this order: Operation,
                // then IsXmlnsAttribute, then UnknownNode.
                if (!this.Read_RuleRepositoryDefBaseAttribute(o)) {
                    // Only an unprefixed Operation attribute matches, because such attributes have
                    // an empty namespace URI. The value is stored as raw text with no check.
                    if (((_reader.LocalName == "Operation") 
                                && (_reader.NamespaceURI == string.Empty))) {
                        o.Operation = _reader.Value;
                    }
                    else if (!IsXmlnsAttribute(this._reader.Name)) {
                        // The accepted-name text is a literal ending in :Operation and is not
                        // built from UnknownRuleRepositoryDefBaseAttributeNames, so it changes
                        // only when edited here.
                        this.UnknownNode(((object)(o)), ":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName, :Operation");
                    }
                }
            }
            // Without child content, AssignReturnValueToField and InputValues keep their
            // constructed values.
            if (!this.MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!this.Read_RuleRepositoryDefBaseElement(o)
                                && !this.Read_Versions(o)) {
                        if (((_reader.LocalName == "AssignReturnValueToField") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // AssignReturnValueToField is a CalcDef rather than text, read with
                            // isNullable false like Expression in the pair reader. A repeated
                            // element replaces the earlier CalcDef.
                            o.AssignReturnValueToField = this.Read_CalcDef(false, true);
                        }
                        else if (((_reader.LocalName == "InputValues") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // InputValues is created on demand, before the empty test, like the
                            // web-service lists, so an empty wrapper gives an empty collection.
                            if (!this.ReadNull()) {
                                if ((o.InputValues == null)) {
                                    o.InputValues = new IxbeLix.Repository.RuleElements.ExecuteRestServiceActionParameterValueDefCollection();
                                }
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "ExecuteRestServiceActionParameterValueDef") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Items are read with isNullable true, and a null
                                                // result is stored as a null entry.
                                                o.InputValues.Add(this.Read_ExecuteRestServiceActionParameterValueDef(true, true));
                                            }
                                            else {
                                                this.UnknownNode(null, (Ns + ":ExecuteRestServiceActionParameterValueDef"));
                                            }
                                        }
                                        else {
                                            this.UnknownNode(null, (Ns + ":ExecuteRestServiceActionParameterValueDef"));
                                        }
                                        _reader.MoveToContent();
                                    }
                                    // Closes the InputValues wrapper.
                                    ReadEndElement();
                                }
                            }
                        }
                        else {
                            // The accepted-name text is the base names, Versions,
                            // AssignReturnValueToField and InputValues.
                            this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:Versions" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:AssignReturnValueToField" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:InputValues");
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:Versions" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:AssignReturnValueToField" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:InputValues");
                }
                _reader.MoveToContent();
            }
            // Consumes the REST action's end tag.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one REST input value, made of an argument name, an input type and a value
        /// expression. It has no Versions handling.
        /// </summary>
        private IxbeLix.Repository.RuleElements.ExecuteRestServiceActionParameterValueDef Read_ExecuteRestServiceActionParameterValueDef(bool isNullable, bool checkType) {
            if ((this.CheckNull("ExecuteRestServiceActionParameterValueDef", isNullable, checkType) == true)) {
                return null;
            }
            IxbeLix.Repository.RuleElements.ExecuteRestServiceActionParameterValueDef o = new IxbeLix.Repository.RuleElements.ExecuteRestServiceActionParameterValueDef();
            while (_reader.MoveToNextAttribute()) {
                if (!this.Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(this._reader.Name)) {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            // An input value without child content keeps its constructed name, type and value.
            if (!this.MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!this.Read_RuleRepositoryDefBaseElement(o)) {
                        if (((_reader.LocalName == "ArgName") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // The argument name is raw text, and an empty element gives an empty
                            // string.
                            o.ArgName = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "InputType") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // InputType is not stored as text. The element text is passed to
                            // Read_DataType and its result is stored, so the accepted spellings
                            // are decided by that method.
                            o.InputType = Read_DataType(_reader.ReadElementString());
                        }
                        else if (((_reader.LocalName == "ArgValue") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // ArgValue is a CalcDef read with isNullable false, the same as
                            // AssignReturnValueToField.
                            o.ArgValue = this.Read_CalcDef(false, true);
                        }
                        else {
                            // The accepted-name text is the base names plus ArgName, InputType and
                            // ArgValue.
                            this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:ArgName" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:InputType" + ", " +
                                                                "http://www.ixbelix.com/XmlSchema/Schema:ArgValue");
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:ArgName" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:InputType" + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:ArgValue");
                }
                _reader.MoveToContent();
            }
            // Ends the input value element so the InputValues loop continues.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a workflow action whose own settings are all attributes. Its only recognised
        /// children are the base elements and Versions.
        /// </summary>
        private IxbeLix.Repository.RuleElements.ExecuteWorkflowActionDef Read_ExecuteWorkflowActionDef(bool isNullable, bool checkType) {
            if ((this.CheckNull("ExecuteWorkflowActionDef", isNullable, checkType) == true)) {
                return null;
            }
            IxbeLix.Repository.RuleElements.ExecuteWorkflowActionDef o = new IxbeLix.Repository.RuleElements.ExecuteWorkflowActionDef();
            while (_reader.MoveToNextAttribute()) {
                // Attributes not taken by the base reader are tested against the two workflow
                // names, both of which must be unprefixed, and then against IsXmlnsAttribute.
                if (!this.Read_RuleRepositoryDefBaseAttribute(o)) {
                    if (((_reader.LocalName == "WorkflowEndPointName") 
                                && (_reader.NamespaceURI == string.Empty))) {
                        // The endpoint name is stored as the raw attribute value.
                        o.WorkflowEndPointName = _reader.Value;
                    }
                    else if (((_reader.LocalName == "WorkflowTimeout") 
                                && (_reader.NamespaceURI == string.Empty))) {
                        // WorkflowTimeout is stored as text with no numeric parsing, unlike
                        // TimeoutMs in the web-service reader. A value such as "abc" is therefore
                        // stored unchanged here.
                        o.WorkflowTimeout = _reader.Value;
                    }
                    else if (!IsXmlnsAttribute(this._reader.Name)) {
                        // The accepted-name text is a literal ending in :WorkflowEndPointName and
                        // :WorkflowTimeout, maintained separately from
                        // UnknownRuleRepositoryDefBaseAttributeNames.
                        this.UnknownNode(((object)(o)), ":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName, :WorkflowEndPointName, :WorkflowTimeout");
                    }
                }
            }
            // Without child content the action is complete once its attributes are read.
            if (!this.MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // This type has no child properties of its own, so an element is taken by the
                    // base reader or Read_Versions, or else reported with the base names plus
                    // Versions.
                    if (!this.Read_RuleRepositoryDefBaseElement(o)
                                && !this.Read_Versions(o)) {
                        this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                            "http://www.ixbelix.com/XmlSchema/Schema:Versions");
                    }
                }
                else {
                    // Non-element content inside the workflow element is reported with the same
                    // list.
                    this.UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseElementNames + ", " +
                                                        "http://www.ixbelix.com/XmlSchema/Schema:Versions");
                }
                _reader.MoveToContent();
            }
            // Ends on the workflow element's end tag, as every other reader in this class does
            // after reading children.
            ReadEndElement();
            return o;
        }
    }
}

#pragma warning restore 1591
