#pragma warning disable 1591

namespace IxbeLix.Common.Utilities {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "unknown")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public partial class XmlSerializationReaderXmlSchema : System.Xml.Serialization.XmlSerializationReader {
        
        private System.Collections.Hashtable _XmlSchemaDerivationMethodValues;
        
        private string id47_documentation;
        
        private string id9_targetNamespace;
        
        private string id117_Item;
        
        private string id52_lang;
        
        private string id34_ref;
        
        private string id70_union;
        
        private string id114_Item;
        
        private string id40_XmlSchemaKeyref;
        
        private string id73_XmlSchemaSimpleTypeRestriction;
        
        private string id14_import;
        
        private string id62_all;
        
        private string id115_XmlSchemaSimpleContent;
        
        private string id126_XmlSchemaInclude;
        
        private string id65_namespace;
        
        private string id41_refer;
        
        private string id4_attributeFormDefault;
        
        private string id87_XmlSchemaFractionDigitsFacet;
        
        private string id19_attributeGroup;
        
        private string id51_XmlSchemaDocumentation;
        
        private string id80_maxLength;
        
        private string id36_type;
        
        private string id54_XmlSchemaKey;
        
        private string id91_XmlSchemaLengthFacet;
        
        private string id3_XmlSchema;
        
        private string id64_XmlSchemaAnyAttribute;
        
        private string id74_base;
        
        private string id58_simpleContent;
        
        private string id38_key;
        
        private string id18_attribute;
        
        private string id23_XmlSchemaElement;
        
        private string id67_XmlSchemaAttribute;
        
        private string id113_Item;
        
        private string id103_memberTypes;
        
        private string id11_id;
        
        private string id7_finalDefault;
        
        private string id107_any;
        
        private string id99_XmlSchemaMaxExclusiveFacet;
        
        private string id32_name;
        
        private string id109_XmlSchemaSequence;
        
        private string id60_sequence;
        
        private string id69_XmlSchemaSimpleType;
        
        private string id35_substitutionGroup;
        
        private string id98_XmlSchemaMinInclusiveFacet;
        
        private string id100_XmlSchemaSimpleTypeList;
        
        private string id28_default;
        
        private string id112_extension;
        
        private string id59_complexContent;
        
        private string id10_version;
        
        private string id12_include;
        
        private string id21_simpleType;
        
        private string id78_minExclusive;
        
        private string id81_pattern;
        
        private string id108_XmlSchemaGroupRef;
        
        private string id82_enumeration;
        
        private string id101_itemType;
        
        private string id102_XmlSchemaSimpleTypeUnion;
        
        private string id46_XmlSchemaAnnotation;
        
        private string id15_notation;
        
        private string id71_list;
        
        private string id26_abstract;
        
        private string id90_XmlSchemaWhiteSpaceFacet;
        
        private string id33_nillable;
        
        private string id97_XmlSchemaMaxInclusiveFacet;
        
        private string id42_selector;
        
        private string id30_fixed;
        
        private string id44_XmlSchemaXPath;
        
        private string id105_XmlSchemaAll;
        
        private string id43_field;
        
        private string id106_XmlSchemaChoice;
        
        private string id110_XmlSchemaAny;
        
        private string id119_XmlSchemaGroup;
        
        private string id22_element;
        
        private string id116_Item;
        
        private string id56_XmlSchemaComplexType;
        
        private string id17_annotation;
        
        private string id31_form;
        
        private string id8_elementFormDefault;
        
        private string id85_totalDigits;
        
        private string id83_length;
        
        private string id29_final;
        
        private string id75_maxExclusive;
        
        private string id2_Item;
        
        private string id48_appinfo;
        
        private string id25_maxOccurs;
        
        private string id57_mixed;
        
        private string id94_XmlSchemaMaxLengthFacet;
        
        private string id84_whiteSpace;
        
        private string id16_group;
        
        private string id79_minLength;
        
        private string id86_fractionDigits;
        
        private string id124_schemaLocation;
        
        private string id13_redefine;
        
        private string id88_value;
        
        private string id50_source;
        
        private string id76_minInclusive;
        
        private string id121_public;
        
        private string id39_keyref;
        
        private string id20_complexType;
        
        private string id122_system;
        
        private string id37_unique;
        
        private string id61_choice;
        
        private string id53_Item;
        
        private string id125_XmlSchemaRedefine;
        
        private string id68_use;
        
        private string id93_XmlSchemaPatternFacet;
        
