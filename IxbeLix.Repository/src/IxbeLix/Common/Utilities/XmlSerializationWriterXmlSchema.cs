#pragma warning disable 1591

namespace IxbeLix.Common.Utilities {
    using System;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "unknown")]
    public class XmlSerializationWriterXmlSchema : System.Xml.Serialization.XmlSerializationWriter {
        
        public void Write64_schema(object o) {
            this.WriteStartDocument();
            if ((o == null)) {
                this.WriteNullTagLiteral(@"schema", @"http://www.w3.org/2001/XMLSchema");
                return;
            }
            this.TopLevelElement();
            this.Write63_XmlSchema(@"schema", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchema)(o)), true, false);
        }
        
        private void Write63_XmlSchema(string n, string ns, global::System.Xml.Schema.XmlSchema o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchema)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchema", @"http://www.w3.org/2001/XMLSchema");
            }
            if ((global::System.Xml.Schema.XmlSchemaForm.None != o.AttributeFormDefault)) {
                this.WriteAttribute(@"attributeFormDefault", @"", this.Write3_XmlSchemaForm(((global::System.Xml.Schema.XmlSchemaForm)(o.AttributeFormDefault))));
            }
            if ((global::System.Xml.Schema.XmlSchemaDerivationMethod.None != o.BlockDefault)) {
                this.WriteAttribute(@"blockDefault", @"", this.Write4_XmlSchemaDerivationMethod(((global::System.Xml.Schema.XmlSchemaDerivationMethod)(o.BlockDefault))));
            }
            if ((global::System.Xml.Schema.XmlSchemaDerivationMethod.None != o.FinalDefault)) {
                this.WriteAttribute(@"finalDefault", @"", this.Write4_XmlSchemaDerivationMethod(((global::System.Xml.Schema.XmlSchemaDerivationMethod)(o.FinalDefault))));
            }
            if ((global::System.Xml.Schema.XmlSchemaForm.None != o.ElementFormDefault)) {
                this.WriteAttribute(@"elementFormDefault", @"", this.Write3_XmlSchemaForm(((global::System.Xml.Schema.XmlSchemaForm)(o.ElementFormDefault))));
            }
            this.WriteAttribute(@"targetNamespace", @"", o.@TargetNamespace);
            this.WriteAttribute(@"version", @"", o.@Version);
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Includes));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaImport)) {
                        this.Write61_XmlSchemaImport(@"import", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaImport)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaRedefine)) {
                        this.Write60_XmlSchemaRedefine(@"redefine", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaRedefine)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaInclude)) {
                        this.Write9_XmlSchemaInclude(@"include", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaInclude)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            global::System.Xml.Schema.XmlSchemaObjectCollection a3 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Items));
            if ((a3 != null)) {
                for (int ia = 0; (ia < a3.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a3[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaComplexType)) {
                        this.Write50_XmlSchemaComplexType(@"complexType", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaComplexType)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaSimpleType)) {
                        this.Write35_XmlSchemaSimpleType(@"simpleType", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSimpleType)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaElement)) {
                        this.Write56_XmlSchemaElement(@"element", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaElement)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaGroup)) {
                        this.Write58_XmlSchemaGroup(@"group", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaGroup)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaNotation)) {
                        this.Write62_XmlSchemaNotation(@"notation", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaNotation)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAttribute)) {
                        this.Write40_XmlSchemaAttribute(@"attribute", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttribute)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAttributeGroup)) {
                        this.Write59_XmlSchemaAttributeGroup(@"attributeGroup", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttributeGroup)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAnnotation)) {
                        this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAnnotation)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write8_XmlSchemaAnnotation(string n, string ns, global::System.Xml.Schema.XmlSchemaAnnotation o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaAnnotation)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaAnnotation", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Items));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaAppInfo)) {
                        this.Write7_XmlSchemaAppInfo(@"appinfo", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAppInfo)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaDocumentation)) {
                        this.Write6_XmlSchemaDocumentation(@"documentation", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaDocumentation)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write6_XmlSchemaDocumentation(string n, string ns, global::System.Xml.Schema.XmlSchemaDocumentation o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaDocumentation)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaDocumentation", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"source", @"", o.@Source);
            this.WriteAttribute(@"lang", @"http://www.w3.org/XML/1998/namespace", o.@Language);
            global::System.Xml.XmlNode[] a = ((global::System.Xml.XmlNode[])(o.Markup));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlNode e = ((global::System.Xml.XmlNode)(a[ia]));
                    if ((e is global::System.Xml.XmlElement)) {
                        global::System.Xml.XmlElement e0 = ((global::System.Xml.XmlElement)(e));
                        if (((e0 != null) 
                                    || (e0 == null))) {
                            this.WriteElementLiteral(((global::System.Xml.XmlNode)(e0)), "", null, false, true);
                        }
                        else {
                            throw this.CreateInvalidAnyTypeException(e0);
                        }
                    }
                    else if ((e != null)) {
                        e.WriteTo(this.Writer);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write7_XmlSchemaAppInfo(string n, string ns, global::System.Xml.Schema.XmlSchemaAppInfo o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaAppInfo)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaAppInfo", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"source", @"", o.@Source);
            global::System.Xml.XmlNode[] a = ((global::System.Xml.XmlNode[])(o.Markup));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlNode e = ((global::System.Xml.XmlNode)(a[ia]));
                    if ((e is global::System.Xml.XmlElement)) {
                        global::System.Xml.XmlElement e0 = ((global::System.Xml.XmlElement)(e));
                        if (((e0 != null) 
                                    || (e0 == null))) {
                            this.WriteElementLiteral(((global::System.Xml.XmlNode)(e0)), "", null, false, true);
                        }
                        else {
                            throw this.CreateInvalidAnyTypeException(e0);
                        }
                    }
                    else if ((e != null)) {
                        e.WriteTo(this.Writer);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write59_XmlSchemaAttributeGroup(string n, string ns, global::System.Xml.Schema.XmlSchemaAttributeGroup o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaAttributeGroup)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaAttributeGroup", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"name", @"", o.@Name);
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Attributes));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaAttribute)) {
                        this.Write40_XmlSchemaAttribute(@"attribute", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttribute)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAttributeGroupRef)) {
                        this.Write38_XmlSchemaAttributeGroupRef(@"attributeGroup", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttributeGroupRef)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.Write41_XmlSchemaAnyAttribute(@"anyAttribute", @"http://www.w3.org/2001/XMLSchema", o.@AnyAttribute, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write41_XmlSchemaAnyAttribute(string n, string ns, global::System.Xml.Schema.XmlSchemaAnyAttribute o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaAnyAttribute)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaAnyAttribute", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"namespace", @"", o.@Namespace);
            if ((global::System.Xml.Schema.XmlSchemaContentProcessing.None != o.ProcessContents)) {
                this.WriteAttribute(@"processContents", @"", this.Write14_XmlSchemaContentProcessing(((global::System.Xml.Schema.XmlSchemaContentProcessing)(o.ProcessContents))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private string Write14_XmlSchemaContentProcessing(global::System.Xml.Schema.XmlSchemaContentProcessing v) {
            string s = null;
            switch (v) {
                case global::System.Xml.Schema.XmlSchemaContentProcessing.Skip: s = @"skip"; break;
                case global::System.Xml.Schema.XmlSchemaContentProcessing.Lax: s = @"lax"; break;
                case global::System.Xml.Schema.XmlSchemaContentProcessing.Strict: s = @"strict"; break;
                default: throw this.CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "System.Xml.Schema.XmlSchemaContentProcessing");
            }
            return s;
        }
        
        private void Write38_XmlSchemaAttributeGroupRef(string n, string ns, global::System.Xml.Schema.XmlSchemaAttributeGroupRef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaAttributeGroupRef)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaAttributeGroupRef", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"ref", @"", this.FromXmlQualifiedName(o.@RefName));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write40_XmlSchemaAttribute(string n, string ns, global::System.Xml.Schema.XmlSchemaAttribute o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaAttribute)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaAttribute", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"default", @"", o.@DefaultValue);
            this.WriteAttribute(@"fixed", @"", o.@FixedValue);
            if ((global::System.Xml.Schema.XmlSchemaForm.None != o.Form)) {
                this.WriteAttribute(@"form", @"", this.Write3_XmlSchemaForm(((global::System.Xml.Schema.XmlSchemaForm)(o.Form))));
            }
            this.WriteAttribute(@"name", @"", o.@Name);
            this.WriteAttribute(@"ref", @"", this.FromXmlQualifiedName(o.@RefName));
            this.WriteAttribute(@"type", @"", this.FromXmlQualifiedName(o.@SchemaTypeName));
            if ((global::System.Xml.Schema.XmlSchemaUse.None != o.Use)) {
                this.WriteAttribute(@"use", @"", this.Write39_XmlSchemaUse(((global::System.Xml.Schema.XmlSchemaUse)(o.Use))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.Write35_XmlSchemaSimpleType(@"simpleType", @"http://www.w3.org/2001/XMLSchema", o.@SchemaType, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write35_XmlSchemaSimpleType(string n, string ns, global::System.Xml.Schema.XmlSchemaSimpleType o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaSimpleType)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaSimpleType", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"name", @"", o.@Name);
            if ((global::System.Xml.Schema.XmlSchemaDerivationMethod.None != o.Final)) {
                this.WriteAttribute(@"final", @"", this.Write4_XmlSchemaDerivationMethod(((global::System.Xml.Schema.XmlSchemaDerivationMethod)(o.Final))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            if ((o.Content is global::System.Xml.Schema.XmlSchemaSimpleTypeRestriction)) {
                this.Write34_XmlSchemaSimpleTypeRestriction(@"restriction", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSimpleTypeRestriction)(o.Content)), false, false);
            }
            else if ((o.Content is global::System.Xml.Schema.XmlSchemaSimpleTypeList)) {
                this.Write19_XmlSchemaSimpleTypeList(@"list", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSimpleTypeList)(o.Content)), false, false);
            }
            else if ((o.Content is global::System.Xml.Schema.XmlSchemaSimpleTypeUnion)) {
                this.Write18_XmlSchemaSimpleTypeUnion(@"union", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSimpleTypeUnion)(o.Content)), false, false);
            }
            else if ((o.Content != null)) {
                throw this.CreateUnknownTypeException(o.Content);
            }
            this.WriteEndElement(o);
        }
        
        private void Write18_XmlSchemaSimpleTypeUnion(string n, string ns, global::System.Xml.Schema.XmlSchemaSimpleTypeUnion o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaSimpleTypeUnion)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaSimpleTypeUnion", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            global::System.Xml.XmlQualifiedName[] a0 = ((global::System.Xml.XmlQualifiedName[])(o.MemberTypes));
            if ((a0 != null)) {
                global::System.Text.StringBuilder b = new global::System.Text.StringBuilder();
                for (int ia = 0; (ia < a0.Length); ia++) {
                    global::System.Xml.XmlQualifiedName qname = a0[ia];
                    if ((ia != 0)) {
                        b.Append(" ");
                    }
                    b.Append(this.FromXmlQualifiedName(qname));
                }
                if ((b.Length != 0)) {
                    this.WriteAttribute("memberTypes", "", b.ToString());
                }
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a1 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.BaseTypes));
            if ((a1 != null)) {
                for (int ia = 0; (ia < a1.Count); ia++) {
                    this.Write35_XmlSchemaSimpleType(@"simpleType", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSimpleType)(a1[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write19_XmlSchemaSimpleTypeList(string n, string ns, global::System.Xml.Schema.XmlSchemaSimpleTypeList o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaSimpleTypeList)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaSimpleTypeList", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"itemType", @"", this.FromXmlQualifiedName(o.@ItemTypeName));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.Write35_XmlSchemaSimpleType(@"simpleType", @"http://www.w3.org/2001/XMLSchema", o.@ItemType, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write34_XmlSchemaSimpleTypeRestriction(string n, string ns, global::System.Xml.Schema.XmlSchemaSimpleTypeRestriction o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaSimpleTypeRestriction)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaSimpleTypeRestriction", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"base", @"", this.FromXmlQualifiedName(o.@BaseTypeName));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.Write35_XmlSchemaSimpleType(@"simpleType", @"http://www.w3.org/2001/XMLSchema", o.@BaseType, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Facets));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaLengthFacet)) {
                        this.Write30_XmlSchemaLengthFacet(@"length", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaLengthFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMaxLengthFacet)) {
                        this.Write27_XmlSchemaMaxLengthFacet(@"maxLength", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMaxLengthFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaFractionDigitsFacet)) {
                        this.Write33_XmlSchemaFractionDigitsFacet(@"fractionDigits", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaFractionDigitsFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaTotalDigitsFacet)) {
                        this.Write32_XmlSchemaTotalDigitsFacet(@"totalDigits", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaTotalDigitsFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMinLengthFacet)) {
                        this.Write26_XmlSchemaMinLengthFacet(@"minLength", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMinLengthFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaWhiteSpaceFacet)) {
                        this.Write31_XmlSchemaWhiteSpaceFacet(@"whiteSpace", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaWhiteSpaceFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMinInclusiveFacet)) {
                        this.Write22_XmlSchemaMinInclusiveFacet(@"minInclusive", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMinInclusiveFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMaxExclusiveFacet)) {
                        this.Write21_XmlSchemaMaxExclusiveFacet(@"maxExclusive", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMaxExclusiveFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMaxInclusiveFacet)) {
                        this.Write23_XmlSchemaMaxInclusiveFacet(@"maxInclusive", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMaxInclusiveFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMinExclusiveFacet)) {
                        this.Write24_XmlSchemaMinExclusiveFacet(@"minExclusive", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMinExclusiveFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaPatternFacet)) {
                        this.Write28_XmlSchemaPatternFacet(@"pattern", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaPatternFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaEnumerationFacet)) {
                        this.Write29_XmlSchemaEnumerationFacet(@"enumeration", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaEnumerationFacet)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write29_XmlSchemaEnumerationFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaEnumerationFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaEnumerationFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaEnumerationFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write28_XmlSchemaPatternFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaPatternFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaPatternFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaPatternFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write24_XmlSchemaMinExclusiveFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaMinExclusiveFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaMinExclusiveFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaMinExclusiveFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write23_XmlSchemaMaxInclusiveFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaMaxInclusiveFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaMaxInclusiveFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaMaxInclusiveFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write21_XmlSchemaMaxExclusiveFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaMaxExclusiveFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaMaxExclusiveFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaMaxExclusiveFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write22_XmlSchemaMinInclusiveFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaMinInclusiveFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaMinInclusiveFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaMinInclusiveFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write31_XmlSchemaWhiteSpaceFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaWhiteSpaceFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaWhiteSpaceFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaWhiteSpaceFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write26_XmlSchemaMinLengthFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaMinLengthFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaMinLengthFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaMinLengthFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write32_XmlSchemaTotalDigitsFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaTotalDigitsFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaTotalDigitsFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaTotalDigitsFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write33_XmlSchemaFractionDigitsFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaFractionDigitsFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaFractionDigitsFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaFractionDigitsFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write27_XmlSchemaMaxLengthFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaMaxLengthFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaMaxLengthFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaMaxLengthFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write30_XmlSchemaLengthFacet(string n, string ns, global::System.Xml.Schema.XmlSchemaLengthFacet o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaLengthFacet)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaLengthFacet", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"value", @"", o.@Value);
            if ((o.IsFixed == true)) {
                this.WriteAttribute(@"fixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsFixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private string Write4_XmlSchemaDerivationMethod(global::System.Xml.Schema.XmlSchemaDerivationMethod v) {
            string s = null;
            switch (v) {
                case global::System.Xml.Schema.XmlSchemaDerivationMethod.Empty: s = @""; break;
                case global::System.Xml.Schema.XmlSchemaDerivationMethod.Substitution: s = @"substitution"; break;
                case global::System.Xml.Schema.XmlSchemaDerivationMethod.Extension: s = @"extension"; break;
                case global::System.Xml.Schema.XmlSchemaDerivationMethod.Restriction: s = @"restriction"; break;
                case global::System.Xml.Schema.XmlSchemaDerivationMethod.List: s = @"list"; break;
                case global::System.Xml.Schema.XmlSchemaDerivationMethod.Union: s = @"union"; break;
                case global::System.Xml.Schema.XmlSchemaDerivationMethod.All: s = @"#all"; break;
                default:
                s = global::System.Xml.Serialization.XmlSerializationWriter.FromEnum(((long)(v)), new string[] {
                            "",
                            "substitution",
                            "extension",
                            "restriction",
                            "list",
                            "union",
                            "#all"}, new long[] {
                            0,
                            1,
                            2,
                            4,
                            8,
                            16,
                            255}, "System.Xml.Schema.XmlSchemaDerivationMethod");
                break;
            }
            return s;
        }
        
        private string Write39_XmlSchemaUse(global::System.Xml.Schema.XmlSchemaUse v) {
            string s = null;
            switch (v) {
                case global::System.Xml.Schema.XmlSchemaUse.Optional: s = @"optional"; break;
                case global::System.Xml.Schema.XmlSchemaUse.Prohibited: s = @"prohibited"; break;
                case global::System.Xml.Schema.XmlSchemaUse.Required: s = @"required"; break;
                default: throw this.CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "System.Xml.Schema.XmlSchemaUse");
            }
            return s;
        }
        
        private string Write3_XmlSchemaForm(global::System.Xml.Schema.XmlSchemaForm v) {
            string s = null;
            switch (v) {
                case global::System.Xml.Schema.XmlSchemaForm.Qualified: s = @"qualified"; break;
                case global::System.Xml.Schema.XmlSchemaForm.Unqualified: s = @"unqualified"; break;
                default: throw this.CreateInvalidEnumValueException(((long)(v)).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "System.Xml.Schema.XmlSchemaForm");
            }
            return s;
        }
        
        private void Write62_XmlSchemaNotation(string n, string ns, global::System.Xml.Schema.XmlSchemaNotation o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaNotation)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaNotation", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"name", @"", o.@Name);
            this.WriteAttribute(@"public", @"", o.@Public);
            this.WriteAttribute(@"system", @"", o.@System);
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write58_XmlSchemaGroup(string n, string ns, global::System.Xml.Schema.XmlSchemaGroup o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaGroup)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaGroup", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"name", @"", o.@Name);
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            if ((o.Particle is global::System.Xml.Schema.XmlSchemaAll)) {
                this.Write45_XmlSchemaAll(@"all", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAll)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaChoice)) {
                this.Write46_XmlSchemaChoice(@"choice", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaChoice)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaSequence)) {
                this.Write57_XmlSchemaSequence(@"sequence", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSequence)(o.Particle)), false, false);
            }
            else if ((o.Particle != null)) {
                throw this.CreateUnknownTypeException(o.Particle);
            }
            this.WriteEndElement(o);
        }
        
        private void Write57_XmlSchemaSequence(string n, string ns, global::System.Xml.Schema.XmlSchemaSequence o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaSequence)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaSequence", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"minOccurs", @"", o.@MinOccursString);
            this.WriteAttribute(@"maxOccurs", @"", o.@MaxOccursString);
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Items));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaSequence)) {
                        this.Write57_XmlSchemaSequence(@"sequence", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSequence)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaChoice)) {
                        this.Write46_XmlSchemaChoice(@"choice", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaChoice)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaGroupRef)) {
                        this.Write13_XmlSchemaGroupRef(@"group", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaGroupRef)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaElement)) {
                        this.Write56_XmlSchemaElement(@"element", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaElement)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAny)) {
                        this.Write15_XmlSchemaAny(@"any", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAny)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write15_XmlSchemaAny(string n, string ns, global::System.Xml.Schema.XmlSchemaAny o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaAny)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaAny", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"minOccurs", @"", o.@MinOccursString);
            this.WriteAttribute(@"maxOccurs", @"", o.@MaxOccursString);
            this.WriteAttribute(@"namespace", @"", o.@Namespace);
            if ((global::System.Xml.Schema.XmlSchemaContentProcessing.None != o.ProcessContents)) {
                this.WriteAttribute(@"processContents", @"", this.Write14_XmlSchemaContentProcessing(((global::System.Xml.Schema.XmlSchemaContentProcessing)(o.ProcessContents))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write56_XmlSchemaElement(string n, string ns, global::System.Xml.Schema.XmlSchemaElement o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaElement)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaElement", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"minOccurs", @"", o.@MinOccursString);
            this.WriteAttribute(@"maxOccurs", @"", o.@MaxOccursString);
            if ((o.IsAbstract == true)) {
                this.WriteAttribute(@"abstract", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsAbstract))));
            }
            if ((global::System.Xml.Schema.XmlSchemaDerivationMethod.None != o.Block)) {
                this.WriteAttribute(@"block", @"", this.Write4_XmlSchemaDerivationMethod(((global::System.Xml.Schema.XmlSchemaDerivationMethod)(o.Block))));
            }
            this.WriteAttribute(@"default", @"", o.@DefaultValue);
            if ((global::System.Xml.Schema.XmlSchemaDerivationMethod.None != o.Final)) {
                this.WriteAttribute(@"final", @"", this.Write4_XmlSchemaDerivationMethod(((global::System.Xml.Schema.XmlSchemaDerivationMethod)(o.Final))));
            }
            this.WriteAttribute(@"fixed", @"", o.@FixedValue);
            if ((global::System.Xml.Schema.XmlSchemaForm.None != o.Form)) {
                this.WriteAttribute(@"form", @"", this.Write3_XmlSchemaForm(((global::System.Xml.Schema.XmlSchemaForm)(o.Form))));
            }
            if (((o.Name != null) 
                        && (o.Name.Length != 0))) {
                this.WriteAttribute(@"name", @"", o.@Name);
            }
            if ((o.IsNillable == true)) {
                this.WriteAttribute(@"nillable", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsNillable))));
            }
            this.WriteAttribute(@"ref", @"", this.FromXmlQualifiedName(o.@RefName));
            this.WriteAttribute(@"substitutionGroup", @"", this.FromXmlQualifiedName(o.@SubstitutionGroup));
            this.WriteAttribute(@"type", @"", this.FromXmlQualifiedName(o.@SchemaTypeName));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            if ((o.SchemaType is global::System.Xml.Schema.XmlSchemaComplexType)) {
                this.Write50_XmlSchemaComplexType(@"complexType", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaComplexType)(o.SchemaType)), false, false);
            }
            else if ((o.SchemaType is global::System.Xml.Schema.XmlSchemaSimpleType)) {
                this.Write35_XmlSchemaSimpleType(@"simpleType", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSimpleType)(o.SchemaType)), false, false);
            }
            else if ((o.SchemaType != null)) {
                throw this.CreateUnknownTypeException(o.SchemaType);
            }
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Constraints));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaKeyref)) {
                        this.Write55_XmlSchemaKeyref(@"keyref", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaKeyref)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaKey)) {
                        this.Write54_XmlSchemaKey(@"key", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaKey)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaUnique)) {
                        this.Write53_XmlSchemaUnique(@"unique", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaUnique)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write53_XmlSchemaUnique(string n, string ns, global::System.Xml.Schema.XmlSchemaUnique o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaUnique)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaUnique", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"name", @"", o.@Name);
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.Write51_XmlSchemaXPath(@"selector", @"http://www.w3.org/2001/XMLSchema", o.@Selector, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Fields));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    this.Write51_XmlSchemaXPath(@"field", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaXPath)(a0[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write51_XmlSchemaXPath(string n, string ns, global::System.Xml.Schema.XmlSchemaXPath o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaXPath)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaXPath", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            if (((o.XPath != null) 
                        && (o.XPath.Length != 0))) {
                this.WriteAttribute(@"xpath", @"", o.@XPath);
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write54_XmlSchemaKey(string n, string ns, global::System.Xml.Schema.XmlSchemaKey o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaKey)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaKey", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"name", @"", o.@Name);
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.Write51_XmlSchemaXPath(@"selector", @"http://www.w3.org/2001/XMLSchema", o.@Selector, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Fields));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    this.Write51_XmlSchemaXPath(@"field", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaXPath)(a0[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write55_XmlSchemaKeyref(string n, string ns, global::System.Xml.Schema.XmlSchemaKeyref o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaKeyref)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaKeyref", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"name", @"", o.@Name);
            this.WriteAttribute(@"refer", @"", this.FromXmlQualifiedName(o.@Refer));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.Write51_XmlSchemaXPath(@"selector", @"http://www.w3.org/2001/XMLSchema", o.@Selector, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Fields));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    this.Write51_XmlSchemaXPath(@"field", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaXPath)(a0[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write50_XmlSchemaComplexType(string n, string ns, global::System.Xml.Schema.XmlSchemaComplexType o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaComplexType)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaComplexType", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"name", @"", o.@Name);
            if ((global::System.Xml.Schema.XmlSchemaDerivationMethod.None != o.Final)) {
                this.WriteAttribute(@"final", @"", this.Write4_XmlSchemaDerivationMethod(((global::System.Xml.Schema.XmlSchemaDerivationMethod)(o.Final))));
            }
            if ((o.IsAbstract == true)) {
                this.WriteAttribute(@"abstract", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsAbstract))));
            }
            if ((global::System.Xml.Schema.XmlSchemaDerivationMethod.None != o.Block)) {
                this.WriteAttribute(@"block", @"", this.Write4_XmlSchemaDerivationMethod(((global::System.Xml.Schema.XmlSchemaDerivationMethod)(o.Block))));
            }
            if ((o.IsMixed == true)) {
                this.WriteAttribute(@"mixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsMixed))));
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            if ((o.ContentModel is global::System.Xml.Schema.XmlSchemaComplexContent)) {
                this.Write49_XmlSchemaComplexContent(@"complexContent", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaComplexContent)(o.ContentModel)), false, false);
            }
            else if ((o.ContentModel is global::System.Xml.Schema.XmlSchemaSimpleContent)) {
                this.Write44_XmlSchemaSimpleContent(@"simpleContent", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSimpleContent)(o.ContentModel)), false, false);
            }
            else if ((o.ContentModel != null)) {
                throw this.CreateUnknownTypeException(o.ContentModel);
            }
            if ((o.Particle is global::System.Xml.Schema.XmlSchemaChoice)) {
                this.Write46_XmlSchemaChoice(@"choice", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaChoice)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaAll)) {
                this.Write45_XmlSchemaAll(@"all", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAll)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaSequence)) {
                this.Write57_XmlSchemaSequence(@"sequence", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSequence)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaGroupRef)) {
                this.Write13_XmlSchemaGroupRef(@"group", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaGroupRef)(o.Particle)), false, false);
            }
            else if ((o.Particle != null)) {
                throw this.CreateUnknownTypeException(o.Particle);
            }
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Attributes));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaAttribute)) {
                        this.Write40_XmlSchemaAttribute(@"attribute", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttribute)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAttributeGroupRef)) {
                        this.Write38_XmlSchemaAttributeGroupRef(@"attributeGroup", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttributeGroupRef)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.Write41_XmlSchemaAnyAttribute(@"anyAttribute", @"http://www.w3.org/2001/XMLSchema", o.@AnyAttribute, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write13_XmlSchemaGroupRef(string n, string ns, global::System.Xml.Schema.XmlSchemaGroupRef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaGroupRef)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaGroupRef", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"minOccurs", @"", o.@MinOccursString);
            this.WriteAttribute(@"maxOccurs", @"", o.@MaxOccursString);
            this.WriteAttribute(@"ref", @"", this.FromXmlQualifiedName(o.@RefName));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write45_XmlSchemaAll(string n, string ns, global::System.Xml.Schema.XmlSchemaAll o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaAll)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaAll", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"minOccurs", @"", o.@MinOccursString);
            this.WriteAttribute(@"maxOccurs", @"", o.@MaxOccursString);
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Items));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    this.Write56_XmlSchemaElement(@"element", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaElement)(a0[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write46_XmlSchemaChoice(string n, string ns, global::System.Xml.Schema.XmlSchemaChoice o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaChoice)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaChoice", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"minOccurs", @"", o.@MinOccursString);
            this.WriteAttribute(@"maxOccurs", @"", o.@MaxOccursString);
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Items));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaSequence)) {
                        this.Write57_XmlSchemaSequence(@"sequence", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSequence)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaChoice)) {
                        this.Write46_XmlSchemaChoice(@"choice", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaChoice)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaGroupRef)) {
                        this.Write13_XmlSchemaGroupRef(@"group", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaGroupRef)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaElement)) {
                        this.Write56_XmlSchemaElement(@"element", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaElement)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAny)) {
                        this.Write15_XmlSchemaAny(@"any", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAny)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write44_XmlSchemaSimpleContent(string n, string ns, global::System.Xml.Schema.XmlSchemaSimpleContent o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaSimpleContent)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaSimpleContent", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            if ((o.Content is global::System.Xml.Schema.XmlSchemaSimpleContentExtension)) {
                this.Write43_Item(@"extension", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSimpleContentExtension)(o.Content)), false, false);
            }
            else if ((o.Content is global::System.Xml.Schema.XmlSchemaSimpleContentRestriction)) {
                this.Write42_Item(@"restriction", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSimpleContentRestriction)(o.Content)), false, false);
            }
            else if ((o.Content != null)) {
                throw this.CreateUnknownTypeException(o.Content);
            }
            this.WriteEndElement(o);
        }
        
        private void Write42_Item(string n, string ns, global::System.Xml.Schema.XmlSchemaSimpleContentRestriction o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaSimpleContentRestriction)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaSimpleContentRestriction", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"base", @"", this.FromXmlQualifiedName(o.@BaseTypeName));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.Write35_XmlSchemaSimpleType(@"simpleType", @"http://www.w3.org/2001/XMLSchema", o.@BaseType, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Facets));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaMaxLengthFacet)) {
                        this.Write27_XmlSchemaMaxLengthFacet(@"maxLength", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMaxLengthFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMinLengthFacet)) {
                        this.Write26_XmlSchemaMinLengthFacet(@"minLength", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMinLengthFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaFractionDigitsFacet)) {
                        this.Write33_XmlSchemaFractionDigitsFacet(@"fractionDigits", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaFractionDigitsFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaTotalDigitsFacet)) {
                        this.Write32_XmlSchemaTotalDigitsFacet(@"totalDigits", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaTotalDigitsFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaLengthFacet)) {
                        this.Write30_XmlSchemaLengthFacet(@"length", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaLengthFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaWhiteSpaceFacet)) {
                        this.Write31_XmlSchemaWhiteSpaceFacet(@"whiteSpace", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaWhiteSpaceFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaEnumerationFacet)) {
                        this.Write29_XmlSchemaEnumerationFacet(@"enumeration", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaEnumerationFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMinExclusiveFacet)) {
                        this.Write24_XmlSchemaMinExclusiveFacet(@"minExclusive", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMinExclusiveFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMinInclusiveFacet)) {
                        this.Write22_XmlSchemaMinInclusiveFacet(@"minInclusive", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMinInclusiveFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMaxInclusiveFacet)) {
                        this.Write23_XmlSchemaMaxInclusiveFacet(@"maxInclusive", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMaxInclusiveFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaPatternFacet)) {
                        this.Write28_XmlSchemaPatternFacet(@"pattern", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaPatternFacet)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaMaxExclusiveFacet)) {
                        this.Write21_XmlSchemaMaxExclusiveFacet(@"maxExclusive", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaMaxExclusiveFacet)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            global::System.Xml.Schema.XmlSchemaObjectCollection a1 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Attributes));
            if ((a1 != null)) {
                for (int ia = 0; (ia < a1.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a1[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaAttribute)) {
                        this.Write40_XmlSchemaAttribute(@"attribute", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttribute)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAttributeGroupRef)) {
                        this.Write38_XmlSchemaAttributeGroupRef(@"attributeGroup", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttributeGroupRef)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.Write41_XmlSchemaAnyAttribute(@"anyAttribute", @"http://www.w3.org/2001/XMLSchema", o.@AnyAttribute, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write43_Item(string n, string ns, global::System.Xml.Schema.XmlSchemaSimpleContentExtension o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaSimpleContentExtension)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaSimpleContentExtension", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"base", @"", this.FromXmlQualifiedName(o.@BaseTypeName));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Attributes));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaAttributeGroupRef)) {
                        this.Write38_XmlSchemaAttributeGroupRef(@"attributeGroup", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttributeGroupRef)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAttribute)) {
                        this.Write40_XmlSchemaAttribute(@"attribute", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttribute)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.Write41_XmlSchemaAnyAttribute(@"anyAttribute", @"http://www.w3.org/2001/XMLSchema", o.@AnyAttribute, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write49_XmlSchemaComplexContent(string n, string ns, global::System.Xml.Schema.XmlSchemaComplexContent o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaComplexContent)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaComplexContent", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"mixed", @"", global::System.Xml.XmlConvert.ToString(((bool)(o.IsMixed))));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            if ((o.Content is global::System.Xml.Schema.XmlSchemaComplexContentExtension)) {
                this.Write48_Item(@"extension", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaComplexContentExtension)(o.Content)), false, false);
            }
            else if ((o.Content is global::System.Xml.Schema.XmlSchemaComplexContentRestriction)) {
                this.Write47_Item(@"restriction", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaComplexContentRestriction)(o.Content)), false, false);
            }
            else if ((o.Content != null)) {
                throw this.CreateUnknownTypeException(o.Content);
            }
            this.WriteEndElement(o);
        }
        
        private void Write47_Item(string n, string ns, global::System.Xml.Schema.XmlSchemaComplexContentRestriction o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaComplexContentRestriction)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaComplexContentRestriction", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"base", @"", this.FromXmlQualifiedName(o.@BaseTypeName));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            if ((o.Particle is global::System.Xml.Schema.XmlSchemaChoice)) {
                this.Write46_XmlSchemaChoice(@"choice", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaChoice)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaSequence)) {
                this.Write57_XmlSchemaSequence(@"sequence", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSequence)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaAll)) {
                this.Write45_XmlSchemaAll(@"all", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAll)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaGroupRef)) {
                this.Write13_XmlSchemaGroupRef(@"group", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaGroupRef)(o.Particle)), false, false);
            }
            else if ((o.Particle != null)) {
                throw this.CreateUnknownTypeException(o.Particle);
            }
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Attributes));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaAttribute)) {
                        this.Write40_XmlSchemaAttribute(@"attribute", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttribute)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAttributeGroupRef)) {
                        this.Write38_XmlSchemaAttributeGroupRef(@"attributeGroup", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttributeGroupRef)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.Write41_XmlSchemaAnyAttribute(@"anyAttribute", @"http://www.w3.org/2001/XMLSchema", o.@AnyAttribute, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write48_Item(string n, string ns, global::System.Xml.Schema.XmlSchemaComplexContentExtension o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaComplexContentExtension)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaComplexContentExtension", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"base", @"", this.FromXmlQualifiedName(o.@BaseTypeName));
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            if ((o.Particle is global::System.Xml.Schema.XmlSchemaSequence)) {
                this.Write57_XmlSchemaSequence(@"sequence", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSequence)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaChoice)) {
                this.Write46_XmlSchemaChoice(@"choice", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaChoice)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaAll)) {
                this.Write45_XmlSchemaAll(@"all", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAll)(o.Particle)), false, false);
            }
            else if ((o.Particle is global::System.Xml.Schema.XmlSchemaGroupRef)) {
                this.Write13_XmlSchemaGroupRef(@"group", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaGroupRef)(o.Particle)), false, false);
            }
            else if ((o.Particle != null)) {
                throw this.CreateUnknownTypeException(o.Particle);
            }
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Attributes));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaAttribute)) {
                        this.Write40_XmlSchemaAttribute(@"attribute", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttribute)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAttributeGroupRef)) {
                        this.Write38_XmlSchemaAttributeGroupRef(@"attributeGroup", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttributeGroupRef)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.Write41_XmlSchemaAnyAttribute(@"anyAttribute", @"http://www.w3.org/2001/XMLSchema", o.@AnyAttribute, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write9_XmlSchemaInclude(string n, string ns, global::System.Xml.Schema.XmlSchemaInclude o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaInclude)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaInclude", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"schemaLocation", @"", o.@SchemaLocation);
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        private void Write60_XmlSchemaRedefine(string n, string ns, global::System.Xml.Schema.XmlSchemaRedefine o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaRedefine)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaRedefine", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"schemaLocation", @"", o.@SchemaLocation);
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            global::System.Xml.Schema.XmlSchemaObjectCollection a0 = ((global::System.Xml.Schema.XmlSchemaObjectCollection)(o.Items));
            if ((a0 != null)) {
                for (int ia = 0; (ia < a0.Count); ia++) {
                    global::System.Xml.Schema.XmlSchemaObject e = ((global::System.Xml.Schema.XmlSchemaObject)(a0[ia]));
                    if ((e is global::System.Xml.Schema.XmlSchemaComplexType)) {
                        this.Write50_XmlSchemaComplexType(@"complexType", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaComplexType)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaSimpleType)) {
                        this.Write35_XmlSchemaSimpleType(@"simpleType", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaSimpleType)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAttributeGroup)) {
                        this.Write59_XmlSchemaAttributeGroup(@"attributeGroup", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAttributeGroup)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaGroup)) {
                        this.Write58_XmlSchemaGroup(@"group", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaGroup)(e)), false, false);
                    }
                    else if ((e is global::System.Xml.Schema.XmlSchemaAnnotation)) {
                        this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", ((global::System.Xml.Schema.XmlSchemaAnnotation)(e)), false, false);
                    }
                    else if ((e != null)) {
                        throw this.CreateUnknownTypeException(e);
                    }
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write61_XmlSchemaImport(string n, string ns, global::System.Xml.Schema.XmlSchemaImport o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(global::System.Xml.Schema.XmlSchemaImport)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.EscapeName = false;
            this.WriteStartElement(n, ns, o, false, o.Namespaces);
            if ((needType == true)) {
                this.WriteXsiType(@"XmlSchemaImport", @"http://www.w3.org/2001/XMLSchema");
            }
            this.WriteAttribute(@"schemaLocation", @"", o.@SchemaLocation);
            this.WriteAttribute(@"id", @"", o.@Id);
            global::System.Xml.XmlAttribute[] a = ((global::System.Xml.XmlAttribute[])(o.UnhandledAttributes));
            if ((a != null)) {
                for (int ia = 0; (ia < a.Length); ia++) {
                    global::System.Xml.XmlAttribute attr = a[ia];
                    this.WriteXmlAttribute(((global::System.Xml.XmlNode)(attr)), o);
                }
            }
            this.WriteAttribute(@"namespace", @"", o.@Namespace);
            this.Write8_XmlSchemaAnnotation(@"annotation", @"http://www.w3.org/2001/XMLSchema", o.@Annotation, false, false);
            this.WriteEndElement(o);
        }
        
        protected override void InitCallbacks() {
        }
    }
}

#pragma warning restore 1591
