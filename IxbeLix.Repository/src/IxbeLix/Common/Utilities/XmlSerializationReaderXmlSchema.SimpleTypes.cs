/*
 * Reads XML Schema markup from the shared Reader into System.Xml.Schema objects: max-exclusive
 * facets, simple-type lists and unions, attribute-group references, all and choice groups, plus
 * the text of derivation-method, use and form values. Each element reader takes the same path: an
 * optional xsi:type and nil check, one pass over the attributes that fills known properties and
 * keeps the rest as XmlAttribute nodes, then a loop over child elements that hands nested schema
 * elements to other Read methods of this partial class. All methods share the Reader position, the
 * Document used to build attribute nodes, and the name fields they compare against. Each expects
 * the reader on its element's start tag and leaves it past the matching end tag, so nested calls
 * can recurse.
 */
namespace IxbeLix.Common.Utilities {
    using System.Xml.Serialization;
    
    
    public partial class XmlSerializationReaderXmlSchema : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Builds an XmlSchemaMaxExclusiveFacet from the current element. isNullable allows an
        /// xsi:nil element to yield null, and checkType makes an xsi:type attribute, when present,
        /// name this exact type.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaMaxExclusiveFacet Read21_XmlSchemaMaxExclusiveFacet(bool isNullable, bool checkType) {
            // The xsi:type name is read only when checkType is set; otherwise xsiType stays null
            // and the type test below is skipped.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            // ReadNull only reports nil here; the decision to return null waits until the type has
            // been checked.
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            // Names are compared with (object) casts, so this is a reference comparison: it
            // matches only when the reader returns the same string instance the field holds. A
            // missing xsi:type is accepted. Any other name, including a derived type, goes to
            // CreateUnknownTypeException.
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id99_XmlSchemaMaxExclusiveFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            // The return comes after the type check, so a nil element that also names a foreign
            // xsi:type still throws instead of returning null.
            if (isNull) return null;
            // DecodeName is switched off before any attribute is read, so later name conversions
            // such as ToXmlQualifiedName work on the names as written.
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaMaxExclusiveFacet o = new global::System.Xml.Schema.XmlSchemaMaxExclusiveFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            // Each flag records that a member has been filled. Index 1 is id, 2 is annotation, 4
            // is value and 5 is fixed. Once set, a later match for the same name no longer takes
            // its branch. For example, a second annotation child falls through to UnknownNode.
            bool[] paramsMask = new bool[6];
            // Walks every attribute of the element once, before any child content is read. Each
            // attribute lands either on a property, in Namespaces, or in the unhandled buffer.
            while (this.Reader.MoveToNextAttribute()) {
                // Schema attributes such as id are matched by local name and the id5_Item
                // namespace. A same-named attribute in another namespace falls through to the
                // later branches.
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // Value is kept as the raw attribute text with no conversion, unlike fixed
                    // below.
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // XmlConvert.ToBoolean accepts true, false, 1 or 0, so fixed="1" sets IsFixed.
                    // Any other text throws a FormatException out of this method.
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsMask[5] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    // A plain xmlns attribute has a Name of exactly five characters and is stored
                    // under the empty prefix. For xmlns:xs the local name xs becomes the prefix.
                    o.@Namespaces.Add(((this.Reader.Name.Length == 5) ? "" : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    // Any attribute not recognized above is materialized as an XmlAttribute
                    // through Document, so it can be kept on the object instead of being lost.
                    global::System.Xml.XmlAttribute attr = ((global::System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    // EnsureArrayIndex grows the buffer when attemptReadParams reaches its length.
                    // attemptReadParams is both the count and the next free slot.
                    paramsRead = ((global::System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute))));
                    paramsRead[attemptReadParams++] = attr;
                }
            }
            // Trims the buffer to the attemptReadParams entries actually filled. For example,
            // three foreign attributes in a larger buffer give an array of three.
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            // Returns from the attribute nodes to the element itself, so IsEmptyElement and the
            // following reads refer to the element.
            this.Reader.MoveToElement();
            // A self-closing element has no children. Skip moves past it and the method returns
            // without reading an end tag.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
                return o;
            }
            // Consumes the start tag. MoveToContent then passes over whitespace, comments and
            // processing instructions to the first child or the end tag.
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations = 0;
            // readerCount snapshots the reader's progress so CheckReaderCount can detect a loop
            // pass that did not advance the reader.
            int readerCount = this.ReaderCount;
            // Stops at this element's end tag or at end of input (None), so a truncated document
            // ends the loop instead of spinning.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Only one annotation child is accepted. paramsMask[2] sends any later one to
                    // UnknownNode.
                    if (!paramsMask[2] && ((object) (this.Reader.LocalName) == (object)this.id17_annotation) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        o.@Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsMask[2] = true;
                    }
                    else {
                        // Unrecognized child elements are handed to UnknownNode together with the
                        // list of expected qualified names. That call consumes the node, so the
                        // loop moves on.
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation");
                    }
                }
                else {
                    // Non-element content such as text inside the facet also goes to UnknownNode,
                    // so it is consumed rather than stopping the loop.
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation");
                }
                this.Reader.MoveToContent();
                // Runs after every pass, whichever branch handled the node, so the progress check
                // applies to every kind of child.
                this.CheckReaderCount(ref whileIterations, ref readerCount);
            }
            // The array is set again after the children are read. The non-empty path ends with the
            // same value as the empty-element path.
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            // Consumes this element's end tag, leaving the reader on whatever follows so the
            // caller's own loop can continue.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a list simple type: an id and an itemType name from attributes, and optionally one
        /// annotation and one inline simpleType as children.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaSimpleTypeList Read19_XmlSchemaSimpleTypeList(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id100_XmlSchemaSimpleTypeList) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaSimpleTypeList o = new global::System.Xml.Schema.XmlSchemaSimpleTypeList();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id101_itemType) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // ToXmlQualifiedName resolves the prefix against the namespaces in scope at
                    // this point. For example, itemType="xs:int" becomes local name int in the
                    // namespace bound to xs.
                    o.@ItemTypeName = this.ToXmlQualifiedName(this.Reader.Value);
                    paramsMask[4] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.@Namespaces.Add(((this.Reader.Name.Length == 5) ? "" : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    global::System.Xml.XmlAttribute attr = ((global::System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    paramsRead = ((global::System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute))));
                    paramsRead[attemptReadParams++] = attr;
                }
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations = 0;
            int readerCount = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Children are matched in any order. Each of annotation and simpleType is
                    // taken once, and a repeat goes to UnknownNode.
                    if (!paramsMask[2] && ((object) (this.Reader.LocalName) == (object)this.id17_annotation) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        o.@Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsMask[2] = true;
                    }
                    else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id21_simpleType) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        // The inline item type is read by recursing into
                        // Read35_XmlSchemaSimpleType, which itself may contain another list or
                        // union.
                        o.@ItemType = this.Read35_XmlSchemaSimpleType(false, true);
                        paramsMask[5] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleType");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleType");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations, ref readerCount);
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a union simple type. Member types come from the whitespace-separated memberTypes
        /// attribute, and inline member types come from any number of simpleType children.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaSimpleTypeUnion Read18_XmlSchemaSimpleTypeUnion(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id102_XmlSchemaSimpleTypeUnion) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaSimpleTypeUnion o = new global::System.Xml.Schema.XmlSchemaSimpleTypeUnion();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            // Children are added straight into the union's own BaseTypes collection, so there is
            // no separate buffer to copy back at the end.
            global::System.Xml.Schema.XmlSchemaObjectCollection vals = o.@BaseTypes;
            global::System.Xml.XmlQualifiedName[] memberTypes = null;
            int memberTypesCount = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (((object) (this.Reader.LocalName) == (object)this.id103_memberTypes) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // Split(null) splits on whitespace characters, so "xs:int xs:string" yields
                    // two names.
                    string[] memberTypeNames = this.Reader.Value.Split(null);
                    for (int index = 0; (index < memberTypeNames.Length); index++) {
                        memberTypes = ((global::System.Xml.XmlQualifiedName[])(this.EnsureArrayIndex(memberTypes, memberTypesCount, typeof(global::System.Xml.XmlQualifiedName))));
                        // Each name is resolved to a qualified name as it is found.
                        // memberTypesCount ends as the number of names; it is 2 for the example
                        // above.
                        memberTypes[memberTypesCount++] = this.ToXmlQualifiedName(memberTypeNames[index]);
                    }
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.@Namespaces.Add(((this.Reader.Name.Length == 5) ? "" : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    global::System.Xml.XmlAttribute attr = ((global::System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    paramsRead = ((global::System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute))));
                    paramsRead[attemptReadParams++] = attr;
                }
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            // MemberTypes is trimmed to memberTypesCount entries in the same way as
            // UnhandledAttributes, before the empty-element check, so a self-closing union still
            // gets its member types.
            o.@MemberTypes = ((global::System.Xml.XmlQualifiedName[])(this.ShrinkArray(memberTypes, memberTypesCount, typeof(global::System.Xml.XmlQualifiedName), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
                o.@MemberTypes = ((global::System.Xml.XmlQualifiedName[])(this.ShrinkArray(memberTypes, memberTypesCount, typeof(global::System.Xml.XmlQualifiedName), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations = 0;
            int readerCount = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!paramsMask[2] && ((object) (this.Reader.LocalName) == (object)this.id17_annotation) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        o.@Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsMask[2] = true;
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id21_simpleType) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        // If the collection is null, the simpleType child is skipped without being
                        // read, so it is dropped instead of failing.
                        if ((vals == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Inline member types are appended in document order. Any number is
                            // accepted because this branch has no paramsMask check.
                            vals.Add(((global::System.Xml.Schema.XmlSchemaObject)(this.Read35_XmlSchemaSimpleType(false, true))));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleType");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleType");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations, ref readerCount);
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            o.@MemberTypes = ((global::System.Xml.XmlQualifiedName[])(this.ShrinkArray(memberTypes, memberTypesCount, typeof(global::System.Xml.XmlQualifiedName), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps each allowed derivation keyword to its XmlSchemaDerivationMethod value as a long,
        /// which is the form ToEnum expects for a flags table.
        /// </summary>
        internal System.Collections.Hashtable XmlSchemaDerivationMethodValues {
            get {
                // The table is built on first access and cached in the backing field; later reads
                // return the same instance.
                if ((this._XmlSchemaDerivationMethodValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add(@"", (long)global::System.Xml.Schema.XmlSchemaDerivationMethod.Empty);
                    h.Add(@"substitution", (long)global::System.Xml.Schema.XmlSchemaDerivationMethod.Substitution);
                    h.Add(@"extension", (long)global::System.Xml.Schema.XmlSchemaDerivationMethod.Extension);
                    h.Add(@"restriction", (long)global::System.Xml.Schema.XmlSchemaDerivationMethod.Restriction);
                    h.Add(@"list", (long)global::System.Xml.Schema.XmlSchemaDerivationMethod.List);
                    h.Add(@"union", (long)global::System.Xml.Schema.XmlSchemaDerivationMethod.Union);
                    // #all maps to XmlSchemaDerivationMethod.All, which keeps that keyword
                    // distinct from listing the individual methods.
                    h.Add(@"#all", (long)global::System.Xml.Schema.XmlSchemaDerivationMethod.All);
                    this._XmlSchemaDerivationMethodValues = h;
                }
                return this._XmlSchemaDerivationMethodValues;
            }
        }
        
        /// <summary>
        /// ToEnum looks each whitespace-separated token up in the table and combines the values, so
        /// "extension restriction" gives Extension | Restriction. A token missing from the table
        /// makes ToEnum throw.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaDerivationMethod Read4_XmlSchemaDerivationMethod(string s) {
            return ((global::System.Xml.Schema.XmlSchemaDerivationMethod)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.XmlSchemaDerivationMethodValues, @"global::System.Xml.Schema.XmlSchemaDerivationMethod")));
        }
        
        /// <summary>
        /// Converts a use attribute value. Matching is exact and case-sensitive, so "Required" does
        /// not match.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaUse Read39_XmlSchemaUse(string s) {
            switch (s) {
                case @"optional": return global::System.Xml.Schema.XmlSchemaUse.Optional;
                case @"prohibited": return global::System.Xml.Schema.XmlSchemaUse.Prohibited;
                case @"required": return global::System.Xml.Schema.XmlSchemaUse.Required;
                // Any text outside the three keywords throws CreateUnknownConstantException naming
                // XmlSchemaUse, rather than falling back to a default.
                default: throw this.CreateUnknownConstantException(s, typeof(global::System.Xml.Schema.XmlSchemaUse));
            }
        }
        
        /// <summary>
        /// Converts a form value. Only qualified and unqualified are accepted, with the same exact
        /// match and exception as Read39_XmlSchemaUse.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaForm Read3_XmlSchemaForm(string s) {
            switch (s) {
                case @"qualified": return global::System.Xml.Schema.XmlSchemaForm.Qualified;
                case @"unqualified": return global::System.Xml.Schema.XmlSchemaForm.Unqualified;
                default: throw this.CreateUnknownConstantException(s, typeof(global::System.Xml.Schema.XmlSchemaForm));
            }
        }
        
        /// <summary>
        /// Reads an attribute-group reference: id and ref attributes and an optional annotation
        /// child. It uses a five-slot mask because its highest flag index is 4.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaAttributeGroupRef Read38_XmlSchemaAttributeGroupRef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id104_XmlSchemaAttributeGroupRef) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaAttributeGroupRef o = new global::System.Xml.Schema.XmlSchemaAttributeGroupRef();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[5];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id34_ref) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // The ref value is resolved to a qualified name using the namespace prefixes
                    // in scope on this element.
                    o.@RefName = this.ToXmlQualifiedName(this.Reader.Value);
                    paramsMask[4] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.@Namespaces.Add(((this.Reader.Name.Length == 5) ? "" : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    global::System.Xml.XmlAttribute attr = ((global::System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    paramsRead = ((global::System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute))));
                    paramsRead[attemptReadParams++] = attr;
                }
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations = 0;
            int readerCount = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!paramsMask[2] && ((object) (this.Reader.LocalName) == (object)this.id17_annotation) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        o.@Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsMask[2] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations, ref readerCount);
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads an all group: id, minOccurs and maxOccurs attributes, one optional annotation, and
        /// element children collected into Items.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaAll Read45_XmlSchemaAll(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id105_XmlSchemaAll) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaAll o = new global::System.Xml.Schema.XmlSchemaAll();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            // vals_0 holds the Items collection of the new object. Element children are added to
            // it directly, so o sees them as they are read.
            global::System.Xml.Schema.XmlSchemaObjectCollection vals_0 = o.@Items;
            bool[] paramsMask = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id24_minOccurs) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // Occurrence bounds are stored as the raw attribute text through
                    // MinOccursString and MaxOccursString. No number is parsed in this method.
                    o.@MinOccursString = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id25_maxOccurs) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@MaxOccursString = this.Reader.Value;
                    paramsMask[5] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.@Namespaces.Add(((this.Reader.Name.Length == 5) ? "" : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    global::System.Xml.XmlAttribute attr = ((global::System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    paramsRead = ((global::System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute))));
                    paramsRead[attemptReadParams++] = attr;
                }
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations = 0;
            int readerCount = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!paramsMask[2] && ((object) (this.Reader.LocalName) == (object)this.id17_annotation) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        o.@Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsMask[2] = true;
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id22_element) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((vals_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Each element child is read by Read56_XmlSchemaElement and appended
                            // in document order.
                            vals_0.Add(((global::System.Xml.Schema.XmlSchemaObject)(this.Read56_XmlSchemaElement(false, true))));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:element");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:element");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations, ref readerCount);
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a choice group. Any number of any, choice, sequence, element and group children
        /// are collected, in document order, into Items.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaChoice Read46_XmlSchemaChoice(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id106_XmlSchemaChoice) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaChoice o = new global::System.Xml.Schema.XmlSchemaChoice();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            // All five particle kinds share the single vals_1 collection, so their relative order
            // in the document is kept.
            global::System.Xml.Schema.XmlSchemaObjectCollection vals_1 = o.@Items;
            bool[] paramsMask = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id24_minOccurs) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@MinOccursString = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id25_maxOccurs) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@MaxOccursString = this.Reader.Value;
                    paramsMask[5] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.@Namespaces.Add(((this.Reader.Name.Length == 5) ? "" : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    global::System.Xml.XmlAttribute attr = ((global::System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    paramsRead = ((global::System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute))));
                    paramsRead[attemptReadParams++] = attr;
                }
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations = 0;
            int readerCount = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!paramsMask[2] && ((object) (this.Reader.LocalName) == (object)this.id17_annotation) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        o.@Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsMask[2] = true;
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id107_any) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((vals_1 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            vals_1.Add(((global::System.Xml.Schema.XmlSchemaObject)(this.Read15_XmlSchemaAny(false, true))));
                        }
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id61_choice) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((vals_1 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // A nested choice recurses into this same method. Depth is bounded
                            // only by how deeply the input nests.
                            vals_1.Add(((global::System.Xml.Schema.XmlSchemaObject)(this.Read46_XmlSchemaChoice(false, true))));
                        }
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id60_sequence) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((vals_1 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Nested sequences are read by Read57_XmlSchemaSequence, which can in
                            // turn contain further choices.
                            vals_1.Add(((global::System.Xml.Schema.XmlSchemaObject)(this.Read57_XmlSchemaSequence(false, true))));
                        }
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id22_element) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((vals_1 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            vals_1.Add(((global::System.Xml.Schema.XmlSchemaObject)(this.Read56_XmlSchemaElement(false, true))));
                        }
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id16_group) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((vals_1 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // A group child is read as a reference through
                            // Read13_XmlSchemaGroupRef, not as a group definition.
                            vals_1.Add(((global::System.Xml.Schema.XmlSchemaObject)(this.Read13_XmlSchemaGroupRef(false, true))));
                        }
                    }
                    else {
                        // The expected-name list passed to UnknownNode names all six accepted
                        // children, annotation first.
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:any, http://www.w3.org/2001/XMLSchema:choice, http://www.w3.org/2001/XMLSchema:sequence, http://www.w3.org/2001/XMLSchema:element, http://www.w3.org/2001/XMLSchema:group");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:any, http://www.w3.org/2001/XMLSchema:choice, http://www.w3.org/2001/XMLSchema:sequence, http://www.w3.org/2001/XMLSchema:element, http://www.w3.org/2001/XMLSchema:group");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations, ref readerCount);
            }
            // Unknown attributes are stored on the choice just before its end tag is consumed, the
            // same order used by the other readers.
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
    }
}
