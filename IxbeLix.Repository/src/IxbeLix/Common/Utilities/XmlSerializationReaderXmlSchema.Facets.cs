namespace IxbeLix.Common.Utilities {
    using System.Xml.Serialization;
    
    
    public partial class XmlSerializationReaderXmlSchema : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Reads one minInclusive element into an XmlSchemaMinInclusiveFacet. id, value and fixed
        /// map to Id, Value and IsFixed, and one annotation child maps to Annotation. Anything else
        /// is kept or reported rather than failing. The reader must be on the start element, and on
        /// return it is past the element's end.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaMinInclusiveFacet Read22_XmlSchemaMinInclusiveFacet(bool isNullable, bool checkType) {
            // The xsi:type is read before ReadNull so the type check below also covers a nil
            // element. A missing xsi:type (null) is accepted as this type.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            // Names are compared by reference, not by content. A match needs the id field and the
            // reader to hand out the same string instance, so an equal but separately built string
            // falls through to the exception.
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id98_XmlSchemaMinInclusiveFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            // A nil element returns null only after the type check, so a nil element carrying a
            // foreign xsi:type still throws.
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaMinInclusiveFacet o = new global::System.Xml.Schema.XmlSchemaMinInclusiveFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            // Each slot marks a member as already read. A second id, value or fixed attribute on
            // the same element skips its branch and ends up in UnhandledAttributes. A second
            // annotation child goes to UnknownNode. Each member must keep its own slot number or
            // one would block another.
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                // Attributes match only in the namespace held by id5_Item. An attribute with the
                // same local name in another namespace goes to UnhandledAttributes.
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // Id is whitespace-collapsed, while Value below is stored exactly as written.
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // XmlConvert.ToBoolean accepts "true", "false", "1" and "0", with surrounding
                    // whitespace trimmed. Any other text throws FormatException, which ends the
                    // whole read.
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsMask[5] = true;
                }
                else if (this.IsXmlnsAttribute(this.Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    // A name of length 5 is the bare "xmlns" default declaration, which is
                    // registered under the empty prefix. "xmlns:p" is registered under its local
                    // name, p.
                    o.@Namespaces.Add(((this.Reader.Name.Length == 5) ? "" : this.Reader.LocalName), this.Reader.Value);
                }
                else {
                    // An unrecognised attribute is copied into an XmlAttribute node and appended.
                    // attemptReadParams counts the entries stored, and EnsureArrayIndex grows the
                    // buffer when that index is past its end.
                    global::System.Xml.XmlAttribute attr = ((global::System.Xml.XmlAttribute)(this.Document.ReadNode(this.Reader)));
                    this.ParseWsdlArrayType(attr);
                    paramsRead = ((global::System.Xml.XmlAttribute[])(this.EnsureArrayIndex(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute))));
                    paramsRead[attemptReadParams++] = attr;
                }
            }
            // This trims the buffer to attemptReadParams entries. With no unrecognised attributes
            // the buffer is still null, and with the last argument true, UnhandledAttributes stays
            // null rather than an empty array.
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            // The attribute loop leaves the reader on the last attribute. IsEmptyElement and Skip
            // below act on the element itself, so the reader has to move back to it first.
            this.Reader.MoveToElement();
            // A self-closing element has no end tag, so ReadStartElement and ReadEndElement would
            // run into the parent's nodes. Skip consumes just this element, and the object returns
            // with attributes only.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations = 0;
            // CheckReaderCount compares this snapshot with ReaderCount to catch an iteration that
            // did not move the reader. Every branch in the loop must therefore consume at least
            // one node.
            int readerCount = this.ReaderCount;
            // None means the input ended. The loop stops there as well, and ReadEndElement then
            // meets no end tag.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!paramsMask[2] && ((object) (this.Reader.LocalName) == (object)this.id17_annotation) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        o.@Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsMask[2] = true;
                    }
                    else {
                        // A second annotation, or any other element, is handed to UnknownNode
                        // along with the names this element expects. It is consumed there so the
                        // loop can move on.
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation");
                    }
                }
                else {
                    // Text, comments and other non-element content are passed to UnknownNode as
                    // well.
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations, ref readerCount);
            }
            // paramsRead and attemptReadParams do not change after the attribute loop, so this
            // yields the same array as the ShrinkArray call made right after it.
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            // This consumes the facet's end tag and leaves the reader on the node after it.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Same steps as Read22_XmlSchemaMinInclusiveFacet, building an XmlSchemaMaxInclusiveFacet
        /// and checking xsi:type against id97_XmlSchemaMaxInclusiveFacet. Duplicate attributes, the
        /// empty-element path and the boolean fixed attribute behave the same way.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaMaxInclusiveFacet Read23_XmlSchemaMaxInclusiveFacet(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id97_XmlSchemaMaxInclusiveFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaMaxInclusiveFacet o = new global::System.Xml.Schema.XmlSchemaMaxInclusiveFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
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
        /// Same steps as Read22_XmlSchemaMinInclusiveFacet, building an XmlSchemaMinExclusiveFacet
        /// and checking xsi:type against id96_XmlSchemaMinExclusiveFacet.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaMinExclusiveFacet Read24_XmlSchemaMinExclusiveFacet(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id96_XmlSchemaMinExclusiveFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaMinExclusiveFacet o = new global::System.Xml.Schema.XmlSchemaMinExclusiveFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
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
        /// Same steps as Read22_XmlSchemaMinInclusiveFacet, building an XmlSchemaMinLengthFacet.
        /// Value stays the raw attribute text here too, with no numeric parsing at this point.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaMinLengthFacet Read26_XmlSchemaMinLengthFacet(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id95_XmlSchemaMinLengthFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaMinLengthFacet o = new global::System.Xml.Schema.XmlSchemaMinLengthFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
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
        /// Same steps as Read22_XmlSchemaMinInclusiveFacet, building an XmlSchemaMaxLengthFacet.
        /// Value is stored as raw text, not parsed as a number.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaMaxLengthFacet Read27_XmlSchemaMaxLengthFacet(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id94_XmlSchemaMaxLengthFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaMaxLengthFacet o = new global::System.Xml.Schema.XmlSchemaMaxLengthFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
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
        /// Same steps as Read22_XmlSchemaMinInclusiveFacet, building an XmlSchemaPatternFacet. The
        /// pattern in Value is stored uncollapsed, so its whitespace is preserved.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaPatternFacet Read28_XmlSchemaPatternFacet(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id93_XmlSchemaPatternFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaPatternFacet o = new global::System.Xml.Schema.XmlSchemaPatternFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // Value is not passed through CollapseWhitespace, so spaces inside the pattern
                    // survive as written.
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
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
        /// Same steps as Read22_XmlSchemaMinInclusiveFacet, building an XmlSchemaEnumerationFacet.
        /// Each enumeration element yields its own object, and the restriction reader keeps all of
        /// them.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaEnumerationFacet Read29_XmlSchemaEnumerationFacet(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id92_XmlSchemaEnumerationFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaEnumerationFacet o = new global::System.Xml.Schema.XmlSchemaEnumerationFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // Value is kept exactly as written, so enumeration values that differ only in
                    // whitespace stay distinct.
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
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
        /// Same steps as Read22_XmlSchemaMinInclusiveFacet, building an XmlSchemaLengthFacet with
        /// Value left as raw text.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaLengthFacet Read30_XmlSchemaLengthFacet(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id91_XmlSchemaLengthFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaLengthFacet o = new global::System.Xml.Schema.XmlSchemaLengthFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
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
        /// Same steps as Read22_XmlSchemaMinInclusiveFacet, building an XmlSchemaWhiteSpaceFacet.
        /// Value is stored as written and not checked against any list of keywords here.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaWhiteSpaceFacet Read31_XmlSchemaWhiteSpaceFacet(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id90_XmlSchemaWhiteSpaceFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaWhiteSpaceFacet o = new global::System.Xml.Schema.XmlSchemaWhiteSpaceFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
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
        /// Same steps as Read22_XmlSchemaMinInclusiveFacet, building an XmlSchemaTotalDigitsFacet
        /// with Value left as raw text.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaTotalDigitsFacet Read32_XmlSchemaTotalDigitsFacet(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id89_XmlSchemaTotalDigitsFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaTotalDigitsFacet o = new global::System.Xml.Schema.XmlSchemaTotalDigitsFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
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
        /// Same steps as Read22_XmlSchemaMinInclusiveFacet, building an
        /// XmlSchemaFractionDigitsFacet with Value left as raw text.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaFractionDigitsFacet Read33_XmlSchemaFractionDigitsFacet(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id87_XmlSchemaFractionDigitsFacet) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaFractionDigitsFacet o = new global::System.Xml.Schema.XmlSchemaFractionDigitsFacet();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id88_value) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Value = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@IsFixed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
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
        /// Reads a simple type's restriction element. The base attribute goes to BaseTypeName, an
        /// inline simpleType child goes to BaseType, and every facet child is appended to Facets.
        /// The reader must be on the start element, and on return it is past the element's end.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaSimpleTypeRestriction Read34_XmlSchemaSimpleTypeRestriction(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id73_XmlSchemaSimpleTypeRestriction) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaSimpleTypeRestriction o = new global::System.Xml.Schema.XmlSchemaSimpleTypeRestriction();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            // Facets is fetched once before any child is read. If it is null, each facet element
            // is skipped whole, which still advances the reader as CheckReaderCount requires.
            global::System.Xml.Schema.XmlSchemaObjectCollection a_facets = o.@Facets;
            // Slot 4 marks the base attribute, and slot 5 marks the inline simpleType child.
            bool[] paramsMask = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id74_base) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // The base value is a qualified name whose prefix is resolved against the
                    // namespaces in scope at the reader, including declarations on this same
                    // element.
                    o.@BaseTypeName = this.ToXmlQualifiedName(this.Reader.Value);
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
                    else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id21_simpleType) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        // This reader and Read35_XmlSchemaSimpleType call each other, so the
                        // nesting depth of simpleType and restriction in the input sets the call
                        // depth.
                        o.@BaseType = this.Read35_XmlSchemaSimpleType(false, true);
                        paramsMask[5] = true;
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id75_maxExclusive) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read21_XmlSchemaMaxExclusiveFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id76_minInclusive) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read22_XmlSchemaMinInclusiveFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id77_maxInclusive) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read23_XmlSchemaMaxInclusiveFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id78_minExclusive) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read24_XmlSchemaMinExclusiveFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id79_minLength) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read26_XmlSchemaMinLengthFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id80_maxLength) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read27_XmlSchemaMaxLengthFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id81_pattern) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read28_XmlSchemaPatternFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id82_enumeration) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read29_XmlSchemaEnumerationFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id83_length) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read30_XmlSchemaLengthFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id84_whiteSpace) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read31_XmlSchemaWhiteSpaceFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id85_totalDigits) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read32_XmlSchemaTotalDigitsFacet(false, true));
                    }
                    else if (((object) (this.Reader.LocalName) == (object)this.id86_fractionDigits) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        if ((object)(a_facets) == null) this.Reader.Skip(); else a_facets.Add(this.Read33_XmlSchemaFractionDigitsFacet(false, true));
                    }
                    else {
                        // Anything outside the annotation, simpleType and facet names, including a
                        // second annotation or simpleType, is reported with the full expected
                        // list.
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleType, http://www.w3.org/2001/XMLSchema:maxExclusive, http://www.w3.org/2001/XMLSchema:minInclusive, http://www.w3.org/2001/XMLSchema:maxInclusive, http://www.w3.org/2001/XMLSchema:minExclusive, http://www.w3.org/2001/XMLSchema:minLength, http://www.w3.org/2001/XMLSchema:maxLength, http://www.w3.org/2001/XMLSchema:pattern, http://www.w3.org/2001/XMLSchema:enumeration, http://www.w3.org/2001/XMLSchema:length, http://www.w3.org/2001/XMLSchema:whiteSpace, http://www.w3.org/2001/XMLSchema:totalDigits, http://www.w3.org/2001/XMLSchema:fractionDigits");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleType, http://www.w3.org/2001/XMLSchema:maxExclusive, http://www.w3.org/2001/XMLSchema:minInclusive, http://www.w3.org/2001/XMLSchema:maxInclusive, http://www.w3.org/2001/XMLSchema:minExclusive, http://www.w3.org/2001/XMLSchema:minLength, http://www.w3.org/2001/XMLSchema:maxLength, http://www.w3.org/2001/XMLSchema:pattern, http://www.w3.org/2001/XMLSchema:enumeration, http://www.w3.org/2001/XMLSchema:length, http://www.w3.org/2001/XMLSchema:whiteSpace, http://www.w3.org/2001/XMLSchema:totalDigits, http://www.w3.org/2001/XMLSchema:fractionDigits");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations, ref readerCount);
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a simpleType element. id, name and final go to Id, Name and Final, one annotation
        /// goes to Annotation, and the first restriction, list or union child goes to Content. The
        /// reader must be on the start element, and on return it is past the element's end.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaSimpleType Read35_XmlSchemaSimpleType(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id69_XmlSchemaSimpleType) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaSimpleType o = new global::System.Xml.Schema.XmlSchemaSimpleType();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            bool[] paramsMask = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id32_name) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // Name is whitespace-collapsed before it is stored.
                    o.@Name = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id29_final) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Final = this.Read4_XmlSchemaDerivationMethod(this.Reader.Value);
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
                    else if (!paramsMask[6] && ((object) (this.Reader.LocalName) == (object)this.id72_restriction) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        // A restriction child recurses into Read34_XmlSchemaSimpleTypeRestriction,
                        // which may in turn read a nested simpleType.
                        o.@Content = this.Read34_XmlSchemaSimpleTypeRestriction(false, true);
                        paramsMask[6] = true;
                    }
                    else if (!paramsMask[6] && ((object) (this.Reader.LocalName) == (object)this.id71_list) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        o.@Content = this.Read19_XmlSchemaSimpleTypeList(false, true);
                        paramsMask[6] = true;
                    }
                    else if (!paramsMask[6] && ((object) (this.Reader.LocalName) == (object)this.id70_union) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        o.@Content = this.Read18_XmlSchemaSimpleTypeUnion(false, true);
                        paramsMask[6] = true;
                    }
                    else {
                        // Content elements after the first, and any unexpected element, are
                        // reported here with the four expected names.
                        this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:restriction, http://www.w3.org/2001/XMLSchema:list, http://www.w3.org/2001/XMLSchema:union");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:restriction, http://www.w3.org/2001/XMLSchema:list, http://www.w3.org/2001/XMLSchema:union");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations, ref readerCount);
            }
            o.@UnhandledAttributes = ((global::System.Xml.XmlAttribute[])(this.ShrinkArray(paramsRead, attemptReadParams, typeof(global::System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads an attribute declaration. Eight attributes map to properties, one annotation goes
        /// to Annotation, and one inline simpleType goes to SchemaType. The reader must be on the
        /// start element, and on return it is past the element's end.
        /// </summary>
        private global::System.Xml.Schema.XmlSchemaAttribute Read40_XmlSchemaAttribute(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object) (xsiType) == null) || ((((object) (xsiType.Name) == (object)this.id67_XmlSchemaAttribute) && ((object) (xsiType.Namespace) == (object)this.id2_Item)))) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            this.DecodeName = false;
            global::System.Xml.Schema.XmlSchemaAttribute o = new global::System.Xml.Schema.XmlSchemaAttribute();
            global::System.Xml.XmlAttribute[] paramsRead = null;
            int attemptReadParams = 0;
            // Slots 1 and 4 to 10 mark the attributes, slot 2 marks annotation, and slot 11 marks
            // the inline simpleType.
            bool[] paramsMask = new bool[12];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsMask[1] && ((object) (this.Reader.LocalName) == (object)this.id11_id) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[1] = true;
                }
                else if (!paramsMask[4] && ((object) (this.Reader.LocalName) == (object)this.id28_default) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // default and fixed are kept as raw strings in separate properties. This
                    // differs from the facet readers, where fixed is parsed as a boolean.
                    o.@DefaultValue = this.Reader.Value;
                    paramsMask[4] = true;
                }
                else if (!paramsMask[5] && ((object) (this.Reader.LocalName) == (object)this.id30_fixed) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@FixedValue = this.Reader.Value;
                    paramsMask[5] = true;
                }
                else if (!paramsMask[6] && ((object) (this.Reader.LocalName) == (object)this.id31_form) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Form = this.Read3_XmlSchemaForm(this.Reader.Value);
                    paramsMask[6] = true;
                }
                else if (!paramsMask[7] && ((object) (this.Reader.LocalName) == (object)this.id32_name) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Name = this.CollapseWhitespace(this.Reader.Value);
                    paramsMask[7] = true;
                }
                else if (!paramsMask[8] && ((object) (this.Reader.LocalName) == (object)this.id34_ref) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    // ref and type below are qualified names, so their prefixes are resolved
                    // against the namespaces in scope at the reader.
                    o.@RefName = this.ToXmlQualifiedName(this.Reader.Value);
                    paramsMask[8] = true;
                }
                else if (!paramsMask[9] && ((object) (this.Reader.LocalName) == (object)this.id36_type) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@SchemaTypeName = this.ToXmlQualifiedName(this.Reader.Value);
                    paramsMask[9] = true;
                }
                else if (!paramsMask[10] && ((object) (this.Reader.LocalName) == (object)this.id68_use) && ((object) (this.Reader.NamespaceURI) == (object)this.id5_Item)) {
                    o.@Use = this.Read39_XmlSchemaUse(this.Reader.Value);
                    paramsMask[10] = true;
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
                    else if (!paramsMask[11] && ((object) (this.Reader.LocalName) == (object)this.id21_simpleType) && ((object) (this.Reader.NamespaceURI) == (object)this.id2_Item)) {
                        // Only the first inline simpleType is stored. A second one falls to
                        // UnknownNode because slot 11 is already set.
                        o.@SchemaType = this.Read35_XmlSchemaSimpleType(false, true);
                        paramsMask[11] = true;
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
    }
}
