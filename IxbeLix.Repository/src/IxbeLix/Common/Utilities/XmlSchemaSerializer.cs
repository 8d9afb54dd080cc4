namespace IxbeLix.Common.Utilities {
    
    
    /// <remarks/>
    public partial class XmlSerializationReaderXmlSchema : System.Xml.Serialization.XmlSerializationReader {
        
        /// <remarks/>
        private System.Xml.Schema.XmlSchemaNotation Read62_XmlSchemaNotation(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if (((xsiType.Name != this.id120_XmlSchemaNotation) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaNotation o = new System.Xml.Schema.XmlSchemaNotation();
            System.Xml.XmlAttribute[] attributes = null;
            int attributeCount = 0;
            bool[] paramsRead = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if ((((object)(paramsRead[1]) == ((object)(false))) 
                            && (((object)(this.Reader.LocalName) == ((object)(this.id11_id))) 
                            && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                    o.Id = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if ((((object)(paramsRead[4]) == ((object)(false))) 
                                && (((object)(this.Reader.LocalName) == ((object)(this.id32_name))) 
                                && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                        o.Name = this.Reader.Value;
                        paramsRead[4] = true;
                    }
                    else {
                        if ((((object)(paramsRead[5]) == ((object)(false))) 
                                    && (((object)(this.Reader.LocalName) == ((object)(this.id121_public))) 
                                    && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                            o.Public = this.Reader.Value;
                            paramsRead[5] = true;
                        }
                        else {
                            if ((((object)(paramsRead[6]) == ((object)(false))) 
                                        && (((object)(this.Reader.LocalName) == ((object)(this.id122_system))) 
                                        && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                                o.System = this.Reader.Value;
                                paramsRead[6] = true;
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
                                    attributes = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute))));
                                    attributes[attributeCount++] = attr;
                                }
                            }
                        }
                    }
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((((object)(paramsRead[2]) == ((object)(false))) 
                                && ((object)(this.Reader.LocalName) == ((object)(this.id17_annotation))) 
                                && ((object)(this.Reader.NamespaceURI) == ((object)(this.id2_Item)))))) {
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
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <remarks/>
        private System.Xml.Schema.XmlSchemaImport Read61_XmlSchemaImport(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if (((xsiType.Name != this.id123_XmlSchemaImport) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaImport o = new System.Xml.Schema.XmlSchemaImport();
            System.Xml.XmlAttribute[] attributes = null;
            int attributeCount = 0;
            bool[] paramsRead = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if ((((object)(paramsRead[1]) == ((object)(false))) 
                            && (((object)(this.Reader.LocalName) == ((object)(this.id124_schemaLocation))) 
                            && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                    o.SchemaLocation = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if ((((object)(paramsRead[2]) == ((object)(false))) 
                                && (((object)(this.Reader.LocalName) == ((object)(this.id11_id))) 
                                && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                        o.Id = this.CollapseWhitespace(this.Reader.Value);
                        paramsRead[2] = true;
                    }
                    else {
                        if ((((object)(paramsRead[4]) == ((object)(false))) 
                                    && (((object)(this.Reader.LocalName) == ((object)(this.id65_namespace))) 
                                    && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                            o.Namespace = this.CollapseWhitespace(this.Reader.Value);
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
                                attributes = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute))));
                                attributes[attributeCount++] = attr;
                            }
                        }
                    }
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((((object)(paramsRead[5]) == ((object)(false))) 
                                && ((object)(this.Reader.LocalName) == ((object)(this.id17_annotation))) 
                                && ((object)(this.Reader.NamespaceURI) == ((object)(this.id2_Item)))))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[5] = true;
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
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <remarks/>
        private System.Xml.Schema.XmlSchemaRedefine Read60_XmlSchemaRedefine(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if (((xsiType.Name != this.id125_XmlSchemaRedefine) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaRedefine o = new System.Xml.Schema.XmlSchemaRedefine();
            System.Xml.XmlAttribute[] attributes = null;
            int attributeCount = 0;
            System.Xml.Schema.XmlSchemaObjectCollection items0 = o.Items;
            bool[] paramsRead = new bool[5];
            while (this.Reader.MoveToNextAttribute()) {
                if ((((object)(paramsRead[1]) == ((object)(false))) 
                            && (((object)(this.Reader.LocalName) == ((object)(this.id124_schemaLocation))) 
                            && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                    o.SchemaLocation = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if ((((object)(paramsRead[2]) == ((object)(false))) 
                                && (((object)(this.Reader.LocalName) == ((object)(this.id11_id))) 
                                && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                        o.Id = this.CollapseWhitespace(this.Reader.Value);
                        paramsRead[2] = true;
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
                            attributes = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute))));
                            attributes[attributeCount++] = attr;
                        }
                    }
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((((object)(this.Reader.LocalName) == ((object)(this.id16_group))) 
                                && ((object)(this.Reader.NamespaceURI) == ((object)(this.id2_Item)))))) {
                        if ((items0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            items0.Add(this.Read58_XmlSchemaGroup(false, true));
                        }
                    }
                    else {
                        if (((((object)(this.Reader.LocalName) == ((object)(this.id17_annotation))) 
                                    && ((object)(this.Reader.NamespaceURI) == ((object)(this.id2_Item)))))) {
                            if ((items0 == null)) {
                                this.Reader.Skip();
                            }
                            else {
                                items0.Add(this.Read8_XmlSchemaAnnotation(false, true));
                            }
                        }
                        else {
                            if (((((object)(this.Reader.LocalName) == ((object)(this.id20_complexType))) 
                                        && ((object)(this.Reader.NamespaceURI) == ((object)(this.id2_Item)))))) {
                                if ((items0 == null)) {
                                    this.Reader.Skip();
                                }
                                else {
                                    items0.Add(this.Read50_XmlSchemaComplexType(false, true));
                                }
                            }
                            else {
                                if (((((object)(this.Reader.LocalName) == ((object)(this.id21_simpleType))) 
                                            && ((object)(this.Reader.NamespaceURI) == ((object)(this.id2_Item)))))) {
                                    if ((items0 == null)) {
                                        this.Reader.Skip();
                                    }
                                    else {
                                        items0.Add(this.Read35_XmlSchemaSimpleType(false, true));
                                    }
                                }
                                else {
                                    if (((((object)(this.Reader.LocalName) == ((object)(this.id19_attributeGroup))) 
                                                && ((object)(this.Reader.NamespaceURI) == ((object)(this.id2_Item)))))) {
                                        if ((items0 == null)) {
                                            this.Reader.Skip();
                                        }
                                        else {
                                            items0.Add(this.Read59_XmlSchemaAttributeGroup(false, true));
                                        }
                                    }
                                    else {
                                        this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:group, http://www.w3.org/2001/XMLSchema:annotation," +
                                                    " http://www.w3.org/2001/XMLSchema:complexType, http://www.w3.org/2001/XMLSchema:simple" +
                                                    "Type, http://www.w3.org/2001/XMLSchema:attributeGroup");
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "http://www.w3.org/2001/XMLSchema:group, http://www.w3.org/2001/XMLSchema:annotation," +
                                " http://www.w3.org/2001/XMLSchema:complexType, http://www.w3.org/2001/XMLSchema:simple" +
                                "Type, http://www.w3.org/2001/XMLSchema:attributeGroup");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <remarks/>
        private System.Xml.Schema.XmlSchemaInclude Read9_XmlSchemaInclude(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if (((xsiType.Name != this.id126_XmlSchemaInclude) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaInclude o = new System.Xml.Schema.XmlSchemaInclude();
            System.Xml.XmlAttribute[] attributes = null;
            int attributeCount = 0;
            bool[] paramsRead = new bool[5];
            while (this.Reader.MoveToNextAttribute()) {
                if ((((object)(paramsRead[1]) == ((object)(false))) 
                            && (((object)(this.Reader.LocalName) == ((object)(this.id124_schemaLocation))) 
                            && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                    o.SchemaLocation = this.CollapseWhitespace(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if ((((object)(paramsRead[2]) == ((object)(false))) 
                                && (((object)(this.Reader.LocalName) == ((object)(this.id11_id))) 
                                && ((object)(this.Reader.NamespaceURI) == ((object)(this.id5_Item)))))) {
                        o.Id = this.CollapseWhitespace(this.Reader.Value);
                        paramsRead[2] = true;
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
                            attributes = ((System.Xml.XmlAttribute[])(this.EnsureArrayIndex(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute))));
                            attributes[attributeCount++] = attr;
                        }
                    }
                }
            }
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((((object)(paramsRead[4]) == ((object)(false))) 
                                && ((object)(this.Reader.LocalName) == ((object)(this.id17_annotation))) 
                                && ((object)(this.Reader.NamespaceURI) == ((object)(this.id2_Item)))))) {
                        o.Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[4] = true;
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
            o.UnhandledAttributes = ((System.Xml.XmlAttribute[])(this.ShrinkArray(((System.Array)(attributes)), attributeCount, typeof(System.Xml.XmlAttribute), true)));
            this.ReadEndElement();
            return o;
        }
        
        /// <remarks/>
        protected override void InitCallbacks() {
        }
        
        /// <remarks/>
        protected override void InitIDs() {
            this.id47_documentation = this.Reader.NameTable.Add("documentation");
            this.id9_targetNamespace = this.Reader.NameTable.Add("targetNamespace");
            this.id117_Item = this.Reader.NameTable.Add("XmlSchemaSimpleContentRestriction");
            this.id52_lang = this.Reader.NameTable.Add("lang");
            this.id34_ref = this.Reader.NameTable.Add("ref");
            this.id70_union = this.Reader.NameTable.Add("union");
            this.id114_Item = this.Reader.NameTable.Add("XmlSchemaComplexContentRestriction");
            this.id40_XmlSchemaKeyref = this.Reader.NameTable.Add("XmlSchemaKeyref");
            this.id73_XmlSchemaSimpleTypeRestriction = this.Reader.NameTable.Add("XmlSchemaSimpleTypeRestriction");
            this.id14_import = this.Reader.NameTable.Add("import");
            this.id62_all = this.Reader.NameTable.Add("all");
            this.id115_XmlSchemaSimpleContent = this.Reader.NameTable.Add("XmlSchemaSimpleContent");
            this.id126_XmlSchemaInclude = this.Reader.NameTable.Add("XmlSchemaInclude");
            this.id65_namespace = this.Reader.NameTable.Add("namespace");
            this.id41_refer = this.Reader.NameTable.Add("refer");
            this.id4_attributeFormDefault = this.Reader.NameTable.Add("attributeFormDefault");
            this.id87_XmlSchemaFractionDigitsFacet = this.Reader.NameTable.Add("XmlSchemaFractionDigitsFacet");
            this.id19_attributeGroup = this.Reader.NameTable.Add("attributeGroup");
            this.id51_XmlSchemaDocumentation = this.Reader.NameTable.Add("XmlSchemaDocumentation");
            this.id80_maxLength = this.Reader.NameTable.Add("maxLength");
            this.id36_type = this.Reader.NameTable.Add("type");
            this.id54_XmlSchemaKey = this.Reader.NameTable.Add("XmlSchemaKey");
            this.id91_XmlSchemaLengthFacet = this.Reader.NameTable.Add("XmlSchemaLengthFacet");
            this.id3_XmlSchema = this.Reader.NameTable.Add("XmlSchema");
            this.id64_XmlSchemaAnyAttribute = this.Reader.NameTable.Add("XmlSchemaAnyAttribute");
            this.id74_base = this.Reader.NameTable.Add("base");
            this.id58_simpleContent = this.Reader.NameTable.Add("simpleContent");
            this.id38_key = this.Reader.NameTable.Add("key");
            this.id18_attribute = this.Reader.NameTable.Add("attribute");
            this.id23_XmlSchemaElement = this.Reader.NameTable.Add("XmlSchemaElement");
            this.id67_XmlSchemaAttribute = this.Reader.NameTable.Add("XmlSchemaAttribute");
            this.id113_Item = this.Reader.NameTable.Add("XmlSchemaComplexContentExtension");
            this.id103_memberTypes = this.Reader.NameTable.Add("memberTypes");
            this.id11_id = this.Reader.NameTable.Add("id");
            this.id7_finalDefault = this.Reader.NameTable.Add("finalDefault");
            this.id107_any = this.Reader.NameTable.Add("any");
            this.id99_XmlSchemaMaxExclusiveFacet = this.Reader.NameTable.Add("XmlSchemaMaxExclusiveFacet");
            this.id32_name = this.Reader.NameTable.Add("name");
            this.id109_XmlSchemaSequence = this.Reader.NameTable.Add("XmlSchemaSequence");
            this.id60_sequence = this.Reader.NameTable.Add("sequence");
            this.id69_XmlSchemaSimpleType = this.Reader.NameTable.Add("XmlSchemaSimpleType");
            this.id35_substitutionGroup = this.Reader.NameTable.Add("substitutionGroup");
            this.id98_XmlSchemaMinInclusiveFacet = this.Reader.NameTable.Add("XmlSchemaMinInclusiveFacet");
            this.id100_XmlSchemaSimpleTypeList = this.Reader.NameTable.Add("XmlSchemaSimpleTypeList");
            this.id28_default = this.Reader.NameTable.Add("default");
            this.id112_extension = this.Reader.NameTable.Add("extension");
            this.id59_complexContent = this.Reader.NameTable.Add("complexContent");
            this.id10_version = this.Reader.NameTable.Add("version");
            this.id12_include = this.Reader.NameTable.Add("include");
            this.id21_simpleType = this.Reader.NameTable.Add("simpleType");
            this.id78_minExclusive = this.Reader.NameTable.Add("minExclusive");
            this.id81_pattern = this.Reader.NameTable.Add("pattern");
            this.id108_XmlSchemaGroupRef = this.Reader.NameTable.Add("XmlSchemaGroupRef");
            this.id82_enumeration = this.Reader.NameTable.Add("enumeration");
            this.id101_itemType = this.Reader.NameTable.Add("itemType");
            this.id102_XmlSchemaSimpleTypeUnion = this.Reader.NameTable.Add("XmlSchemaSimpleTypeUnion");
            this.id46_XmlSchemaAnnotation = this.Reader.NameTable.Add("XmlSchemaAnnotation");
            this.id15_notation = this.Reader.NameTable.Add("notation");
            this.id71_list = this.Reader.NameTable.Add("list");
            this.id26_abstract = this.Reader.NameTable.Add("abstract");
            this.id90_XmlSchemaWhiteSpaceFacet = this.Reader.NameTable.Add("XmlSchemaWhiteSpaceFacet");
            this.id33_nillable = this.Reader.NameTable.Add("nillable");
            this.id97_XmlSchemaMaxInclusiveFacet = this.Reader.NameTable.Add("XmlSchemaMaxInclusiveFacet");
            this.id42_selector = this.Reader.NameTable.Add("selector");
            this.id30_fixed = this.Reader.NameTable.Add("fixed");
            this.id44_XmlSchemaXPath = this.Reader.NameTable.Add("XmlSchemaXPath");
            this.id105_XmlSchemaAll = this.Reader.NameTable.Add("XmlSchemaAll");
            this.id43_field = this.Reader.NameTable.Add("field");
            this.id106_XmlSchemaChoice = this.Reader.NameTable.Add("XmlSchemaChoice");
            this.id110_XmlSchemaAny = this.Reader.NameTable.Add("XmlSchemaAny");
            this.id119_XmlSchemaGroup = this.Reader.NameTable.Add("XmlSchemaGroup");
            this.id22_element = this.Reader.NameTable.Add("element");
            this.id116_Item = this.Reader.NameTable.Add("XmlSchemaSimpleContentExtension");
            this.id56_XmlSchemaComplexType = this.Reader.NameTable.Add("XmlSchemaComplexType");
            this.id17_annotation = this.Reader.NameTable.Add("annotation");
            this.id31_form = this.Reader.NameTable.Add("form");
            this.id8_elementFormDefault = this.Reader.NameTable.Add("elementFormDefault");
            this.id85_totalDigits = this.Reader.NameTable.Add("totalDigits");
            this.id83_length = this.Reader.NameTable.Add("length");
            this.id29_final = this.Reader.NameTable.Add("final");
            this.id75_maxExclusive = this.Reader.NameTable.Add("maxExclusive");
            this.id2_Item = this.Reader.NameTable.Add("http://www.w3.org/2001/XMLSchema");
            this.id48_appinfo = this.Reader.NameTable.Add("appinfo");
            this.id25_maxOccurs = this.Reader.NameTable.Add("maxOccurs");
            this.id57_mixed = this.Reader.NameTable.Add("mixed");
            this.id94_XmlSchemaMaxLengthFacet = this.Reader.NameTable.Add("XmlSchemaMaxLengthFacet");
            this.id84_whiteSpace = this.Reader.NameTable.Add("whiteSpace");
            this.id16_group = this.Reader.NameTable.Add("group");
            this.id79_minLength = this.Reader.NameTable.Add("minLength");
            this.id86_fractionDigits = this.Reader.NameTable.Add("fractionDigits");
            this.id124_schemaLocation = this.Reader.NameTable.Add("schemaLocation");
            this.id13_redefine = this.Reader.NameTable.Add("redefine");
            this.id88_value = this.Reader.NameTable.Add("value");
            this.id50_source = this.Reader.NameTable.Add("source");
            this.id76_minInclusive = this.Reader.NameTable.Add("minInclusive");
            this.id121_public = this.Reader.NameTable.Add("public");
            this.id39_keyref = this.Reader.NameTable.Add("keyref");
            this.id20_complexType = this.Reader.NameTable.Add("complexType");
            this.id122_system = this.Reader.NameTable.Add("system");
            this.id37_unique = this.Reader.NameTable.Add("unique");
            this.id61_choice = this.Reader.NameTable.Add("choice");
            this.id53_Item = this.Reader.NameTable.Add("http://www.w3.org/XML/1998/namespace");
            this.id125_XmlSchemaRedefine = this.Reader.NameTable.Add("XmlSchemaRedefine");
            this.id68_use = this.Reader.NameTable.Add("use");
            this.id93_XmlSchemaPatternFacet = this.Reader.NameTable.Add("XmlSchemaPatternFacet");
            this.id24_minOccurs = this.Reader.NameTable.Add("minOccurs");
            this.id55_XmlSchemaUnique = this.Reader.NameTable.Add("XmlSchemaUnique");
            this.id118_XmlSchemaAttributeGroup = this.Reader.NameTable.Add("XmlSchemaAttributeGroup");
            this.id27_block = this.Reader.NameTable.Add("block");
            this.id72_restriction = this.Reader.NameTable.Add("restriction");
            this.id120_XmlSchemaNotation = this.Reader.NameTable.Add("XmlSchemaNotation");
            this.id77_maxInclusive = this.Reader.NameTable.Add("maxInclusive");
            this.id104_XmlSchemaAttributeGroupRef = this.Reader.NameTable.Add("XmlSchemaAttributeGroupRef");
            this.id5_Item = this.Reader.NameTable.Add("");
            this.id89_XmlSchemaTotalDigitsFacet = this.Reader.NameTable.Add("XmlSchemaTotalDigitsFacet");
            this.id45_xpath = this.Reader.NameTable.Add("xpath");
            this.id111_XmlSchemaComplexContent = this.Reader.NameTable.Add("XmlSchemaComplexContent");
            this.id92_XmlSchemaEnumerationFacet = this.Reader.NameTable.Add("XmlSchemaEnumerationFacet");
            this.id66_processContents = this.Reader.NameTable.Add("processContents");
            this.id63_anyAttribute = this.Reader.NameTable.Add("anyAttribute");
            this.id6_blockDefault = this.Reader.NameTable.Add("blockDefault");
            this.id123_XmlSchemaImport = this.Reader.NameTable.Add("XmlSchemaImport");
            this.id96_XmlSchemaMinExclusiveFacet = this.Reader.NameTable.Add("XmlSchemaMinExclusiveFacet");
            this.id95_XmlSchemaMinLengthFacet = this.Reader.NameTable.Add("XmlSchemaMinLengthFacet");
            this.id1_schema = this.Reader.NameTable.Add("schema");
            this.id49_XmlSchemaAppInfo = this.Reader.NameTable.Add("XmlSchemaAppInfo");
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "unknown")]
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        /// <remarks/>
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderXmlSchema();
        }
        
        /// <remarks/>
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterXmlSchema();
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "unknown")]
    public sealed class XmlSchemaSerializer : XmlSerializer1 {
        
        /// <remarks/>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement("schema", "http://www.w3.org/2001/XMLSchema");
        }
        
        /// <remarks/>
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterXmlSchema)(writer)).Write64_schema(objectToSerialize);
        }
        
        /// <remarks/>
        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderXmlSchema)(reader)).Read64_schema();
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "unknown")]
    public class XmlSerializerContract : System.Xml.Serialization.XmlSerializerImplementation {
        
        private System.Collections.Hashtable readMethods;
        
        private System.Collections.Hashtable writeMethods;
        
        private System.Collections.Hashtable typedSerializers;
        
        /// <remarks/>
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderXmlSchema();
            }
        }
        
        /// <remarks/>
        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterXmlSchema();
            }
        }
        
        /// <remarks/>
        public override System.Collections.Hashtable ReadMethods {
            get {
                if ((this.readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp["System.Xml.Schema.XmlSchema:http://www.w3.org/2001/XMLSchema:schema:True:"] = "Read64_schema";
                    if ((this.readMethods == null)) {
                        this.readMethods = _tmp;
                    }
                }
                return this.readMethods;
            }
        }
        
        /// <remarks/>
        public override System.Collections.Hashtable WriteMethods {
            get {
                if ((this.writeMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp["System.Xml.Schema.XmlSchema:http://www.w3.org/2001/XMLSchema:schema:True:"] = "Write64_schema";
                    if ((this.writeMethods == null)) {
                        this.writeMethods = _tmp;
                    }
                }
                return this.writeMethods;
            }
        }
        
        /// <remarks/>
        public override System.Collections.Hashtable TypedSerializers {
            get {
                if ((this.typedSerializers == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp.Add("System.Xml.Schema.XmlSchema:http://www.w3.org/2001/XMLSchema:schema:True:", new XmlSchemaSerializer());
                    if ((this.typedSerializers == null)) {
                        this.typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }
        
        /// <remarks/>
        public override System.Boolean CanSerialize(System.Type type) {
            if ((type == typeof(System.Xml.Schema.XmlSchema))) {
                return true;
            }
            return false;
        }
        
        /// <remarks/>
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(System.Xml.Schema.XmlSchema))) {
                return new XmlSchemaSerializer();
            }
            return null;
        }
    }
}
