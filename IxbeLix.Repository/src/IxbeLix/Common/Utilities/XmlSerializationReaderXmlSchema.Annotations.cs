/*
 * Reads XML Schema annotation, appinfo, documentation, key, unique, complexType and anyAttribute
 * elements from the shared Reader into the matching System.Xml.Schema objects. Each element reader
 * runs the same sequence: it optionally checks xsi:type and xsi:nil, sorts the attributes into
 * properties, namespace declarations or leftovers, returns early on an empty element, then loops
 * over child nodes until the end tag and consumes it. Child elements are handed to other Read
 * methods of the same partial class, so parsing recurses down the schema tree while every method
 * advances the one shared reader. An element reader expects to be called while positioned on its
 * start element and leaves the reader past that element. Enumerated attribute text is turned into
 * enum values by separate string-to-enum methods such as the one at the end.
 */
namespace IxbeLix.Common.Utilities {
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Xml;
    
    
    public partial class XmlSerializationReaderXmlSchema : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Builds an XmlSchemaAnnotation from the current element and appends each documentation
        /// and appinfo child to Items in the order they appear. The key, unique, complexType and
        /// anyAttribute readers below call it with (false, true), so for them the xsi:nil check is
        /// skipped and only the xsi:type check runs. It returns null only when isNullable is true
        /// and the element is marked nil; an annotation with no children still comes back as a
        /// non-null object with nothing added to Items.
        /// </summary>
        private System.Xml.Schema.XmlSchemaAnnotation Read8_XmlSchemaAnnotation(bool isNullable, bool checkType) {
            // GetXsiType is read while the reader is still on the start tag; with checkType false
            // no type check is made at all.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            // A missing xsi:type is accepted, but one that names another type, or the right name
            // in another namespace, throws. This test runs before the nil test, so a nil element
            // with a wrong xsi:type still throws.
            if ((checkType && (!(xsiType == null)))) {
                if (((xsiType.Name != this.id46_XmlSchemaAnnotation) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            // A nil element returns before any object is created or any attribute is examined.
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaAnnotation o = new System.Xml.Schema.XmlSchemaAnnotation();
            // Children go straight into the annotation's own Items collection; p is captured once
            // so the loop can test it for null and skip children rather than fail when there is no
            // collection.
            System.Xml.Schema.XmlSchemaObjectCollection p = o.Items;
            System.Xml.XmlAttribute[] attrList = null;
            int attrCount = 0;
            // Flags indexed by member slot record what has already been consumed; slot 1 is id. A
            // repeated id attribute fails the !paramsRead test and drops into the
            // leftover-attribute branch instead of overwriting the first value.
            bool[] paramsRead = new bool[4];
            // Attributes are visited in document order and each one lands in exactly one branch:
            // the id property, the namespace declarations, or the leftover list.
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsRead[1] 
                            && (this.Reader.LocalName == this.id11_id)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    // The namespaces object is created on the first declaration only, so it stays
                    // null on an element that declares none.
                    if ((o.Namespaces == null)) {
                        o.Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    // A name of length 5 that passed IsXmlnsAttribute can only be a bare xmlns,
                    // the default namespace, which is stored under the empty prefix; xmlns:xs has
                    // length 8 and is stored under its local name xs.
                    o.Namespaces.Add(((this.Reader.Name.Length == 5) 
                                    ? "" 
                                    : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    // Any other attribute is turned into an XmlAttribute node of the shared
                    // Document and kept on the object instead of being rejected;
                    // ParseWsdlArrayType lets the base class inspect it first.
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    // EnsureArrayIndex returns an array with room at index attrCount, growing it
                    // when needed; the result must be reassigned because it may be a new instance.
                    attrList = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attrList, attrCount, typeof(System.Xml.XmlAttribute))));
                    attrList[attrCount++] = attr;
                }
            }
            // ShrinkArray trims the buffer to the attrCount entries actually filled, so three
            // leftover attributes give an array of length 3 whatever the buffer's capacity.
            // Storing it here means the early return below already carries the attributes.
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
            // The attribute walk left the reader on the last attribute; MoveToElement returns it
            // to the element node so IsEmptyElement and ReadStartElement see the element rather
            // than an attribute.
            this.Reader.MoveToElement();
            // An empty <annotation/> has no end tag, so Skip consumes it and the method returns
            // here; going on to ReadStartElement would leave ReadEndElement with no closing tag to
            // match.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            // ReadStartElement consumes the start tag and MoveToContent steps past non-content
            // nodes to the first child or to the end tag.
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            // The iteration counter and saved ReaderCount feed CheckReaderCount at the bottom of
            // the loop, which checks that each pass moved the reader, so a branch that consumes
            // nothing cannot spin forever.
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            // The loop ends at this element's closing tag or at end of input; any EndElement met
            // here belongs to this element because every child is consumed whole by its own reader
            // or by UnknownNode.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // documentation and appinfo may repeat and interleave, and both append to
                    // Items, so <documentation/><appinfo/><documentation/> yields three entries in
                    // that order.
                    if (((this.Reader.LocalName == this.id47_documentation) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        if ((p == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            p.Add(this.Read6_XmlSchemaDocumentation(false, true));
                        }
                    }
                    else if (((this.Reader.LocalName == this.id48_appinfo) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        if ((p == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            p.Add(this.Read7_XmlSchemaAppInfo(false, true));
                        }
                    }
                    else {
                        // Any other element is given to UnknownNode together with the list of
                        // names this method accepts; UnknownNode consumes it and the loop
                        // continues.
                        this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:documentation, http://www.w3.org/2001/XMLSchema:appinfo");
                    }
                }
                else {
                    // Non-element content such as text directly inside the annotation goes the
                    // same way.
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:documentation, http://www.w3.org/2001/XMLSchema:appinfo");
                }
                // Positions the reader on the next child or on the end tag before NodeType is
                // tested again.
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Child elements never touch the attribute buffer, so the array stored here has the
            // same content as the one stored before the loop.
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
            // Consumes this element's end tag, leaving the reader on whatever follows for the
            // caller's own loop.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds an XmlSchemaAppInfo whose Markup holds the element's raw content: child elements
        /// as XmlNode trees and text runs as text nodes, in document order. Only the source
        /// attribute and namespace declarations are recognised, and unlike the schema objects in
        /// this file any other attribute is handed to UnknownNode instead of being kept. The
        /// annotation reader calls it with (false, true).
        /// </summary>
        private System.Xml.Schema.XmlSchemaAppInfo Read7_XmlSchemaAppInfo(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (!(xsiType == null)))) {
                if (((xsiType.Name != this.id49_XmlSchemaAppInfo) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaAppInfo o = new System.Xml.Schema.XmlSchemaAppInfo();
            // Growable buffer and fill count for Markup; it takes both elements and text, so it is
            // typed as XmlNode.
            System.Xml.XmlNode[] ns5_any_Loose = null;
            int ns5_any_LooseCount = 0;
            // Slot 1 marks source; a second source attribute fails the test and goes to
            // UnknownNode.
            bool[] paramsRead = new bool[3];
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsRead[1] 
                            && (this.Reader.LocalName == this.id50_source)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    // source passes through CollapseWhitespace before it is stored.
                    o.Source = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if ((o.Namespaces == null)) {
                        o.Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.Namespaces.Add(((this.Reader.Name.Length == 5) 
                                    ? "" 
                                    : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    // There is no leftover-attribute list here: an unrecognised attribute goes to
                    // UnknownNode with ":source" as the accepted name and is not stored on the
                    // object.
                    this.UnknownNode(((object)(o)), ":source");
                }
            }
            this.Reader.MoveToElement();
            // An empty <appinfo/> still gets Markup set from the untouched buffer, with no content
            // entries.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.Markup = ((System.Xml.XmlNode[])(this.ShrinkArray(ns5_any_Loose, ns5_any_LooseCount, typeof(System.Xml.XmlNode), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each child element is read whole by ReadXmlNode, keeping its nested markup
                    // as an XmlNode tree instead of mapping it to a schema type.
                    ns5_any_Loose = ((System.Xml.XmlNode[])(this.EnsureArrayIndex(ns5_any_Loose, ns5_any_LooseCount, typeof(System.Xml.XmlNode))));
                    ns5_any_Loose[ns5_any_LooseCount++] = this.ReadXmlNode(false);
                }
                else if (((((this.Reader.NodeType == System.Xml.XmlNodeType.Text) 
                            || (this.Reader.NodeType == System.Xml.XmlNodeType.CDATA)) 
                            || (this.Reader.NodeType == System.Xml.XmlNodeType.Whitespace)) 
                            || (this.Reader.NodeType == System.Xml.XmlNodeType.SignificantWhitespace))) {
                    // ReadString gathers a run of text-like nodes into one text node; for
                    // <appinfo>abc<x/>def</appinfo>, Markup ends up as text "abc", element x and
                    // text "def", three entries.
                    ns5_any_Loose = ((System.Xml.XmlNode[])(this.EnsureArrayIndex(ns5_any_Loose, ns5_any_LooseCount, typeof(System.Xml.XmlNode))));
                    ns5_any_Loose[ns5_any_LooseCount++] = this.Document.CreateTextNode(this.Reader.ReadString());
                }
                else {
                    // Node kinds not handled above go to UnknownNode with an empty accepted-name
                    // list and are not added to Markup.
                    this.UnknownNode(((object)(o)), "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Trims the buffer to the filled count before storing it, so Markup has exactly one
            // entry per captured node.
            o.Markup = ((System.Xml.XmlNode[])(this.ShrinkArray(ns5_any_Loose, ns5_any_LooseCount, typeof(System.Xml.XmlNode), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds an XmlSchemaDocumentation the same way as the appinfo reader, capturing mixed
        /// content into Markup, and also reads a lang attribute into Language. The annotation
        /// reader calls it with (false, true).
        /// </summary>
        private System.Xml.Schema.XmlSchemaDocumentation Read6_XmlSchemaDocumentation(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (!(xsiType == null)))) {
                if (((xsiType.Name != this.id51_XmlSchemaDocumentation) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaDocumentation o = new System.Xml.Schema.XmlSchemaDocumentation();
            System.Xml.XmlNode[] ns6_any_Loose = null;
            int ns6_any_LooseCount = 0;
            // Slot 1 marks source and slot 2 marks lang; a repeat of either goes to UnknownNode.
            bool[] paramsRead = new bool[4];
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsRead[1] 
                            && (this.Reader.LocalName == this.id50_source)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    o.Source = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (((!paramsRead[2] 
                            && (this.Reader.LocalName == this.id52_lang)) 
                            && (this.Reader.NamespaceURI == this.id53_Item))) {
                    // lang is matched in the namespace held by id53_Item, not the one in id5_Item
                    // used for source, and its value is stored exactly as written, without
                    // CollapseWhitespace.
                    o.Language = this.Reader.Value;
                    paramsRead[2] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if ((o.Namespaces == null)) {
                        o.Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.Namespaces.Add(((this.Reader.Name.Length == 5) 
                                    ? "" 
                                    : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    // Unrecognised attributes are reported and not stored, as in the appinfo
                    // reader.
                    this.UnknownNode(((object)(o)), ":source, http://www.w3.org/XML/1998/namespace");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.Markup = ((System.Xml.XmlNode[])(this.ShrinkArray(ns6_any_Loose, ns6_any_LooseCount, typeof(System.Xml.XmlNode), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                // Content is captured as in the appinfo reader: elements as XmlNode trees and text
                // runs as text nodes, kept in document order.
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    ns6_any_Loose = ((System.Xml.XmlNode[])(this.EnsureArrayIndex(ns6_any_Loose, ns6_any_LooseCount, typeof(System.Xml.XmlNode))));
                    ns6_any_Loose[ns6_any_LooseCount++] = this.ReadXmlNode(false);
                }
                else if (((((this.Reader.NodeType == System.Xml.XmlNodeType.Text) 
                            || (this.Reader.NodeType == System.Xml.XmlNodeType.CDATA)) 
                            || (this.Reader.NodeType == System.Xml.XmlNodeType.Whitespace)) 
                            || (this.Reader.NodeType == System.Xml.XmlNodeType.SignificantWhitespace))) {
                    ns6_any_Loose = ((System.Xml.XmlNode[])(this.EnsureArrayIndex(ns6_any_Loose, ns6_any_LooseCount, typeof(System.Xml.XmlNode))));
                    ns6_any_Loose[ns6_any_LooseCount++] = this.Document.CreateTextNode(this.Reader.ReadString());
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // The trimmed buffer becomes Markup; with no children this still runs and stores the
            // result of ShrinkArray for a count of zero.
            o.Markup = ((System.Xml.XmlNode[])(this.ShrinkArray(ns6_any_Loose, ns6_any_LooseCount, typeof(System.Xml.XmlNode), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds an XmlSchemaKey: id and name come from attributes, then the content gives at most
        /// one annotation, at most one selector and any number of field children. selector and each
        /// field are read by the same Read51_XmlSchemaXPath method and differ only in where the
        /// result is stored. Attributes it does not recognise are kept in UnhandledAttributes.
        /// </summary>
        private System.Xml.Schema.XmlSchemaKey Read54_XmlSchemaKey(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (!(xsiType == null)))) {
                if (((xsiType.Name != this.id54_XmlSchemaKey) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaKey o = new System.Xml.Schema.XmlSchemaKey();
            System.Xml.XmlAttribute[] attrList = null;
            int attrCount = 0;
            // The Fields collection is captured once, and each field child is appended to it in
            // document order.
            System.Xml.Schema.XmlSchemaObjectCollection p = o.Fields;
            // Slots used: 1 id, 4 name, 2 annotation, 5 selector; field has no slot because it may
            // repeat.
            bool[] paramsRead = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsRead[1] 
                            && (this.Reader.LocalName == this.id11_id)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (((!paramsRead[4] 
                            && (this.Reader.LocalName == this.id32_name)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    // name is stored exactly as written, while id goes through CollapseWhitespace.
                    o.Name = this.Reader.Value;
                    paramsRead[4] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if ((o.Namespaces == null)) {
                        o.Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.Namespaces.Add(((this.Reader.Name.Length == 5) 
                                    ? "" 
                                    : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    attrList = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attrList, attrCount, typeof(System.Xml.XmlAttribute))));
                    attrList[attrCount++] = attr;
                }
            }
            // Stored before the empty-element check so the early return below already carries the
            // leftover attributes.
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Once an annotation has been read, a second one fails this test and, being
                    // neither selector nor field, ends up at UnknownNode.
                    if (((!paramsRead[2] 
                                && (this.Reader.LocalName == this.id17_annotation)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else if (((!paramsRead[5] 
                                && (this.Reader.LocalName == this.id42_selector)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        // A second selector likewise falls past this branch to UnknownNode instead
                        // of replacing the first.
                        o.Selector = this.Read51_XmlSchemaXPath(false, true);
                        paramsRead[5] = true;
                    }
                    else if (((this.Reader.LocalName == this.id43_field) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        if ((p == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Example: <selector/><field/><field/> sets Selector and leaves Fields
                            // with two XPath objects in that order.
                            p.Add(this.Read51_XmlSchemaXPath(false, true));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:selector, http://www.w3.org/2001/XMLSchema:field");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:selector, http://www.w3.org/2001/XMLSchema:field");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
            // Consumes the end tag so the caller's loop resumes after this element.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds an XmlSchemaUnique with the same attribute and content handling as the key
        /// reader: id, name, an optional annotation and selector, repeated fields, and leftover
        /// attributes in UnhandledAttributes. The two methods differ only in the object created and
        /// the type name checked against xsi:type.
        /// </summary>
        private System.Xml.Schema.XmlSchemaUnique Read53_XmlSchemaUnique(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (!(xsiType == null)))) {
                if (((xsiType.Name != this.id55_XmlSchemaUnique) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaUnique o = new System.Xml.Schema.XmlSchemaUnique();
            System.Xml.XmlAttribute[] attrList = null;
            int attrCount = 0;
            System.Xml.Schema.XmlSchemaObjectCollection p = o.Fields;
            bool[] paramsRead = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsRead[1] 
                            && (this.Reader.LocalName == this.id11_id)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (((!paramsRead[4] 
                            && (this.Reader.LocalName == this.id32_name)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    o.Name = this.Reader.Value;
                    paramsRead[4] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if ((o.Namespaces == null)) {
                        o.Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.Namespaces.Add(((this.Reader.Name.Length == 5) 
                                    ? "" 
                                    : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    attrList = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attrList, attrCount, typeof(System.Xml.XmlAttribute))));
                    attrList[attrCount++] = attr;
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // A duplicate annotation or selector falls past its branch and reaches
                    // UnknownNode, while fields are appended without limit.
                    if (((!paramsRead[2] 
                                && (this.Reader.LocalName == this.id17_annotation)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else if (((!paramsRead[5] 
                                && (this.Reader.LocalName == this.id42_selector)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        o.Selector = this.Read51_XmlSchemaXPath(false, true);
                        paramsRead[5] = true;
                    }
                    else if (((this.Reader.LocalName == this.id43_field) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        if ((p == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            p.Add(this.Read51_XmlSchemaXPath(false, true));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:selector, http://www.w3.org/2001/XMLSchema:field");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:selector, http://www.w3.org/2001/XMLSchema:field");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds an XmlSchemaComplexType from its attributes and children. Attributes supply id,
        /// name, final, abstract, block and mixed; children supply an annotation, one content
        /// model, one particle, any number of attribute and attributeGroup entries and one
        /// anyAttribute, each parsed by its own Read method. Alternatives that fill the same
        /// property share one paramsRead slot, so only the first content model and the first
        /// particle are taken.
        /// </summary>
        private System.Xml.Schema.XmlSchemaComplexType Read50_XmlSchemaComplexType(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (!(xsiType == null)))) {
                if (((xsiType.Name != this.id56_XmlSchemaComplexType) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaComplexType o = new System.Xml.Schema.XmlSchemaComplexType();
            System.Xml.XmlAttribute[] attrList = null;
            int attrCount = 0;
            // Attribute declarations and attribute-group references both go into this one
            // Attributes collection, interleaved in the order they appear.
            System.Xml.Schema.XmlSchemaObjectCollection p = o.Attributes;
            // Slots used: 1 id, 4 name, 5 final, 6 abstract, 7 block, 8 mixed, 2 annotation, 9
            // content model, 10 particle, 12 anyAttribute.
            bool[] paramsRead = new bool[13];
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsRead[1] 
                            && (this.Reader.LocalName == this.id11_id)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (((!paramsRead[4] 
                            && (this.Reader.LocalName == this.id32_name)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    o.Name = this.Reader.Value;
                    paramsRead[4] = true;
                }
                else if (((!paramsRead[5] 
                            && (this.Reader.LocalName == this.id29_final)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    // final is converted by Read4_XmlSchemaDerivationMethod; block below goes
                    // through the same converter.
                    o.Final = this.Read4_XmlSchemaDerivationMethod(this.Reader.Value);
                    paramsRead[5] = true;
                }
                else if (((!paramsRead[6] 
                            && (this.Reader.LocalName == this.id26_abstract)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    // XmlConvert.ToBoolean accepts true, false, 1 or 0 and throws FormatException
                    // on anything else, so abstract="yes" stops the whole read.
                    o.IsAbstract = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[6] = true;
                }
                else if (((!paramsRead[7] 
                            && (this.Reader.LocalName == this.id27_block)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    o.Block = this.Read4_XmlSchemaDerivationMethod(this.Reader.Value);
                    paramsRead[7] = true;
                }
                else if (((!paramsRead[8] 
                            && (this.Reader.LocalName == this.id57_mixed)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    // mixed is converted the same way as abstract.
                    o.IsMixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[8] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if ((o.Namespaces == null)) {
                        o.Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.Namespaces.Add(((this.Reader.Name.Length == 5) 
                                    ? "" 
                                    : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    attrList = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attrList, attrCount, typeof(System.Xml.XmlAttribute))));
                    attrList[attrCount++] = attr;
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsRead[2] 
                                && (this.Reader.LocalName == this.id17_annotation)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else if (((!paramsRead[9] 
                                && (this.Reader.LocalName == this.id58_simpleContent)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        // simpleContent and complexContent both test slot 9, so whichever comes
                        // first sets ContentModel and a later one goes to UnknownNode; the cast
                        // widens the result to the ContentModel base type.
                        o.ContentModel = ((System.Xml.Schema.XmlSchemaContentModel)(this.Read44_XmlSchemaSimpleContent(false, true)));
                        paramsRead[9] = true;
                    }
                    else if (((!paramsRead[9] 
                                && (this.Reader.LocalName == this.id59_complexContent)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        o.ContentModel = ((System.Xml.Schema.XmlSchemaContentModel)(this.Read49_XmlSchemaComplexContent(false, true)));
                        paramsRead[9] = true;
                    }
                    else if (((!paramsRead[10] 
                                && (this.Reader.LocalName == this.id16_group)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        // group, sequence, choice and all all test slot 10: with
                        // <sequence/><choice/> only the sequence becomes Particle and the choice
                        // is reported through UnknownNode.
                        o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read13_XmlSchemaGroupRef(false, true)));
                        paramsRead[10] = true;
                    }
                    else if (((!paramsRead[10] 
                                && (this.Reader.LocalName == this.id60_sequence)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read57_XmlSchemaSequence(false, true)));
                        paramsRead[10] = true;
                    }
                    else if (((!paramsRead[10] 
                                && (this.Reader.LocalName == this.id61_choice)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read46_XmlSchemaChoice(false, true)));
                        paramsRead[10] = true;
                    }
                    else if (((!paramsRead[10] 
                                && (this.Reader.LocalName == this.id62_all)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read45_XmlSchemaAll(false, true)));
                        paramsRead[10] = true;
                    }
                    else if (((this.Reader.LocalName == this.id19_attributeGroup) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        // attributeGroup and attribute may repeat in any mix and both append to p,
                        // so <attribute/><attributeGroup/><attribute/> yields three entries in
                        // that order.
                        if ((p == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            p.Add(this.Read38_XmlSchemaAttributeGroupRef(false, true));
                        }
                    }
                    else if (((this.Reader.LocalName == this.id18_attribute) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        if ((p == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            p.Add(this.Read40_XmlSchemaAttribute(false, true));
                        }
                    }
                    else if (((!paramsRead[12] 
                                && (this.Reader.LocalName == this.id63_anyAttribute)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        // anyAttribute fills a single property; a second one fails the slot 12
                        // test and reaches UnknownNode.
                        o.AnyAttribute = this.Read41_XmlSchemaAnyAttribute(false, true);
                        paramsRead[12] = true;
                    }
                    else {
                        // The accepted-name list given to UnknownNode names every child this
                        // method handles.
                        this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleContent, http://www.w3.org/2001/XMLSchema:complexContent, http://www.w3.org/2001/XMLSchema:group, http://www.w3.org/2001/XMLSchema:sequence, http://www.w3.org/2001/XMLSchema:choice, http://www.w3.org/2001/XMLSchema:all, http://www.w3.org/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/2001/XMLSchema:anyAttribute");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleContent, http://www.w3.org/2001/XMLSchema:complexContent, http://www.w3.org/2001/XMLSchema:group, http://www.w3.org/2001/XMLSchema:sequence, http://www.w3.org/2001/XMLSchema:choice, http://www.w3.org/2001/XMLSchema:all, http://www.w3.org/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/2001/XMLSchema:anyAttribute");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds an XmlSchemaAnyAttribute from its id, namespace and processContents attributes
        /// plus an optional annotation child. Other attributes are kept in UnhandledAttributes and
        /// any other child goes to UnknownNode. The complex type reader above calls it with (false,
        /// true).
        /// </summary>
        private System.Xml.Schema.XmlSchemaAnyAttribute Read41_XmlSchemaAnyAttribute(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (!(xsiType == null)))) {
                if (((xsiType.Name != this.id64_XmlSchemaAnyAttribute) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaAnyAttribute o = new System.Xml.Schema.XmlSchemaAnyAttribute();
            System.Xml.XmlAttribute[] attrList = null;
            int attrCount = 0;
            bool[] paramsRead = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsRead[1] 
                            && (this.Reader.LocalName == this.id11_id)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (((!paramsRead[4] 
                            && (this.Reader.LocalName == this.id65_namespace)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    // namespace is stored as the raw attribute text, with no whitespace collapsing
                    // and no splitting into separate URIs.
                    o.Namespace = this.Reader.Value;
                    paramsRead[4] = true;
                }
                else if (((!paramsRead[5] 
                            && (this.Reader.LocalName == this.id66_processContents)) 
                            && (this.Reader.NamespaceURI == this.id5_Item))) {
                    // processContents is mapped by Read14_XmlSchemaContentProcessing, which throws
                    // on any value outside its three names.
                    o.ProcessContents = this.Read14_XmlSchemaContentProcessing(this.Reader.Value);
                    paramsRead[5] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if ((o.Namespaces == null)) {
                        o.Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.Namespaces.Add(((this.Reader.Name.Length == 5) 
                                    ? "" 
                                    : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    attrList = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attrList, attrCount, typeof(System.Xml.XmlAttribute))));
                    attrList[attrCount++] = attr;
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Only the first annotation child is taken; a second one reaches UnknownNode.
                    if (((!paramsRead[2] 
                                && (this.Reader.LocalName == this.id17_annotation)) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attrList, attrCount, typeof(System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps processContents text to XmlSchemaContentProcessing by exact, case-sensitive match:
        /// "lax" gives Lax, while "Lax" or " lax" with a leading space reach the default and throw
        /// the exception built by CreateUnknownConstantException. Nothing is trimmed or normalised
        /// before the switch.
        /// </summary>
        private System.Xml.Schema.XmlSchemaContentProcessing Read14_XmlSchemaContentProcessing(string s) {
            switch (s) {
                case "skip":
                    return System.Xml.Schema.XmlSchemaContentProcessing.Skip;
                case "lax":
                    return System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                case "strict":
                    return System.Xml.Schema.XmlSchemaContentProcessing.Strict;
            
                default:
                    throw this.CreateUnknownConstantException(s, typeof(System.Xml.Schema.XmlSchemaContentProcessing));
            }
        }
    }
}