        private string id24_minOccurs;
        
        private string id55_XmlSchemaUnique;
        
        private string id118_XmlSchemaAttributeGroup;
        
        private string id27_block;
        
        private string id72_restriction;
        
        private string id120_XmlSchemaNotation;
        
        private string id77_maxInclusive;
        
        private string id104_XmlSchemaAttributeGroupRef;
        
        private string id5_Item;
        
        private string id89_XmlSchemaTotalDigitsFacet;
        
        private string id45_xpath;
        
        private string id111_XmlSchemaComplexContent;
        
        private string id92_XmlSchemaEnumerationFacet;
        
        private string id66_processContents;
        
        private string id63_anyAttribute;
        
        private string id6_blockDefault;
        
        private string id123_XmlSchemaImport;
        
        private string id96_XmlSchemaMinExclusiveFacet;
        
        private string id95_XmlSchemaMinLengthFacet;
        
        private string id1_schema;
        
        private string id49_XmlSchemaAppInfo;

        public object Read64_schema() {
            object o = null;
            Reader.MoveToContent();
            if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                if ((object)((object)Reader.LocalName) == (object)(this.id1_schema) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                    o = this.Read63_XmlSchema(true, true);
                }
                else {
                    throw this.CreateUnknownNodeException();
                }
            }
            else {
                this.UnknownNode(null, @"http://www.w3.org/2001/XMLSchema:schema");
            }
            return ((object)(o));
        }
        
        private System.Xml.Schema.XmlSchema Read63_XmlSchema(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType) {
                if (((System.Xml.XmlQualifiedName)xsiType) == null) {;
                }
                else if (((object)((System.Xml.XmlQualifiedName)xsiType).Name) != (object)(this.id3_XmlSchema) || ((object)((System.Xml.XmlQualifiedName)xsiType).Namespace) != (object)(this.id2_Item)) {
                    throw this.CreateUnknownTypeException(((System.Xml.XmlQualifiedName)(xsiType)));
                }
            }
            if ((isNull)) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchema o = new System.Xml.Schema.XmlSchema();
            System.Xml.Schema.XmlSchemaObjectCollection a_6_0 = o.Includes;
            System.Xml.Schema.XmlSchemaObjectCollection a_8_0 = o.Items;
            System.Xml.XmlAttribute[] a_0 = null;
            int a_0_0 = 0;
            bool[] paramsRead = new bool[11];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[1] && ((object)((object)Reader.LocalName) == (object)(this.id4_attributeFormDefault) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@AttributeFormDefault = this.Read3_XmlSchemaForm(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)((object)Reader.LocalName) == (object)(this.id6_blockDefault) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@BlockDefault = this.Read4_XmlSchemaDerivationMethod(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object)((object)Reader.LocalName) == (object)(this.id7_finalDefault) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@FinalDefault = this.Read4_XmlSchemaDerivationMethod(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object)((object)Reader.LocalName) == (object)(this.id8_elementFormDefault) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@ElementFormDefault = this.Read3_XmlSchemaForm(Reader.Value);
                    paramsRead[4] = true;
                }
                else if (!paramsRead[5] && ((object)((object)Reader.LocalName) == (object)(this.id9_targetNamespace) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@TargetNamespace = this.CollapseWhitespace(Reader.Value);
                    paramsRead[5] = true;
                }
                else if (!paramsRead[6] && ((object)((object)Reader.LocalName) == (object)(this.id10_version) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Version = this.CollapseWhitespace(Reader.Value);
                    paramsRead[6] = true;
                }
                else if (!paramsRead[9] && ((object)((object)Reader.LocalName) == (object)(this.id11_id) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Id = this.CollapseWhitespace(Reader.Value);
                    paramsRead[9] = true;
                }
                else if (IsXmlnsAttribute(Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.@Namespaces.Add(Reader.Name.Length == 5 ? "" : Reader.LocalName, Reader.Value);
                }
                else {
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(Document.ReadNode(Reader)));
                    ParseWsdlArrayType(attr);
                    a_0 = ((System.Xml.XmlAttribute[])(EnsureArrayIndex(a_0, a_0_0, typeof(System.Xml.XmlAttribute))));
                    a_0[a_0_0++] = attr;
                }
            }
            o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if ((object)((object)Reader.LocalName) == (object)(this.id12_include) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_6_0) != null) {
                            a_6_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read9_XmlSchemaInclude(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id13_redefine) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_6_0) != null) {
                            a_6_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read60_XmlSchemaRedefine(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id14_import) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_6_0) != null) {
                            a_6_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read61_XmlSchemaImport(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id15_notation) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_8_0) != null) {
                            a_8_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read62_XmlSchemaNotation(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id16_group) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_8_0) != null) {
                            a_8_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read58_XmlSchemaGroup(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id17_annotation) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_8_0) != null) {
                            a_8_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read8_XmlSchemaAnnotation(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id18_attribute) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_8_0) != null) {
                            a_8_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read40_XmlSchemaAttribute(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id19_attributeGroup) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_8_0) != null) {
                            a_8_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read59_XmlSchemaAttributeGroup(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id20_complexType) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_8_0) != null) {
                            a_8_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read50_XmlSchemaComplexType(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id21_simpleType) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_8_0) != null) {
                            a_8_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read35_XmlSchemaSimpleType(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id22_element) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_8_0) != null) {
                            a_8_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read56_XmlSchemaElement(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else {
                        UnknownNode((object)o, @"http://www.w3.org/2001/XMLSchema:include, http://www.w3.org/2001/XMLSchema:redefine, http://www.w3.org/2001/XMLSchema:import, http://www.w3.org/2001/XMLSchema:notation, http://www.w3.org/2001/XMLSchema:group, http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:complexType, http://www.w3.org/2001/XMLSchema:simpleType, http://www.w3.org/2001/XMLSchema:element");
                    }
                }
                else {
                    UnknownNode((object)o, @"http://www.w3.org/2001/XMLSchema:include, http://www.w3.org/2001/XMLSchema:redefine, http://www.w3.org/2001/XMLSchema:import, http://www.w3.org/2001/XMLSchema:notation, http://www.w3.org/2001/XMLSchema:group, http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:attribute, http://www.w3.org/2001/XMLSchema:attributeGroup, http://www.w3.org/2001/XMLSchema:complexType, http://www.w3.org/2001/XMLSchema:simpleType, http://www.w3.org/2001/XMLSchema:element");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
            ReadEndElement();
            return o;
        }
        
        private System.Xml.Schema.XmlSchemaElement Read56_XmlSchemaElement(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType) {
                if (((System.Xml.XmlQualifiedName)xsiType) == null) {;
                }
                else if (((object)((System.Xml.XmlQualifiedName)xsiType).Name) != (object)(this.id23_XmlSchemaElement) || ((object)((System.Xml.XmlQualifiedName)xsiType).Namespace) != (object)(this.id2_Item)) {
                    throw this.CreateUnknownTypeException(((System.Xml.XmlQualifiedName)(xsiType)));
                }
            }
            if ((isNull)) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaElement o = new System.Xml.Schema.XmlSchemaElement();
            System.Xml.XmlAttribute[] a_0 = null;
            int a_0_0 = 0;
            System.Xml.Schema.XmlSchemaObjectCollection a_1_0 = o.Constraints;
            bool[] paramsRead = new bool[19];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[1] && ((object)((object)Reader.LocalName) == (object)(this.id11_id) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Id = this.CollapseWhitespace(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[4] && ((object)((object)Reader.LocalName) == (object)(this.id24_minOccurs) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@MinOccursString = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!paramsRead[5] && ((object)((object)Reader.LocalName) == (object)(this.id25_maxOccurs) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@MaxOccursString = Reader.Value;
                    paramsRead[5] = true;
                }
                else if (!paramsRead[6] && ((object)((object)Reader.LocalName) == (object)(this.id26_abstract) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@IsAbstract = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[6] = true;
                }
                else if (!paramsRead[7] && ((object)((object)Reader.LocalName) == (object)(this.id27_block) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Block = this.Read4_XmlSchemaDerivationMethod(Reader.Value);
                    paramsRead[7] = true;
                }
                else if (!paramsRead[8] && ((object)((object)Reader.LocalName) == (object)(this.id28_default) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@DefaultValue = Reader.Value;
                    paramsRead[8] = true;
                }
                else if (!paramsRead[9] && ((object)((object)Reader.LocalName) == (object)(this.id29_final) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Final = this.Read4_XmlSchemaDerivationMethod(Reader.Value);
                    paramsRead[9] = true;
                }
                else if (!paramsRead[10] && ((object)((object)Reader.LocalName) == (object)(this.id30_fixed) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@FixedValue = Reader.Value;
                    paramsRead[10] = true;
                }
                else if (!paramsRead[11] && ((object)((object)Reader.LocalName) == (object)(this.id31_form) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Form = this.Read3_XmlSchemaForm(Reader.Value);
                    paramsRead[11] = true;
                }
                else if (!paramsRead[12] && ((object)((object)Reader.LocalName) == (object)(this.id32_name) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Name = Reader.Value;
                    paramsRead[12] = true;
                }
                else if (!paramsRead[13] && ((object)((object)Reader.LocalName) == (object)(this.id33_nillable) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@IsNillable = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[13] = true;
                }
                else if (!paramsRead[14] && ((object)((object)Reader.LocalName) == (object)(this.id34_ref) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@RefName = this.ToXmlQualifiedName(Reader.Value);
                    paramsRead[14] = true;
                }
                else if (!paramsRead[15] && ((object)((object)Reader.LocalName) == (object)(this.id35_substitutionGroup) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@SubstitutionGroup = this.ToXmlQualifiedName(Reader.Value);
                    paramsRead[15] = true;
                }
                else if (!paramsRead[16] && ((object)((object)Reader.LocalName) == (object)(this.id36_type) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@SchemaTypeName = this.ToXmlQualifiedName(Reader.Value);
                    paramsRead[16] = true;
                }
                else if (IsXmlnsAttribute(Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.@Namespaces.Add(Reader.Name.Length == 5 ? "" : Reader.LocalName, Reader.Value);
                }
                else {
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(Document.ReadNode(Reader)));
                    ParseWsdlArrayType(attr);
                    a_0 = ((System.Xml.XmlAttribute[])(EnsureArrayIndex(a_0, a_0_0, typeof(System.Xml.XmlAttribute))));
                    a_0[a_0_0++] = attr;
                }
            }
            o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations2 = 0;
            int readerCount2 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[2] && ((object)((object)Reader.LocalName) == (object)(this.id17_annotation) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.@Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[17] && ((object)((object)Reader.LocalName) == (object)(this.id21_simpleType) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.@SchemaType = ((System.Xml.Schema.XmlSchemaType)(this.Read35_XmlSchemaSimpleType(false, true)));
                        paramsRead[17] = true;
                    }
                    else if (!paramsRead[17] && ((object)((object)Reader.LocalName) == (object)(this.id20_complexType) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.@SchemaType = ((System.Xml.Schema.XmlSchemaType)(this.Read50_XmlSchemaComplexType(false, true)));
                        paramsRead[17] = true;
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id37_unique) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_1_0) != null) {
                            a_1_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read53_XmlSchemaUnique(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id38_key) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_1_0) != null) {
                            a_1_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read54_XmlSchemaKey(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id39_keyref) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_1_0) != null) {
                            a_1_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read55_XmlSchemaKeyref(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else {
                        UnknownNode((object)o, @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleType, http://www.w3.org/2001/XMLSchema:complexType, http://www.w3.org/2001/XMLSchema:unique, http://www.w3.org/2001/XMLSchema:key, http://www.w3.org/2001/XMLSchema:keyref");
                    }
                }
                else {
                    UnknownNode((object)o, @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:simpleType, http://www.w3.org/2001/XMLSchema:complexType, http://www.w3.org/2001/XMLSchema:unique, http://www.w3.org/2001/XMLSchema:key, http://www.w3.org/2001/XMLSchema:keyref");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
            ReadEndElement();
            return o;
        }
        
        private System.Xml.Schema.XmlSchemaKeyref Read55_XmlSchemaKeyref(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType) {
                if (((System.Xml.XmlQualifiedName)xsiType) == null) {;
                }
                else if (((object)((System.Xml.XmlQualifiedName)xsiType).Name) != (object)(this.id40_XmlSchemaKeyref) || ((object)((System.Xml.XmlQualifiedName)xsiType).Namespace) != (object)(this.id2_Item)) {
                    throw this.CreateUnknownTypeException(((System.Xml.XmlQualifiedName)(xsiType)));
                }
            }
            if ((isNull)) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaKeyref o = new System.Xml.Schema.XmlSchemaKeyref();
            System.Xml.XmlAttribute[] a_0 = null;
            int a_0_0 = 0;
            System.Xml.Schema.XmlSchemaObjectCollection a_1_0 = o.Fields;
            bool[] paramsRead = new bool[8];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[1] && ((object)((object)Reader.LocalName) == (object)(this.id11_id) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Id = this.CollapseWhitespace(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[4] && ((object)((object)Reader.LocalName) == (object)(this.id32_name) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Name = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!paramsRead[7] && ((object)((object)Reader.LocalName) == (object)(this.id41_refer) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Refer = this.ToXmlQualifiedName(Reader.Value);
                    paramsRead[7] = true;
                }
                else if (IsXmlnsAttribute(Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.@Namespaces.Add(Reader.Name.Length == 5 ? "" : Reader.LocalName, Reader.Value);
                }
                else {
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(Document.ReadNode(Reader)));
                    ParseWsdlArrayType(attr);
                    a_0 = ((System.Xml.XmlAttribute[])(EnsureArrayIndex(a_0, a_0_0, typeof(System.Xml.XmlAttribute))));
                    a_0[a_0_0++] = attr;
                }
            }
            o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations3 = 0;
            int readerCount3 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[2] && ((object)((object)Reader.LocalName) == (object)(this.id17_annotation) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.@Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[5] && ((object)((object)Reader.LocalName) == (object)(this.id42_selector) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.@Selector = this.Read51_XmlSchemaXPath(false, true);
                        paramsRead[5] = true;
                    }
                    else if ((object)((object)Reader.LocalName) == (object)(this.id43_field) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        if (((object)a_1_0) != null) {
                            a_1_0.Add(((System.Xml.Schema.XmlSchemaObject)(this.Read51_XmlSchemaXPath(false, true))));
                        }
                        else Reader.Skip();
                    }
                    else {
                        UnknownNode((object)o, @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:selector, http://www.w3.org/2001/XMLSchema:field");
                    }
                }
                else {
                    UnknownNode((object)o, @"http://www.w3.org/2001/XMLSchema:annotation, http://www.w3.org/2001/XMLSchema:selector, http://www.w3.org/2001/XMLSchema:field");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations3, ref readerCount3);
            }
            o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
            ReadEndElement();
            return o;
        }
        
        private System.Xml.Schema.XmlSchemaXPath Read51_XmlSchemaXPath(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType) {
                if (((System.Xml.XmlQualifiedName)xsiType) == null) {;
                }
                else if (((object)((System.Xml.XmlQualifiedName)xsiType).Name) != (object)(this.id44_XmlSchemaXPath) || ((object)((System.Xml.XmlQualifiedName)xsiType).Namespace) != (object)(this.id2_Item)) {
                    throw this.CreateUnknownTypeException(((System.Xml.XmlQualifiedName)(xsiType)));
                }
            }
            if ((isNull)) {
                return null;
            }
            this.DecodeName = false;
            System.Xml.Schema.XmlSchemaXPath o = new System.Xml.Schema.XmlSchemaXPath();
            System.Xml.XmlAttribute[] a_0 = null;
            int a_0_0 = 0;
            bool[] paramsRead = new bool[5];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[1] && ((object)((object)Reader.LocalName) == (object)(this.id11_id) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@Id = this.CollapseWhitespace(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[4] && ((object)((object)Reader.LocalName) == (object)(this.id45_xpath) && (object)((object)Reader.NamespaceURI) == (object)(this.id5_Item))) {
                    o.@XPath = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (IsXmlnsAttribute(Reader.Name)) {
                    if (o.@Namespaces == null) {
                        o.@Namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                    }
                    o.@Namespaces.Add(Reader.Name.Length == 5 ? "" : Reader.LocalName, Reader.Value);
                }
                else {
                    System.Xml.XmlAttribute attr = ((System.Xml.XmlAttribute)(Document.ReadNode(Reader)));
                    ParseWsdlArrayType(attr);
                    a_0 = ((System.Xml.XmlAttribute[])(EnsureArrayIndex(a_0, a_0_0, typeof(System.Xml.XmlAttribute))));
                    a_0[a_0_0++] = attr;
                }
            }
            o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations4 = 0;
            int readerCount4 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[2] && ((object)((object)Reader.LocalName) == (object)(this.id17_annotation) && (object)((object)Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.@Annotation = this.Read8_XmlSchemaAnnotation(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode((object)o, @"http://www.w3.org/2001/XMLSchema:annotation");
                    }
                }
                else {
                    UnknownNode((object)o, @"http://www.w3.org/2001/XMLSchema:annotation");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations4, ref readerCount4);
            }
            o.@UnhandledAttributes = ((System.Xml.XmlAttribute[])(ShrinkArray(a_0, a_0_0, typeof(System.Xml.XmlAttribute), true)));
            ReadEndElement();
            return o;
        }
    }
}
