/*
 * Reads five kinds of XML Schema object from an XmlReader positioned on an element's start tag:
 * simple content, its extension and restriction, attribute group definitions and model group
 * definitions. Each reader first handles optional xsi:type and nil checks. It then makes one pass
 * over the attributes, which fills id, base or name, collects namespace declarations and keeps
 * every other attribute as an unhandled XmlAttribute. Finally a loop over the child elements
 * dispatches on local name and namespace to other Read methods. Read44 passes restriction and
 * extension children to Read42_Item and Read43_Item, so they run as nested steps of one parse. All
 * of the readers share the base reader's Reader, Document and name fields, and each leaves the
 * reader just past the element's end tag.
 */
namespace IxbeLix.Common.Utilities {
    using System.Xml.Serialization;
    
    
    public partial class XmlSerializationReaderXmlSchema : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Builds one XmlSchemaSimpleContent from the element under the reader. isNullable lets an
        /// xsi:nil element yield null, and checkType makes any xsi:type attribute be verified
        /// against the expected name. Only the id attribute and the annotation, restriction and
        /// extension children are mapped onto properties. Namespace declarations go to Namespaces,
        /// other attributes to UnhandledAttributes, and any other node goes to UnknownNode.
        /// </summary>
        private System.Xml.Schema.XmlSchemaSimpleContent Read44_XmlSchemaSimpleContent(bool isNullable, bool checkType) {
            // The xsi:type name is read only when checkType is true, so a caller passing false can
            // never get the unknown-type exception below.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                // When isNullable is false the nil check is not made at all, so isNull stays false
                // and even an element marked nil produces a new object.
                isNull = this.ReadNull();
            }
            // The type check runs before the null return, so a nil element that carries a
            // mismatched xsi:type still throws instead of returning null.
            if ((checkType && (xsiType != null))) {
                // Both parts are compared as object references, not by content, so a match needs
                // the very same string instances held in id115_XmlSchemaSimpleContent and
                // id2_Item; an equal but separate string instance counts as a mismatch and throws.
                if (((object)(xsiType.Name) != (object)(this.id115_XmlSchemaSimpleContent)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            // DecodeName is a property of this reader instance shared by every nested Read call,
            // so each method sets it again on entry rather than relying on the caller's value.
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaSimpleContent o = new System.Xml.Schema.XmlSchemaSimpleContent();
            System.Xml.XmlAttribute[] paramsRead = null;
            int attributeCount = 0;
            // One flag per single-valued member: index 1 for id, 2 for annotation and 4 for the
            // content child. Once a flag is true its branch can no longer match, so the first
            // occurrence wins and any repeat falls through to the later branches.
            bool[] paramsFound = new bool[5];
            // MoveToNextAttribute returns false after the last attribute, and the reader stays on
            // that attribute until MoveToElement is called below.
            while (this.Reader.MoveToNextAttribute()) {
                // id is matched only when its namespace reference equals id5_Item. A second id
                // attribute, or one in another namespace, fails this test and ends up in the
                // unhandled list.
                if (((!paramsFound[1] && ((object)(this.Reader.LocalName) == (object)(this.id11_id))) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item)))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsFound[1] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if ((o.Namespaces == null)) {
                        o.Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    // A name of exactly five characters is the bare xmlns default declaration and
                    // gets the empty prefix. Any longer name uses the local name as the prefix, so
                    // xmlns:tns="u" adds prefix tns bound to u.
                    o.Namespaces.Add(((this.Reader.Name.Length == 5) 
                                    ? "" 
                                    : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    // Any other attribute is read into an XmlAttribute node created by Document,
                    // which keeps its prefix, namespace URI and value together.
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    // The attribute is passed to ParseWsdlArrayType before it is stored; it is
                    // kept in the unhandled list in every case.
                    this.ParseWsdlArrayType(attr);
                    // paramsRead starts as null. EnsureArrayIndex returns it allocated or grown so
                    // that index attributeCount is valid, and the post-increment then advances the
                    // count.
                    paramsRead = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute))));
                    paramsRead[attributeCount++] = attr;
                }
            }
            // ShrinkArray trims the growth buffer to attributeCount entries, so three collected
            // attributes held in a larger buffer give an array of exactly three.
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // MoveToElement takes the reader back from its last attribute to the element node, and
            // IsEmptyElement only describes the element when the reader is there.
            this.Reader.MoveToElement();
            // A self-closing element has no children and no end tag. Skip moves past it, and the
            // object is returned with only its attributes filled.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                // This assigns the same trimmed array as before, because paramsRead and
                // attributeCount no longer change once the attribute loop has ended.
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            // ReadStartElement consumes the start tag. MoveToContent then passes over whitespace,
            // comments and processing instructions to the first child or to the end tag.
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            // ReaderCount is captured before the loop so that CheckReaderCount can compare it on
            // every pass.
            int readerCount0 = this.ReaderCount;
            // Node type 0 is XmlNodeType.None, which the reader reports at end of input, so
            // truncated input ends the loop instead of waiting for an end tag that never comes.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(this.Reader.NodeType) != 0))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // annotation is accepted once. A second annotation fails this test, falls past
                    // the restriction and extension tests and reaches UnknownNode.
                    if (((!paramsFound[2] && ((object)(this.Reader.LocalName) == (object)(this.id17_annotation))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsFound[2] = true;
                    }
                    else if (((!paramsFound[4] && ((object)(this.Reader.LocalName) == (object)(this.id72_restriction))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // restriction and extension both test and set paramsFound[4], so Content
                        // holds whichever comes first. For a restriction followed by an extension,
                        // the extension goes to UnknownNode. The nested reader starts on the
                        // child's start tag and consumes through its end tag.
                        o.Content = ((System.Xml.Schema.XmlSchemaContent)(this.Read42_Item(false, true)));
                        paramsFound[4] = true;
                    }
                    else if (((!paramsFound[4] && ((object)(this.Reader.LocalName) == (object)(this.id112_extension))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Content = ((System.Xml.Schema.XmlSchemaContent)(this.Read43_Item(false, true)));
                        paramsFound[4] = true;
                    }
                    else {
                        // Unexpected elements, including repeats of single-use children, are
                        // passed to UnknownNode together with o and the list of qualified names
                        // this reader expects.
                        this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:re" +
                                "striction, http://www.w3.org/2001/XMLSchema:extension");
                    }
                }
                else {
                    // Non-element content that MoveToContent leaves in place, such as text or
                    // CDATA, is reported through the same UnknownNode call.
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:re" +
                            "striction, http://www.w3.org/2001/XMLSchema:extension");
                }
                // Whichever branch ran, the reader is moved to the next content node so that the
                // loop test sees either the next child or the closing tag.
                this.Reader.MoveToContent();
                // CheckReaderCount updates both counters by reference. It is the loop's check that
                // each pass actually moved the reader forward.
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // ReadEndElement consumes this element's end tag and leaves the reader on the
            // following node for the caller's own loop.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a simpleContent extension: the id and base attributes, then an optional
        /// annotation, any number of attribute and attributeGroup children, and at most one
        /// anyAttribute. Read44 calls it with isNullable false and checkType true, so nil is never
        /// honoured on that path.
        /// </summary>
        private System.Xml.Schema.XmlSchemaSimpleContentExtension Read43_Item(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                // The only accepted xsi:type is the pair id116_Item and id2_Item, compared by
                // reference as in the other readers.
                if (((object)(xsiType.Name) != (object)(this.id116_Item)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            // DecodeName is cleared before any value is read, matching every other reader in this
            // class.
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaSimpleContentExtension o = new System.Xml.Schema.XmlSchemaSimpleContentExtension();
            System.Xml.XmlAttribute[] paramsRead = null;
            int attributeCount = 0;
            // a_4_0 is the object's own Attributes collection, fetched once before parsing.
            // attribute and attributeGroup children are appended to it in document order.
            System.Xml.Schema.XmlSchemaObjectCollection a_4_0 = o.Attributes;
            // Indices used: 1 for id, 2 for annotation, 4 for base and 6 for anyAttribute. The
            // repeatable attribute and attributeGroup children have no slot.
            bool[] paramsFound = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsFound[1] && ((object)(this.Reader.LocalName) == (object)(this.id11_id))) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item)))) {
                    // Without an id attribute, o.Id keeps the value it had when the object was
                    // constructed.
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsFound[1] = true;
                }
                else if (((!paramsFound[4] && ((object)(this.Reader.LocalName) == (object)(this.id74_base))) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item)))) {
                    // ToXmlQualifiedName resolves the prefix against the namespaces in scope on
                    // the reader, so base="p:t" yields local name t in the namespace bound to p,
                    // including a prefix declared on this same element.
                    o.BaseTypeName = this.ToXmlQualifiedName(this.Reader.Value);
                    paramsFound[4] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if ((o.Namespaces == null)) {
                        o.Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    // Each declaration here belongs to the extension element itself, separate from
                    // those stored on its simpleContent parent.
                    o.Namespaces.Add(((this.Reader.Name.Length == 5) 
                                    ? "" 
                                    : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    // Unknown attributes, such as one in a foreign namespace, are kept as
                    // XmlAttribute nodes on UnhandledAttributes.
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    paramsRead = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute))));
                    paramsRead[attributeCount++] = attr;
                }
            }
            // Trims the buffer to the number of unknown attributes actually read.
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            // An empty extension element keeps its base and id but gets no children.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            // This method uses its own counter pair, so the nested loop does not disturb the one
            // in Read44.
            int readerCount1 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(this.Reader.NodeType) != 0))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsFound[2] && ((object)(this.Reader.LocalName) == (object)(this.id17_annotation))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsFound[2] = true;
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id18_attribute)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // attribute has no paramsFound slot, so every attribute child is read and
                        // added. Only a null collection leads to Skip, which discards the whole
                        // child subtree.
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // The XmlSchemaAttribute returned by Read40_XmlSchemaAttribute is
                            // stored upcast to XmlSchemaObject.
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read40_XmlSchemaAttribute(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id19_attributeGroup)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Attribute group references share the collection with attributes, so
                            // the order attribute, attributeGroup, attribute is kept exactly as
                            // three entries.
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read38_XmlSchemaAttributeGroupRef(false, true))));
                        }
                    }
                    else if (((!paramsFound[6] && ((object)(this.Reader.LocalName) == (object)(this.id63_anyAttribute))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // AnyAttribute is single-valued. The first anyAttribute wins, and a second
                        // one reaches UnknownNode.
                        o.AnyAttribute = this.Read41_XmlSchemaAnyAttribute(false, true);
                        paramsFound[6] = true;
                    }
                    else {
                        // The expected-names text lists only the children this reader maps, in the
                        // order of the branches above.
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:anyAttribute");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:anyAttribute");
                }
                this.Reader.MoveToContent();
                // The loop stops on the extension's end tag or at end of input.
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // On the non-empty path the end tag is consumed here, just as Skip does for an empty
            // element.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a simpleContent restriction: the id and base attributes, then an optional
        /// annotation, an optional inline simpleType, any number of facets, attributes and
        /// attribute group references, and at most one anyAttribute. Read44 calls it with
        /// isNullable false and checkType true.
        /// </summary>
        private System.Xml.Schema.XmlSchemaSimpleContentRestriction Read42_Item(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                // The accepted xsi:type here is id117_Item in namespace id2_Item.
                if (((object)(xsiType.Name) != (object)(this.id117_Item)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaSimpleContentRestriction o = new System.Xml.Schema.XmlSchemaSimpleContentRestriction();
            System.Xml.XmlAttribute[] paramsRead = null;
            int attributeCount = 0;
            // Facets and Attributes are fetched into separate locals, so facet and attribute
            // children may interleave in the input while each collection keeps its own relative
            // order. The sequence minLength, attribute, pattern gives Facets minLength and pattern
            // and Attributes one entry.
            System.Xml.Schema.XmlSchemaObjectCollection a_4_0 = o.Facets;
            System.Xml.Schema.XmlSchemaObjectCollection a_8_0 = o.Attributes;
            // Indices used: 1 for id, 2 for annotation, 4 for base, 5 for simpleType and 8 for
            // anyAttribute. Facets and attribute children repeat freely and have no slot.
            bool[] paramsFound = new bool[9];
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsFound[1] && ((object)(this.Reader.LocalName) == (object)(this.id11_id))) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item)))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsFound[1] = true;
                }
                else if (((!paramsFound[4] && ((object)(this.Reader.LocalName) == (object)(this.id74_base))) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item)))) {
                    // base and an inline simpleType use separate slots (4 and 5), so both may be
                    // set on one object; this reader does not check them against each other.
                    o.BaseTypeName = this.ToXmlQualifiedName(this.Reader.Value);
                    paramsFound[4] = true;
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
                    // Attributes that are neither id, base nor namespace declarations are kept as
                    // XmlAttribute nodes created by Document.
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    paramsRead = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute))));
                    paramsRead[attributeCount++] = attr;
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            // An empty restriction element returns with no facets and no BaseType.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations2 = 0;
            // The counter pair for this loop is independent of the caller's.
            int readerCount2 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(this.Reader.NodeType) != 0))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsFound[2] && ((object)(this.Reader.LocalName) == (object)(this.id17_annotation))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsFound[2] = true;
                    }
                    else if (((!paramsFound[5] && ((object)(this.Reader.LocalName) == (object)(this.id21_simpleType))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // The inline simpleType goes to BaseType, which is distinct from the
                        // BaseTypeName taken from the base attribute.
                        o.BaseType = this.Read35_XmlSchemaSimpleType(false, true);
                        paramsFound[5] = true;
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id78_minExclusive)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Each facet kind has its own branch and its own reader, but all of them
                        // add to the single Facets collection; a null collection makes the facet
                        // be skipped with its subtree.
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read24_XmlSchemaMinExclusiveFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id82_enumeration)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // enumeration facets repeat, so values a, b and c become three
                            // XmlSchemaEnumerationFacet entries in that order.
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read29_XmlSchemaEnumerationFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id77_maxInclusive)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read23_XmlSchemaMaxInclusiveFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id83_length)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // length, minLength and maxLength are read by separate readers, each
                            // returning its own facet type.
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read30_XmlSchemaLengthFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id79_minLength)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read26_XmlSchemaMinLengthFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id80_maxLength)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read27_XmlSchemaMaxLengthFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id81_pattern)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // pattern can repeat like any other facet here; each occurrence
                            // becomes its own entry.
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read28_XmlSchemaPatternFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id75_maxExclusive)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read21_XmlSchemaMaxExclusiveFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id76_minInclusive)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read22_XmlSchemaMinInclusiveFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id84_whiteSpace)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read31_XmlSchemaWhiteSpaceFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id85_totalDigits)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // totalDigits and fractionDigits are mapped like the other facets,
                            // with no check of their values against each other.
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read32_XmlSchemaTotalDigitsFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id86_fractionDigits)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read33_XmlSchemaFractionDigitsFacet(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id19_attributeGroup)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_8_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Here attributeGroup is tested before attribute, the reverse of
                            // Read43_Item. The two names differ, so the order of the tests does
                            // not change the result.
                            a_8_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read38_XmlSchemaAttributeGroupRef(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id18_attribute)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_8_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Attribute children go to a_8_0 rather than to the facet collection.
                            a_8_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read40_XmlSchemaAttribute(false, true))));
                        }
                    }
                    else if (((!paramsFound[8] && ((object)(this.Reader.LocalName) == (object)(this.id63_anyAttribute))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // The slot for anyAttribute here is 8, because this object has more
                        // members than the extension.
                        o.AnyAttribute = this.Read41_XmlSchemaAnyAttribute(false, true);
                        paramsFound[8] = true;
                    }
                    else {
                        // The expected list follows the branch order above, facets included.
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleType, http://www.w3.org/2001/XMLSchema:minExclusive, http://www.w3.org/2001/XMLSchema:enumeration, http://www.w3.org/2001/XMLSchema:maxInclusive, http://www.w3.org/2001/XMLSchema:length, http://www.w3.org/2001/XMLSchema:minLength, http://www.w3.org/2001/XMLSchema:maxLength, http://www.w3.org/2001/XMLSchema:pattern, http://www.w3.org/2001/XMLSchema:maxExclusive, http://www.w3.org/2001/XMLSchema:minInclusive, http://www.w3.org/2001/XMLSchema:whiteSpace, http://www.w3.org/2001/XMLSchema:totalDigits, http://www.w3.org/2001/XMLSchema:fractionDigits, http://www.w3.org/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/2001/XMLSchema:anyAttribute");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleType, http://www.w3.org/2001/XMLSchema:minExclusive, http://www.w3.org/2001/XMLSchema:enumeration, http://www.w3.org/2001/XMLSchema:maxInclusive, http://www.w3.org/2001/XMLSchema:length, http://www.w3.org/2001/XMLSchema:minLength, http://www.w3.org/2001/XMLSchema:maxLength, http://www.w3.org/2001/XMLSchema:pattern, http://www.w3.org/2001/XMLSchema:maxExclusive, http://www.w3.org/2001/XMLSchema:minInclusive, http://www.w3.org/2001/XMLSchema:whiteSpace, http://www.w3.org/2001/XMLSchema:totalDigits, http://www.w3.org/2001/XMLSchema:fractionDigits, http://www.w3.org/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/2001/XMLSchema:anyAttribute");
                }
                this.Reader.MoveToContent();
                // The loop ends on the restriction's end tag or at end of input.
                this.CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // After the end tag the reader returns to Read44's loop, which then calls
            // MoveToContent.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a named attribute group definition: id and name attributes, then an optional
        /// annotation, attribute and attributeGroup children in document order, and at most one
        /// anyAttribute. It has the same child handling as the extension reader but a name in place
        /// of a base.
        /// </summary>
        private System.Xml.Schema.XmlSchemaAttributeGroup Read59_XmlSchemaAttributeGroup(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                // The accepted xsi:type is id118_XmlSchemaAttributeGroup in namespace id2_Item.
                if (((object)(xsiType.Name) != (object)(this.id118_XmlSchemaAttributeGroup)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaAttributeGroup o = new System.Xml.Schema.XmlSchemaAttributeGroup();
            System.Xml.XmlAttribute[] paramsRead = null;
            int attributeCount = 0;
            // Nested attribute children and attributeGroup references are appended to o.Attributes
            // in input order.
            System.Xml.Schema.XmlSchemaObjectCollection a_4_0 = o.Attributes;
            // Indices used: 1 for id, 2 for annotation, 4 for name and 6 for anyAttribute.
            bool[] paramsFound = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsFound[1] && ((object)(this.Reader.LocalName) == (object)(this.id11_id))) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item)))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsFound[1] = true;
                }
                else if (((!paramsFound[4] && ((object)(this.Reader.LocalName) == (object)(this.id32_name))) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item)))) {
                    // name is stored exactly as written, without the CollapseWhitespace step
                    // applied to id.
                    o.Name = this.Reader.Value;
                    paramsFound[4] = true;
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
                    paramsRead = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute))));
                    paramsRead[attributeCount++] = attr;
                }
            }
            // Unknown attributes are trimmed into UnhandledAttributes once the attribute pass
            // ends.
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            // An empty attributeGroup element returns with a name but no attributes.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations3 = 0;
            int readerCount3 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(this.Reader.NodeType) != 0))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsFound[2] && ((object)(this.Reader.LocalName) == (object)(this.id17_annotation))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsFound[2] = true;
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id19_attributeGroup)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // A reference to another attribute group is added as a plain
                            // XmlSchemaObject next to attributes.
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read38_XmlSchemaAttributeGroupRef(false, true))));
                        }
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id18_attribute)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_4_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_4_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read40_XmlSchemaAttribute(false, true))));
                        }
                    }
                    else if (((!paramsFound[6] && ((object)(this.Reader.LocalName) == (object)(this.id63_anyAttribute))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // A second anyAttribute reaches UnknownNode, because slot 6 is already
                        // set.
                        o.AnyAttribute = this.Read41_XmlSchemaAnyAttribute(false, true);
                        paramsFound[6] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/2001/XMLSchema:anyAttribute");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/2001/XMLSchema:anyAttribute");
                }
                this.Reader.MoveToContent();
                // This loop uses its own counters for the progress check.
                this.CheckReaderCount(ref whileIterations3, ref readerCount3);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // Consumes the attributeGroup end tag before returning.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a named model group definition: id and name attributes, an optional annotation,
        /// and one particle chosen from sequence, choice or all.
        /// </summary>
        private System.Xml.Schema.XmlSchemaGroup Read58_XmlSchemaGroup(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                // The accepted xsi:type is id119_XmlSchemaGroup in namespace id2_Item.
                if (((object)(xsiType.Name) != (object)(this.id119_XmlSchemaGroup)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaGroup o = new System.Xml.Schema.XmlSchemaGroup();
            System.Xml.XmlAttribute[] paramsRead = null;
            int attributeCount = 0;
            // Indices used: 1 for id, 2 for annotation, 4 for name and 5 for the particle.
            bool[] paramsFound = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (((!paramsFound[1] && ((object)(this.Reader.LocalName) == (object)(this.id11_id))) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item)))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsFound[1] = true;
                }
                else if (((!paramsFound[4] && ((object)(this.Reader.LocalName) == (object)(this.id32_name))) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item)))) {
                    // name is copied verbatim from the attribute value, as in the attribute group
                    // reader.
                    o.Name = this.Reader.Value;
                    paramsFound[4] = true;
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
                    paramsRead = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute))));
                    paramsRead[attributeCount++] = attr;
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            // An empty group element returns with a null Particle.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations4 = 0;
            int readerCount4 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(this.Reader.NodeType) != 0))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsFound[2] && ((object)(this.Reader.LocalName) == (object)(this.id17_annotation))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsFound[2] = true;
                    }
                    else if (((!paramsFound[5] && ((object)(this.Reader.LocalName) == (object)(this.id60_sequence))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // sequence, choice and all share paramsFound[5], so the first of them
                        // becomes Particle. For a choice followed by a sequence, Particle is the
                        // choice and the sequence goes to UnknownNode.
                        o.Particle = ((System.Xml.Schema.XmlSchemaGroupBase)(this.Read57_XmlSchemaSequence(false, true)));
                        paramsFound[5] = true;
                    }
                    else if (((!paramsFound[5] && ((object)(this.Reader.LocalName) == (object)(this.id61_choice))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // Each particle reader's result is stored through XmlSchemaGroupBase, the
                        // type of Particle.
                        o.Particle = ((System.Xml.Schema.XmlSchemaGroupBase)(this.Read46_XmlSchemaChoice(false, true)));
                        paramsFound[5] = true;
                    }
                    else if (((!paramsFound[5] && ((object)(this.Reader.LocalName) == (object)(this.id62_all))) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Particle = ((System.Xml.Schema.XmlSchemaGroupBase)(this.Read45_XmlSchemaAll(false, true)));
                        paramsFound[5] = true;
                    }
                    else {
                        // Elements other than annotation and the three particle kinds, and any
                        // second particle, are reported here.
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:sequence, http://www.w3.org/2001/XMLSchema:choice, http://www.w3.org/2001/XMLSchema:all");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:sequence, http://www.w3.org/2001/XMLSchema:choice, http://www.w3.org/2001/XMLSchema:all");
                }
                this.Reader.MoveToContent();
                // The loop ends on the group's end tag or at end of input.
                this.CheckReaderCount(ref whileIterations4, ref readerCount4);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            // The returned group has its unhandled attributes, namespaces, annotation and particle
            // filled from this element only.
            return o;
        }
    }
}
