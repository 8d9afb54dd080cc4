/*
 * Turns XML Schema markup read from the shared Reader into System.Xml.Schema objects: group
 * references, sequences, any wildcards, complexContent, and the restriction and extension forms of
 * complexContent. Every ReadNN method follows the same pattern. It optionally checks xsi:type and
 * xsi:nil, creates the target object, and maps recognized attributes onto its properties. It
 * collects the other attributes as UnhandledAttributes, then loops over child elements until the
 * end tag. Children are parsed by calling the matching ReadNN method, so complexContent leads to
 * restriction or extension, which lead to sequence and group references, and a sequence calls
 * itself for nested sequences. Each method must be entered with the reader on the element's start
 * tag, and it returns a non-null result only after consuming that element's end.
 */
namespace IxbeLix.Common.Utilities {
    using System.Xml.Serialization;
    
    
    public partial class XmlSerializationReaderXmlSchema : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Reads a group reference element into an XmlSchemaGroupRef from its id, minOccurs,
        /// maxOccurs and ref attributes and at most one annotation child. It returns null only when
        /// isNullable is true and ReadNull reports the element as nil. Any other child is handed to
        /// UnknownNode.
        /// </summary>
        private System.Xml.Schema.XmlSchemaGroupRef Read13_XmlSchemaGroupRef(bool isNullable, bool checkType) {
            // GetXsiType runs only when checkType is set; every call in this document passes true,
            // so an xsi:type on a group child is always looked up.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                // ReadNull is consulted only for nullable callers; every call shown here passes
                // false, so isNull stays false and the nil path is never taken from these call
                // sites.
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                // The casts to object make these reference comparisons, so a match needs the same
                // string instances held in id108_XmlSchemaGroupRef and id2_Item. If either the
                // name or the namespace differs, the xsi:type is rejected with an exception.
                if ((((object)(xsiType.Name) != (object)(this.id108_XmlSchemaGroupRef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            // The type check comes before the nil return, so a nil element that also carries a
            // mismatched xsi:type still throws instead of yielding null.
            if ((isNull == true)) {
                return null;
            }
            // Name decoding on the shared base reader is switched off before any attribute or
            // child is read, so the names seen below are taken as written.
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaGroupRef o = new System.Xml.Schema.XmlSchemaGroupRef();
            System.Xml.XmlAttribute[] attributes = null;
            int attributeCount = 0;
            // One flag per recognized slot: 1 id, 2 annotation, 4 minOccurs, 5 maxOccurs, 6 ref. A
            // set flag makes a later duplicate miss its branch; for example a second ref attribute
            // falls past every name test and ends up in the unhandled attributes array.
            bool[] paramsRead = new bool[7];
            // MoveToNextAttribute positions the reader on each attribute in turn, so LocalName,
            // NamespaceURI and Value below all describe the current attribute.
            while (this.Reader.MoveToNextAttribute()) {
                if (((paramsRead[1] == false) 
                            && (((object)(this.Reader.LocalName) == (object)(this.id11_id)) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                    // The id text passes through CollapseWhitespace before it is stored.
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if (((paramsRead[4] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id24_minOccurs)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                        // The occurrence bounds are stored as their raw attribute text; no numeric
                        // conversion happens in this method.
                        o.MinOccursString = this.Reader.Value;
                        paramsRead[4] = true;
                    }
                    else {
                        if (((paramsRead[5] == false) 
                                    && (((object)(this.Reader.LocalName) == (object)(this.id25_maxOccurs)) 
                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                            o.MaxOccursString = this.Reader.Value;
                            paramsRead[5] = true;
                        }
                        else {
                            if (((paramsRead[6] == false) 
                                        && (((object)(this.Reader.LocalName) == (object)(this.id34_ref)) 
                                        && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                                // The ref value is resolved with ToXmlQualifiedName against the
                                // namespace declarations in scope at the reader's position, so a
                                // prefixed value such as tns:common depends on an xmlns:tns
                                // declaration on this element or an ancestor.
                                o.RefName = this.ToXmlQualifiedName(this.Reader.Value);
                                paramsRead[6] = true;
                            }
                            else {
                                // Namespace declarations never become unhandled attributes; they
                                // go into the object's Namespaces, which is created the first time
                                // one is seen.
                                if (this.IsXmlnsAttribute(this.Reader.Name)) {
                                    if ((o.Namespaces == null)) {
                                        o.Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                                    }
                                    // A name of length 5 is the bare xmlns default declaration and
                                    // is recorded with an empty prefix; xmlns:tns has local name
                                    // tns, which becomes the prefix key.
                                    o.Namespaces.Add(((this.Reader.Name.Length == 5) 
                                                    ? "" 
                                                    : this.Reader.LocalName), this.Reader.Value);
                                }
                                else {
                                    // Every remaining attribute, whether foreign, misspelled or a
                                    // repeat of a recognized one, is materialized as an
                                    // XmlAttribute node through the shared Document.
                                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                                    // Each unrecognized attribute is passed to ParseWsdlArrayType
                                    // before it is stored.
                                    this.ParseWsdlArrayType(attr);
                                    // EnsureArrayIndex returns an array with a free slot at
                                    // attributeCount, so the result must be reassigned before the
                                    // post-increment store.
                                    attributes = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attributes, attributeCount, typeof(System.Xml.XmlAttribute))));
                                    attributes[attributeCount++] = attr;
                                }
                            }
                        }
                    }
                }
            }
            // Trims the growth buffer down to attributeCount entries before it is exposed as
            // UnhandledAttributes.
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // MoveToElement moves the reader from the last attribute back to the element itself;
            // IsEmptyElement and ReadStartElement both depend on that position.
            this.Reader.MoveToElement();
            if ((this.Reader.IsEmptyElement == true)) {
                // A self-closing element has no children and no end tag, so Skip consumes it whole
                // and the method returns without entering the child loop.
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            // ReadStartElement consumes the start tag, and MoveToContent skips whitespace,
            // comments and processing instructions so the loop starts on a real child or on the
            // end tag.
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations5 = 0;
            // whileIterations5 and readerCount5 are passed by reference to CheckReaderCount on
            // every pass, which tracks whether the loop body actually advanced the reader.
            int readerCount5 = this.ReaderCount;
            // The loop ends on this element's end tag, or on NodeType None when the input runs out
            // before the end tag is reached.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[2] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id17_annotation)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                        // Annotation is the only child a group reference accepts.
                        // Read8_XmlSchemaAnnotation consumes the whole annotation subtree, and the
                        // flag means a second annotation goes to UnknownNode instead of replacing
                        // the first.
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        // UnknownNode receives the object being built and the list of expected
                        // names, and moves the reader past the unexpected child so the loop keeps
                        // progressing.
                        this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation");
                    }
                }
                else {
                    // Text or other non-element content directly inside a group reference is
                    // handled the same way as an unexpected element.
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations5, ref readerCount5);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // ReadEndElement consumes the closing tag, leaving the reader on whatever follows this
            // element for the caller's own loop.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a sequence element into an XmlSchemaSequence. It takes id, minOccurs and maxOccurs
        /// attributes and one annotation, and appends any number of group, any, sequence, element
        /// and choice children to Items in the order they appear. A ref attribute is not recognized
        /// here and is kept with the unhandled attributes.
        /// </summary>
        private System.Xml.Schema.XmlSchemaSequence Read57_XmlSchemaSequence(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                // Same reference-identity check as for group references, but against
                // id109_XmlSchemaSequence.
                if ((((object)(xsiType.Name) != (object)(this.id109_XmlSchemaSequence)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaSequence o = new System.Xml.Schema.XmlSchemaSequence();
            System.Xml.XmlAttribute[] attributes = null;
            int attributeCount = 0;
            System.Xml.Schema.XmlSchemaObjectCollection tmpItems;
            // tmpItems aliases the new sequence's Items collection, so every Add in the child loop
            // mutates o directly rather than a separate list.
            tmpItems = o.Items;
            // Only indices 1, 2, 4 and 5 are used here; the particle children have no flag because
            // Items is meant to hold repeats.
            bool[] paramsRead = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (((paramsRead[1] == false) 
                            && (((object)(this.Reader.LocalName) == (object)(this.id11_id)) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if (((paramsRead[4] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id24_minOccurs)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                        o.MinOccursString = this.Reader.Value;
                        paramsRead[4] = true;
                    }
                    else {
                        if (((paramsRead[5] == false) 
                                    && (((object)(this.Reader.LocalName) == (object)(this.id25_maxOccurs)) 
                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                            o.MaxOccursString = this.Reader.Value;
                            paramsRead[5] = true;
                        }
                        else {
                            // Without a ref branch, any attribute other than id, minOccurs,
                            // maxOccurs or a namespace declaration drops through to the
                            // unhandled-attribute path below.
                            if (this.IsXmlnsAttribute(this.Reader.Name)) {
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
                                attributes = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attributes, attributeCount, typeof(System.Xml.XmlAttribute))));
                                attributes[attributeCount++] = attr;
                            }
                        }
                    }
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if ((this.Reader.IsEmptyElement == true)) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations10 = 0;
            // readerCount10 snapshots the base reader's ReaderCount before the first pass, giving
            // CheckReaderCount its starting point.
            int readerCount10 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[2] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id17_annotation)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        // Particle children have no paramsRead guard, so each occurrence is parsed
                        // and appended. For example, element, choice, element yields three Items
                        // entries in that exact order.
                        if ((((object)(this.Reader.LocalName) == (object)(this.id16_group)) 
                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                            // When the collection is null, the whole child subtree is skipped
                            // instead of parsed, which still moves the reader on.
                            if ((tmpItems == null)) {
                                this.Reader.Skip();
                            }
                            else {
                                // The group child is parsed with checkType true, so an xsi:type on
                                // it is validated inside Read13_XmlSchemaGroupRef.
                                tmpItems.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read13_XmlSchemaGroupRef(false, true))));
                            }
                        }
                        else {
                            if ((((object)(this.Reader.LocalName) == (object)(this.id107_any)) 
                                        && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                                if ((tmpItems == null)) {
                                    this.Reader.Skip();
                                }
                                else {
                                    // Wildcard children are parsed by Read15_XmlSchemaAny below
                                    // and appended like any other particle.
                                    tmpItems.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read15_XmlSchemaAny(false, true))));
                                }
                            }
                            else {
                                if ((((object)(this.Reader.LocalName) == (object)(this.id60_sequence)) 
                                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                                    if ((tmpItems == null)) {
                                        this.Reader.Skip();
                                    }
                                    else {
                                        // A nested sequence recurses into this same method;
                                        // nesting depth is limited only by the input and the call
                                        // stack, and each level consumes its own end tag before
                                        // returning here.
                                        tmpItems.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read57_XmlSchemaSequence(false, true))));
                                    }
                                }
                                else {
                                    if ((((object)(this.Reader.LocalName) == (object)(this.id22_element)) 
                                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                                        if ((tmpItems == null)) {
                                            this.Reader.Skip();
                                        }
                                        else {
                                            // Element declarations are delegated to
                                            // Read56_XmlSchemaElement, and its result is added in
                                            // document position.
                                            tmpItems.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read56_XmlSchemaElement(false, true))));
                                        }
                                    }
                                    else {
                                        if ((((object)(this.Reader.LocalName) == (object)(this.id61_choice)) 
                                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                                            if ((tmpItems == null)) {
                                                this.Reader.Skip();
                                            }
                                            else {
                                                // Choice children are delegated to
                                                // Read46_XmlSchemaChoice, and its result is appended
                                                // the same way.
                                                tmpItems.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read46_XmlSchemaChoice(false, true))));
                                            }
                                        }
                                        else {
                                            // The expected-name list names all six accepted
                                            // children, annotation included, even after an
                                            // annotation has already been consumed.
                                            this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org" +
                                                    "/2001/XMLSchema:group, http://www.w3.org/2001/XMLSchema:any, http://www.w" +
                                                    "3.org/2001/XMLSchema:sequence, http://www.w3.org/2001/XMLSchema:element, ht" +
                                                    "tp://www.w3.org/2001/XMLSchema:choice");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    // Non-element nodes such as stray text get the same expected-name list as an
                    // unknown element.
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:" +
                            "group, http://www.w3.org/2001/XMLSchema:any, http://www.w3.org/2001/XMLSchema:se" +
                            "quence, http://www.w3.org/2001/XMLSchema:element, http://www.w3.org/2001/XMLSche" +
                            "ma:choice");
                }
                this.Reader.MoveToContent();
                // Called after MoveToContent on every pass, so one iteration that consumes nothing
                // is seen by CheckReaderCount.
                this.CheckReaderCount(ref whileIterations10, ref readerCount10);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads an any wildcard into an XmlSchemaAny from its id, minOccurs, maxOccurs, namespace
        /// and processContents attributes, and accepts annotation as its only child.
        /// </summary>
        private System.Xml.Schema.XmlSchemaAny Read15_XmlSchemaAny(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id110_XmlSchemaAny)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaAny o = new System.Xml.Schema.XmlSchemaAny();
            System.Xml.XmlAttribute[] attributes = null;
            int attributeCount = 0;
            // Eight flags because processContents occupies index 7; index 6 guards the namespace
            // attribute.
            bool[] paramsRead = new bool[8];
            while (this.Reader.MoveToNextAttribute()) {
                if (((paramsRead[1] == false) 
                            && (((object)(this.Reader.LocalName) == (object)(this.id11_id)) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if (((paramsRead[4] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id24_minOccurs)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                        o.MinOccursString = this.Reader.Value;
                        paramsRead[4] = true;
                    }
                    else {
                        if (((paramsRead[5] == false) 
                                    && (((object)(this.Reader.LocalName) == (object)(this.id25_maxOccurs)) 
                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                            o.MaxOccursString = this.Reader.Value;
                            paramsRead[5] = true;
                        }
                        else {
                            if (((paramsRead[6] == false) 
                                        && (((object)(this.Reader.LocalName) == (object)(this.id65_namespace)) 
                                        && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                                // The namespace constraint is kept as the raw attribute text, so a
                                // list such as two space-separated URIs is stored unsplit.
                                o.Namespace = this.Reader.Value;
                                paramsRead[6] = true;
                            }
                            else {
                                if (((paramsRead[7] == false) 
                                            && (((object)(this.Reader.LocalName) == (object)(this.id66_processContents)) 
                                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                                    // The processContents text is converted by
                                    // Read14_XmlSchemaContentProcessing; how an unrecognized token
                                    // is treated is decided by that method, not here.
                                    o.ProcessContents = this.Read14_XmlSchemaContentProcessing(this.Reader.Value);
                                    paramsRead[7] = true;
                                }
                                else {
                                    // A namespace declaration whose local name happens to be
                                    // namespace is not confused with the namespace attribute,
                                    // because that branch also requires NamespaceURI to match
                                    // id5_Item.
                                    if (this.IsXmlnsAttribute(this.Reader.Name)) {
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
                                        attributes = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attributes, attributeCount, typeof(System.Xml.XmlAttribute))));
                                        attributes[attributeCount++] = attr;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Stores the trimmed unhandled attributes before the reader leaves the attribute axis.
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if ((this.Reader.IsEmptyElement == true)) {
                // An empty any element such as one carrying only attributes is finished here; only
                // its attribute values reach the result.
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations15 = 0;
            int readerCount15 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // The structure matches the group-reference child loop: only one annotation is
                    // parsed, and every other node is reported through UnknownNode.
                    if (((paramsRead[2] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id17_annotation)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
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
                this.CheckReaderCount(ref whileIterations15, ref readerCount15);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // Consumes the wildcard's end tag before returning to the sequence or other caller.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads complexContent into an XmlSchemaComplexContent from its id and mixed attributes,
        /// one annotation, and a single derivation child that is either restriction or extension
        /// and is stored in Content.
        /// </summary>
        private System.Xml.Schema.XmlSchemaComplexContent Read49_XmlSchemaComplexContent(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id111_XmlSchemaComplexContent)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaComplexContent o = new System.Xml.Schema.XmlSchemaComplexContent();
            System.Xml.XmlAttribute[] attributes = null;
            int attributeCount = 0;
            // Six flags: 1 id, 2 annotation, 4 mixed, and 5 shared by both derivation kinds.
            bool[] paramsRead = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (((paramsRead[1] == false) 
                            && (((object)(this.Reader.LocalName) == (object)(this.id11_id)) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if (((paramsRead[4] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id57_mixed)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                        // XmlConvert.ToBoolean accepts true, false, 1 and 0 and throws
                        // FormatException on any other text, so a malformed mixed value ends the
                        // read with an exception.
                        o.IsMixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                        paramsRead[4] = true;
                    }
                    else {
                        // With only id and mixed recognized, attributes such as minOccurs on
                        // complexContent are kept as unhandled attributes, not rejected.
                        if (this.IsXmlnsAttribute(this.Reader.Name)) {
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
                            attributes = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attributes, attributeCount, typeof(System.Xml.XmlAttribute))));
                            attributes[attributeCount++] = attr;
                        }
                    }
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if ((this.Reader.IsEmptyElement == true)) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations20 = 0;
            int readerCount20 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[2] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id17_annotation)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        // Restriction and extension share paramsRead[5], so whichever comes first
                        // fills Content. Given restriction then extension, the restriction is kept
                        // and the extension falls through to UnknownNode.
                        if (((paramsRead[5] == false) 
                                    && (((object)(this.Reader.LocalName) == (object)(this.id72_restriction)) 
                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                            // Read47_Item builds an XmlSchemaComplexContentRestriction, which is
                            // stored through its XmlSchemaContent base type.
                            o.Content = ((System.Xml.Schema.XmlSchemaContent)(this.Read47_Item(false, true)));
                            paramsRead[5] = true;
                        }
                        else {
                            if (((paramsRead[5] == false) 
                                        && (((object)(this.Reader.LocalName) == (object)(this.id112_extension)) 
                                        && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                                // Read48_Item builds an XmlSchemaComplexContentExtension, stored
                                // in the same Content slot.
                                o.Content = ((System.Xml.Schema.XmlSchemaContent)(this.Read48_Item(false, true)));
                                paramsRead[5] = true;
                            }
                            else {
                                // The expected-name list covers annotation, restriction and
                                // extension, and is also used for a duplicate derivation child.
                                this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchem" +
                                        "a:restriction, http://www.w3.org/2001/XMLSchema:extension");
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:r" +
                            "estriction, http://www.w3.org/2001/XMLSchema:extension");
                }
                this.Reader.MoveToContent();
                // CheckReaderCount works from the iteration counter and the ReaderCount snapshot
                // taken just before this loop.
                this.CheckReaderCount(ref whileIterations20, ref readerCount20);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // If no derivation child was present, Content stays unset on the returned object; the
            // method does not enforce that one exists.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the extension form of complexContent into XmlSchemaComplexContentExtension. It
        /// takes id and base attributes, one annotation, at most one particle (group, all, sequence
        /// or choice), any number of attribute and attributeGroup children, and one anyAttribute.
        /// </summary>
        private System.Xml.Schema.XmlSchemaComplexContentExtension Read48_Item(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id113_Item)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaComplexContentExtension o = new System.Xml.Schema.XmlSchemaComplexContentExtension();
            System.Xml.XmlAttribute[] attributes = null;
            int attributeCount = 0;
            System.Xml.Schema.XmlSchemaObjectCollection tmpAttributes;
            // tmpAttributes aliases o.Attributes, so attribute and attributeGroup children are
            // appended straight onto the result object.
            tmpAttributes = o.Attributes;
            // Index 5 is shared by all four particle kinds, and index 7 guards anyAttribute.
            bool[] paramsRead = new bool[8];
            while (this.Reader.MoveToNextAttribute()) {
                if (((paramsRead[1] == false) 
                            && (((object)(this.Reader.LocalName) == (object)(this.id11_id)) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if (((paramsRead[4] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id74_base)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                        // The base type name is resolved from its prefix with the namespace
                        // declarations in scope, like ref on a group reference.
                        o.BaseTypeName = this.ToXmlQualifiedName(this.Reader.Value);
                        paramsRead[4] = true;
                    }
                    else {
                        if (this.IsXmlnsAttribute(this.Reader.Name)) {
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
                            attributes = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attributes, attributeCount, typeof(System.Xml.XmlAttribute))));
                            attributes[attributeCount++] = attr;
                        }
                    }
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if ((this.Reader.IsEmptyElement == true)) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations25 = 0;
            int readerCount25 = this.ReaderCount;
            // Each pass handles one child and must leave the reader on the next sibling or on the
            // end tag, which every ReadNN call and UnknownNode do.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[2] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id17_annotation)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        // Group, all, sequence and choice all test and set paramsRead[5], so
                        // Particle holds only the first of them. For example, a sequence followed
                        // by a choice keeps the sequence, and the choice misses every branch and
                        // reaches UnknownNode.
                        if (((paramsRead[5] == false) 
                                    && (((object)(this.Reader.LocalName) == (object)(this.id16_group)) 
                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                            o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read13_XmlSchemaGroupRef(false, true)));
                            paramsRead[5] = true;
                        }
                        else {
                            if (((paramsRead[5] == false) 
                                        && (((object)(this.Reader.LocalName) == (object)(this.id62_all)) 
                                        && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                                // Read45_XmlSchemaAll parses the all child, and its result is
                                // stored through the XmlSchemaParticle base type.
                                o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read45_XmlSchemaAll(false, true)));
                                paramsRead[5] = true;
                            }
                            else {
                                if (((paramsRead[5] == false) 
                                            && (((object)(this.Reader.LocalName) == (object)(this.id60_sequence)) 
                                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                                    // A sequence here is parsed by Read57_XmlSchemaSequence, which
                                    // may in turn recurse into nested sequences.
                                    o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read57_XmlSchemaSequence(false, true)));
                                    paramsRead[5] = true;
                                }
                                else {
                                    if (((paramsRead[5] == false) 
                                                && (((object)(this.Reader.LocalName) == (object)(this.id61_choice)) 
                                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                                        o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read46_XmlSchemaChoice(false, true)));
                                        paramsRead[5] = true;
                                    }
                                    else {
                                        // Attribute groups carry no flag and may repeat; they
                                        // share the Attributes collection with plain attribute
                                        // declarations, interleaved in the order read.
                                        if ((((object)(this.Reader.LocalName) == (object)(this.id19_attributeGroup)) 
                                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                                            if ((tmpAttributes == null)) {
                                                this.Reader.Skip();
                                            }
                                            else {
                                                // Read38_XmlSchemaAttributeGroupRef parses the
                                                // child, and the result is added as an
                                                // XmlSchemaObject.
                                                tmpAttributes.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read38_XmlSchemaAttributeGroupRef(false, true))));
                                            }
                                        }
                                        else {
                                            if ((((object)(this.Reader.LocalName) == (object)(this.id18_attribute)) 
                                                        && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                                                if ((tmpAttributes == null)) {
                                                    this.Reader.Skip();
                                                }
                                                else {
                                                    // Attribute declarations come from
                                                    // Read40_XmlSchemaAttribute and are appended after
                                                    // any earlier attribute or attributeGroup entries.
                                                    tmpAttributes.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read40_XmlSchemaAttribute(false, true))));
                                                }
                                            }
                                            else {
                                                // anyAttribute has its own flag at index 7, so a
                                                // second anyAttribute is reported as unknown rather
                                                // than overwriting the first.
                                                if (((paramsRead[7] == false) 
                                                            && (((object)(this.Reader.LocalName) == (object)(this.id63_anyAttribute)) 
                                                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                                                    o.AnyAttribute = this.Read41_XmlSchemaAnyAttribute(false, true);
                                                    paramsRead[7] = true;
                                                }
                                                else {
                                                    // Reached by any unexpected element and by a second
                                                    // particle, annotation or anyAttribute, because
                                                    // their guarded branches no longer match.
                                                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSch" +
                                                            "ema:group, http://www.w3.org/2001/XMLSchema:all, http://www.w3.org/2001/XML" +
                                                            "Schema:sequence, http://www.w3.org/2001/XMLSchema:choice, http://www.w3.or" +
                                                            "g/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:attribut" +
                                                            "e, http://www.w3.org/2001/XMLSchema:anyAttribute");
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
                    // Text or other non-element content inside an extension is reported with the
                    // same eight-name list.
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:" +
                            "group, http://www.w3.org/2001/XMLSchema:all, http://www.w3.org/2001/XMLSchema:se" +
                            "quence, http://www.w3.org/2001/XMLSchema:choice, http://www.w3.org/2001/XMLSchem" +
                            "a:attributeGroup, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/" +
                            "2001/XMLSchema:anyAttribute");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations25, ref readerCount25);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // Consumes the extension's end tag so that complexContent's loop resumes on its next
            // child.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the restriction form of complexContent into XmlSchemaComplexContentRestriction,
        /// with the same attributes and children as the extension form but with the particle kinds
        /// tested in the order all, group, choice, sequence.
        /// </summary>
        private System.Xml.Schema.XmlSchemaComplexContentRestriction Read47_Item(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                // Checked against id114_Item, so an xsi:type naming the extension type is rejected
                // here even though the element content would be the same.
                if ((((object)(xsiType.Name) != (object)(this.id114_Item)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaComplexContentRestriction o = new System.Xml.Schema.XmlSchemaComplexContentRestriction();
            System.Xml.XmlAttribute[] attributes = null;
            int attributeCount = 0;
            System.Xml.Schema.XmlSchemaObjectCollection tmpAttributes;
            // tmpAttributes aliases o.Attributes, as in the extension reader, so adds land on the
            // result directly.
            tmpAttributes = o.Attributes;
            bool[] paramsRead = new bool[8];
            while (this.Reader.MoveToNextAttribute()) {
                if (((paramsRead[1] == false) 
                            && (((object)(this.Reader.LocalName) == (object)(this.id11_id)) 
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if (((paramsRead[4] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id74_base)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id5_Item))))) {
                        // base is resolved to a qualified name exactly as in the extension form;
                        // an unresolvable prefix is handled by ToXmlQualifiedName.
                        o.BaseTypeName = this.ToXmlQualifiedName(this.Reader.Value);
                        paramsRead[4] = true;
                    }
                    else {
                        if (this.IsXmlnsAttribute(this.Reader.Name)) {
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
                            attributes = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(attributes, attributeCount, typeof(System.Xml.XmlAttribute))));
                            attributes[attributeCount++] = attr;
                        }
                    }
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            // An empty restriction element with only a base attribute returns here with no
            // particle, no attributes and no anyAttribute set.
            if ((this.Reader.IsEmptyElement == true)) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations30 = 0;
            int readerCount30 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[2] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id17_annotation)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        // The particle tests run in a different order than in the extension
                        // reader, but each matches a distinct name, so the outcome is the same:
                        // only the first particle child is kept.
                        if (((paramsRead[5] == false) 
                                    && (((object)(this.Reader.LocalName) == (object)(this.id62_all)) 
                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                            o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read45_XmlSchemaAll(false, true)));
                            paramsRead[5] = true;
                        }
                        else {
                            if (((paramsRead[5] == false) 
                                        && (((object)(this.Reader.LocalName) == (object)(this.id16_group)) 
                                        && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                                o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read13_XmlSchemaGroupRef(false, true)));
                                paramsRead[5] = true;
                            }
                            else {
                                if (((paramsRead[5] == false) 
                                            && (((object)(this.Reader.LocalName) == (object)(this.id61_choice)) 
                                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                                    o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read46_XmlSchemaChoice(false, true)));
                                    paramsRead[5] = true;
                                }
                                else {
                                    if (((paramsRead[5] == false) 
                                                && (((object)(this.Reader.LocalName) == (object)(this.id60_sequence)) 
                                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                                        // A sequence child sets the shared flag too, so after an
                                        // all or choice child a sequence is no longer parsed as
                                        // the particle.
                                        o.Particle = ((System.Xml.Schema.XmlSchemaParticle)(this.Read57_XmlSchemaSequence(false, true)));
                                        paramsRead[5] = true;
                                    }
                                    else {
                                        // Attribute groups and attribute declarations are
                                        // unguarded here as well and are appended in the order
                                        // read.
                                        if ((((object)(this.Reader.LocalName) == (object)(this.id19_attributeGroup)) 
                                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                                            if ((tmpAttributes == null)) {
                                                this.Reader.Skip();
                                            }
                                            else {
                                                tmpAttributes.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read38_XmlSchemaAttributeGroupRef(false, true))));
                                            }
                                        }
                                        else {
                                            if ((((object)(this.Reader.LocalName) == (object)(this.id18_attribute)) 
                                                        && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                                                if ((tmpAttributes == null)) {
                                                    this.Reader.Skip();
                                                }
                                                else {
                                                    tmpAttributes.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read40_XmlSchemaAttribute(false, true))));
                                                }
                                            }
                                            else {
                                                if (((paramsRead[7] == false) 
                                                            && (((object)(this.Reader.LocalName) == (object)(this.id63_anyAttribute)) 
                                                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                                                    // The first anyAttribute is kept; later ones go to
                                                    // UnknownNode.
                                                    o.AnyAttribute = this.Read41_XmlSchemaAnyAttribute(false, true);
                                                    paramsRead[7] = true;
                                                }
                                                else {
                                                    // The expected-name list mirrors the restriction's
                                                    // test order, with all before group.
                                                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSch" +
                                                            "ema:all, http://www.w3.org/2001/XMLSchema:group, http://www.w3.org/2001/XMLS" +
                                                            "chema:choice, http://www.w3.org/2001/XMLSchema:sequence, http://www.w3.org" +
                                                            "/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:attribute," +
                                                            " http://www.w3.org/2001/XMLSchema:anyAttribute");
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
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:" +
                            "all, http://www.w3.org/2001/XMLSchema:group, http://www.w3.org/2001/XMLSchem" +
                            "a:choice, http://www.w3.org/2001/XMLSchema:sequence, http://www.w3.org/2001/" +
                            "XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:attribute, http:" +
                            "//www.w3.org/2001/XMLSchema:anyAttribute");
                }
                this.Reader.MoveToContent();
                // Same progress guard as in the other child loops, using this loop's own counter
                // pair.
                this.CheckReaderCount(ref whileIterations30, ref readerCount30);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(attributes, attributeCount, typeof(System.Xml.XmlAttribute), true)));
            // Consumes the restriction's end tag, returning control to complexContent's child loop
            // with the reader on the next sibling.
            this.ReadEndElement();
            return o;
        }
    }
}
