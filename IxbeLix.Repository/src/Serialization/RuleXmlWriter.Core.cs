/*
 * Serializes rule-flow designer layouts, value-list references, execute-decision actions and the
 * fields shared by repository definitions into XML, writing straight to a wrapped XmlWriter. Each
 * typed writer takes the same path: it writes xsi:nil or nothing for null, rejects unexpected
 * runtime types, and opens the element while registering the object in a shared in-use set that
 * detects cycles. It then writes attributes, then child elements in a fixed order, then closes the
 * element and releases the object. Optional members are gated by their matching Specified flags,
 * and collections become a wrapper element with one child per item. Enums become their literal
 * names through dedicated switch methods, and XmlConvert-formatted values are written raw while
 * free text goes through escaping writes.
 */
namespace IxbeLix.Repository.Serialization
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Text;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using System.ServiceModel;
	using System.Collections.ObjectModel;
    using System.Globalization;

    internal sealed partial class RuleXmlWriter
    {
        /// <summary>
        /// Writes every base DesignerItemLayout field in the same order as
        /// Write_DesignerItemLayout, then the rule-flow extras: font size, content and convergence
        /// keys, shape type, text source and alias. It is reached either directly or from
        /// Write_DesignerItemLayout, which passes needType true so that an xsi:type of
        /// RuleFlowDesignerItemLayout is added to the element.
        /// </summary>
        void Write_RuleFlowDesignerItemLayout(string n, string ns, global::IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemLayout o, bool isNullable, bool needType)
        {
            // A null layout writes an xsi:nil element only when isNullable is true; otherwise
            // nothing is written and the method returns.
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            // When no xsi:type will be emitted, the runtime type must be exactly this class, since
            // any members a subclass adds would otherwise be dropped without notice.
            if (!needType && !(o.GetType() == typeof(global::IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemLayout))) throw CreateUnknownTypeException(o);
            WriteXsiTypeStartElement(n, ns, o, needType, "RuleFlowDesignerItemLayout", Ns);
            // ID, Left, Top and ZIndex are always written, while each other number, Guid and
            // Boolean appears only when its Specified flag is set. XmlConvert output contains no
            // markup characters, which is why these values go through the raw write without
            // escaping.
            WriteElementStringRaw("ID", Ns, XmlConvert.ToString(((global::System.Guid)o.ID)));
            if (o.ParentIDSpecified)
            {
                WriteElementStringRaw("ParentID", Ns, XmlConvert.ToString(((global::System.Guid)o.ParentID)));
            }
            WriteElementStringRaw("Left", Ns, XmlConvert.ToString(((global::System.Int32)o.Left)));
            WriteElementStringRaw("Top", Ns, XmlConvert.ToString(((global::System.Int32)o.Top)));
            if (o.WidthSpecified)
            {
                WriteElementStringRaw("Width", Ns, XmlConvert.ToString(((global::System.Int32)o.Width)));
            }
            if (o.HeightSpecified)
            {
                WriteElementStringRaw("Height", Ns, XmlConvert.ToString(((global::System.Int32)o.Height)));
            }
            WriteElementStringRaw("ZIndex", Ns, XmlConvert.ToString(((global::System.Int32)o.ZIndex)));
            if (o.IsSelectedSpecified)
            {
                WriteElementStringRaw("IsSelected", Ns, XmlConvert.ToString(((global::System.Boolean)o.IsSelected)));
            }
            if (o.IsGroupSpecified)
            {
                WriteElementStringRaw("IsGroup", Ns, XmlConvert.ToString(((global::System.Boolean)o.IsGroup)));
            }
            if (o.FontSizeSpecified)
            {
                WriteElementStringRaw("FontSize", Ns, XmlConvert.ToString(((global::System.Int32)o.FontSize)));
            }
            if (o.ContentKeySpecified)
            {
                WriteElementStringRaw("ContentKey", Ns, XmlConvert.ToString(((global::System.Guid)o.ContentKey)));
            }
            if (o.ConvergenceKeySpecified)
            {
                WriteElementStringRaw("ConvergenceKey", Ns, XmlConvert.ToString(((global::System.Guid)o.ConvergenceKey)));
            }
            // The shape type is converted before WriteElementString is called, so an undefined
            // value throws before any ShapeType element is started. If the text-source conversion
            // yields null, WriteElementString writes no TextSource element.
            WriteElementString("ShapeType", Ns, Write_RuleFlowShapeType(((global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType)o.ShapeType)));
            WriteElementString("TextSource", Ns, GetRuleFlowShapeTextSource(o.TextSource));
            if (o.AliasSpecified)
            {
                // Alias is free text and goes through the escaping write; a null alias is skipped
                // even when AliasSpecified is set.
                WriteElementString("Alias", Ns, ((global::System.String)o.Alias));
            }
            // Closing with the object removes it from the in-use set, so the same layout can
            // appear again later in a sibling position without being taken for a cycle.
            WriteEndElement(o);
        }

        /// <summary>
        /// Maps each RuleFlowShapeType member to its exact member name for the element text. Any
        /// other numeric value, such as a cast integer, throws InvalidOperationException naming
        /// that number in invariant culture, for example '42'.
        /// </summary>
        string Write_RuleFlowShapeType(global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType v)
        {
            switch (v)
            {
                case global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType.Unspecified: return "Unspecified";
                case global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType.Start: return "Start";
                case global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType.Condition: return "Condition";
                case global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType.RuleSet: return "RuleSet";
                case global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType.RuleFlow: return "RuleFlow";
                case global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType.WorkFlow: return "WorkFlow";
                case global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType.MemberRuleSet: return "MemberRuleSet";
                case global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType.Halt: return "Halt";
                case global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType.Convergence: return "Convergence";
                case global::IxbeLix.Repository.RuleFlow.RuleFlowShapeType.End: return "End";
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.RuleFlow.RuleFlowShapeType");
            }
        }

        /// <summary>
        /// Writes a plain designer item layout, or forwards to the rule-flow writer when the object
        /// is actually that subclass.
        /// </summary>
        void Write_DesignerItemLayout(string n, string ns, global::IxbeLix.Repository.Designer.DesignerItemLayout o, bool isNullable, bool needType)
        {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            // Type dispatch runs only when the caller does not already require an xsi:type; list
            // items arrive here with needType false.
            if (!needType) {
            System.Type t__dotnetTypeToWrite = o.GetType();
            // Forwarding with needType true makes the subclass writer add
            // xsi:type="RuleFlowDesignerItemLayout" under the same element name, so a mixed
            // ItemLayouts list keeps each item's concrete type. Returning right away avoids
            // writing a second element.
            if (t__dotnetTypeToWrite == typeof(global::IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemLayout)) { Write_RuleFlowDesignerItemLayout(n, ns, (global::IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemLayout)o, isNullable, true); return; }
            // Any other subclass is rejected with the unknown-type exception.
            if (!(t__dotnetTypeToWrite == typeof(global::IxbeLix.Repository.Designer.DesignerItemLayout))) throw CreateUnknownTypeException(o);
            }
            WriteXsiTypeStartElement(n, ns, o, needType, "DesignerItemLayout", Ns);
            WriteElementStringRaw("ID", Ns, XmlConvert.ToString(((global::System.Guid)o.ID)));
            if (o.ParentIDSpecified)
            {
                WriteElementStringRaw("ParentID", Ns, XmlConvert.ToString(((global::System.Guid)o.ParentID)));
            }
            WriteElementStringRaw("Left", Ns, XmlConvert.ToString(((global::System.Int32)o.Left)));
            WriteElementStringRaw("Top", Ns, XmlConvert.ToString(((global::System.Int32)o.Top)));
            if (o.WidthSpecified)
            {
                WriteElementStringRaw("Width", Ns, XmlConvert.ToString(((global::System.Int32)o.Width)));
            }
            if (o.HeightSpecified)
            {
                WriteElementStringRaw("Height", Ns, XmlConvert.ToString(((global::System.Int32)o.Height)));
            }
            WriteElementStringRaw("ZIndex", Ns, XmlConvert.ToString(((global::System.Int32)o.ZIndex)));
            if (o.IsSelectedSpecified)
            {
                WriteElementStringRaw("IsSelected", Ns, XmlConvert.ToString(((global::System.Boolean)o.IsSelected)));
            }
            if (o.IsGroupSpecified)
            {
                WriteElementStringRaw("IsGroup", Ns, XmlConvert.ToString(((global::System.Boolean)o.IsGroup)));
            }
            // The field order here matches the first part of the rule-flow writer, so both forms
            // of the element begin with the same children.
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes a rule-flow diagram's layout: the item list, then the connection list, then the
        /// zoom level.
        /// </summary>
        void Write_RuleFlowDesignerLayout(string n, string ns, global::IxbeLix.Repository.RuleFlow.RuleFlowDesignerLayout o, bool isNullable, bool needType)
        {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && !(o.GetType() == typeof(global::IxbeLix.Repository.RuleFlow.RuleFlowDesignerLayout))) throw CreateUnknownTypeException(o);
            WriteXsiTypeStartElement(n, ns, o, needType, "RuleFlowDesignerLayout", Ns);
            // A list is written only when its Specified flag is set and the list is non-null, and
            // an empty list still produces an empty ItemLayouts element. The wrapper is opened
            // without an object, so it is not tracked in the in-use set and is closed with the
            // plain WriteEndElement.
            if (o.ItemLayoutsSpecified)
            {
                List<global::IxbeLix.Repository.Designer.DesignerItemLayout> o_ItemLayouts__dotnetArray = o.ItemLayouts;
                if (!(o_ItemLayouts__dotnetArray == null)) {
                    WriteStartElement("ItemLayouts", Ns, null, false);
                    // The count is read once before the loop, so the list must not change while it
                    // is being written.
                    int c_o_ItemLayouts__dotnetArray_Count = ((global::System.Collections.Generic.List<global::IxbeLix.Repository.Designer.DesignerItemLayout>)o_ItemLayouts__dotnetArray).Count;
                    for (int i = 0; i < c_o_ItemLayouts__dotnetArray_Count; i++) {
                        // Each item is written with isNullable true, so a null entry becomes a
                        // DesignerItemLayout element with nil set to true instead of being
                        // dropped, which keeps list positions intact.
                        Write_DesignerItemLayout("DesignerItemLayout", Ns, ((global::System.Collections.Generic.List<global::IxbeLix.Repository.Designer.DesignerItemLayout>)o_ItemLayouts__dotnetArray)[i], true, false);
                    }
                    WriteEndElement();
                }
            }
            if (o.ConnectionLayoutsSpecified)
            {
                List<global::IxbeLix.Repository.Designer.ConnectionLayout> o_ConnectionLayouts__dotnetArray = o.ConnectionLayouts;
                if (!(o_ConnectionLayouts__dotnetArray == null)) {
                    WriteStartElement("ConnectionLayouts", Ns, null, false);
                    int c_o_ConnectionLayouts__dotnetArray_Count = ((global::System.Collections.Generic.List<global::IxbeLix.Repository.Designer.ConnectionLayout>)o_ConnectionLayouts__dotnetArray).Count;
                    for (int i = 0; i < c_o_ConnectionLayouts__dotnetArray_Count; i++) {
                        // Connections follow the same pattern as items: entries are nullable, no
                        // xsi:type is written, and the runtime type must be exactly
                        // ConnectionLayout.
                        Write_ConnectionLayout("ConnectionLayout", Ns, ((global::System.Collections.Generic.List<global::IxbeLix.Repository.Designer.ConnectionLayout>)o_ConnectionLayouts__dotnetArray)[i], true, false);
                    }
                    WriteEndElement();
                }
            }
			// ZoomLevel is always written, after both lists. XmlConvert formats the double in
			// invariant form, so 1.5 becomes "1.5" and positive infinity becomes "INF".
			WriteElementStringRaw("ZoomLevel", Ns, XmlConvert.ToString(((global::System.Double)o.ZoomLevel)));
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes one connection between two designer items: its identity, the source and sink item
        /// IDs with their port numbers, then the optional route, the connection type, the z-order
        /// and the optional selection flag.
        /// </summary>
        void Write_ConnectionLayout(string n, string ns, global::IxbeLix.Repository.Designer.ConnectionLayout o, bool isNullable, bool needType)
        {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && !(o.GetType() == typeof(global::IxbeLix.Repository.Designer.ConnectionLayout))) throw CreateUnknownTypeException(o);
            WriteXsiTypeStartElement(n, ns, o, needType, "ConnectionLayout", Ns);
            WriteElementStringRaw("ID", Ns, XmlConvert.ToString(((global::System.Guid)o.ID)));
            WriteElementStringRaw("SourceID", Ns, XmlConvert.ToString(((global::System.Guid)o.SourceID)));
            WriteElementStringRaw("SinkID", Ns, XmlConvert.ToString(((global::System.Guid)o.SinkID)));
            WriteElementStringRaw("SourcePort", Ns, XmlConvert.ToString(((global::System.Int32)o.SourcePort)));
            WriteElementStringRaw("SinkPort", Ns, XmlConvert.ToString(((global::System.Int32)o.SinkPort)));
            if (o.RouteSpecified)
            {
                // Route is free text and is escaped; a null route writes nothing.
                WriteElementString("Route", Ns, ((global::System.String)o.Route));
            }
            // The connection type is converted first, so an undefined value throws before any
            // ConnectionType element is opened.
            WriteElementString("ConnectionType", Ns, Write_ConnectionType(((global::IxbeLix.Repository.Designer.ConnectionType)o.ConnectionType)));
            WriteElementStringRaw("ZIndex", Ns, XmlConvert.ToString(((global::System.Int32)o.ZIndex)));
            if (o.IsSelectedSpecified)
            {
                WriteElementStringRaw("IsSelected", Ns, XmlConvert.ToString(((global::System.Boolean)o.IsSelected)));
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Maps the three ConnectionType members to their names; any other value throws with its
        /// number.
        /// </summary>
        string Write_ConnectionType(global::IxbeLix.Repository.Designer.ConnectionType v)
        {
            switch (v)
            {
                case global::IxbeLix.Repository.Designer.ConnectionType.Unspecified: return "Unspecified";
                case global::IxbeLix.Repository.Designer.ConnectionType.Implicit: return "Implicit";
                case global::IxbeLix.Repository.Designer.ConnectionType.Explicit: return "Explicit";
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.Designer.ConnectionType");
            }
        }

        /// <summary>
        /// Writes a reference from one value list to another: the shared definition fields, then
        /// the parameter list, then the source list name.
        /// </summary>
        void Write_ValueListReferenceDef(string n, string ns, global::IxbeLix.Repository.ValueLists.ValueListReferenceDef o, bool isNullable, bool needType)
        {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && !(o.GetType() == typeof(global::IxbeLix.Repository.ValueLists.ValueListReferenceDef))) throw CreateUnknownTypeException(o);
            WriteXsiTypeStartElement(n, ns, o, needType, "ValueListReferenceDef", Ns);
            // Attributes have to be written before any child element, because XmlWriter only
            // accepts attributes while the start tag is still open. Every definition writer here
            // calls the attribute helper before the element helper for this reason.
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            {
                // Unlike the optional members, Parameters has no Specified flag, so the wrapper is
                // written whenever the collection is non-null, even if it holds no items.
                global::IxbeLix.Repository.ValueLists.ValueListReferenceParameterDefCollection o_Parameters__dotnetColl = o.Parameters;
                if (!(o_Parameters__dotnetColl == null)) {
                    WriteStartElement("Parameters", Ns, null, false);
                    int c_o_Parameters__dotnetColl_Count = ((global::IxbeLix.Repository.ValueLists.ValueListReferenceParameterDefCollection)o_Parameters__dotnetColl).Count;
                    for (int i = 0; i < c_o_Parameters__dotnetColl_Count; i++) {
                        // Items are nullable, so a null parameter appears as a nil element.
                        Write_ValueListReferenceParameterDef("ValueListReferenceParameterDef", Ns, ((global::IxbeLix.Repository.ValueLists.ValueListReferenceParameterDefCollection)o_Parameters__dotnetColl)[i], true, false);
                    }
                    WriteEndElement();
                }
            }
            // A null SourceValueListName produces no element, since WriteElementString ignores
            // null values.
            WriteElementString("SourceValueListName", Ns, ((global::System.String)o.SourceValueListName));
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes one parameter of a value-list reference: the shared definition fields, followed
        /// by its Expression calculation.
        /// </summary>
        void Write_ValueListReferenceParameterDef(string n, string ns, global::IxbeLix.Repository.ValueLists.ValueListReferenceParameterDef o, bool isNullable, bool needType)
        {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && !(o.GetType() == typeof(global::IxbeLix.Repository.ValueLists.ValueListReferenceParameterDef))) throw CreateUnknownTypeException(o);
            WriteXsiTypeStartElement(n, ns, o, needType, "ValueListReferenceParameterDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_CalcDef("Expression", Ns, ((global::IxbeLix.Repository.CalcDef)o.Expression), false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes an execute-decision action as a halt action: the caller chooses the element name,
        /// but the xsi:type is HaltRuleSetActionDef. The full decision call is serialized into a
        /// separate string and stored in the object's reserved attribute group, so it travels
        /// inside the Attributes element. The visible content is a halt that stops all rule
        /// execution with a fixed message.
        /// </summary>
        void Write_HybridExecuteDecisionActionDef(string n, string ns, global::IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef o, bool isNullable, bool needType)
        {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && !(o.GetType() == typeof(global::IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef))) throw CreateUnknownTypeException(o);
            WriteXsiTypeStartElement(n, ns, o, needType, "HaltRuleSetActionDef", Ns);

            // A second RuleXmlWriter over a StringBuilder produces the decision XML as a single
            // unindented fragment with no XML declaration, so it can be kept as a plain string
            // value.
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false }))
            {
                // Objects already open in the outer writer are not in the nested writer's in-use
                // set, so sharing them inside the decision does not trigger the cycle check.
                var ruleWriter = new RuleXmlWriter(writer);
                ruleWriter.WriteStartElement("ExecuteDecisionActionDef", Ns, null, false, null);
                // Passing false keeps the definition's own attributes and child elements out of
                // the fragment; they are written once, on the outer element, just below.
                Write_ExecuteDecisionActionDefContents(o, ruleWriter, false);
                ruleWriter.WriteEndElement();
            }
            // The fragment is stored before the base elements are written, because
            // Write_RuleRepositoryDefBase_XmlElements is what serializes Attributes, and storing
            // it afterwards would leave it out of this output. The assignment changes o itself,
            // and the entry stays on the object after writing.
            o.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["ExecuteDecisionActionDef"] = sb.ToString();

            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            // HaltAllRuleExecution is always written as the literal true.
            WriteElementStringRaw("HaltAllRuleExecution", Ns, "true");

            // The message text comes from Strings.HaltUnsupportedExecuteDecisionAction; when that
            // is null, the formula text is empty instead. It is parsed in token format.
            var haltMessageCalc = new CalcDef(Strings.HaltUnsupportedExecuteDecisionAction ?? "", FormulaParseFormat.Token);
            Write_CalcDef("MessageText", Ns, haltMessageCalc, false, false);

            WriteEndElement(o);
        }

        /// <summary>
        /// Writes the inner content of an execute-decision action onto any RuleXmlWriter: the
        /// Decision calculation, then Inputs, then Outputs. The caller opens and closes the
        /// surrounding element. The method is static so it can target a writer other than the
        /// current one, as the hybrid writer does with its string-backed writer.
        /// </summary>
        public static void Write_ExecuteDecisionActionDefContents(
            global::IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef o,
            RuleXmlWriter ruleWriter,
            bool includeDefBaseProperties)
        {
            // When true, the definition's attributes come first, which requires the caller's start
            // tag to be still open with nothing yet written inside it.
            if (includeDefBaseProperties)
            {
                ruleWriter.Write_RuleRepositoryDefBase_XmlAttributes(o);
                ruleWriter.Write_RuleRepositoryDefBase_XmlElements(o);
            }

            ruleWriter.Write_CalcDef("Decision", Ns, o.Decision, false, false);

            // The Inputs and Outputs wrappers are always written, even for empty lists. These
            // foreach loops read the collections directly, so o.Inputs and o.Outputs must not be
            // null.
            ruleWriter.WriteStartElement("Inputs", Ns, null, false, null);
            foreach (var input in o.Inputs)
            {
                // Each entry becomes an ExecuteDecisionFieldValueDef element holding its
                // definition fields and its Value calculation. Entries are not registered for
                // cycle detection, since this start call passes no object.
                ruleWriter.WriteStartElement("ExecuteDecisionFieldValueDef", Ns, null, false, null);

                ruleWriter.Write_RuleRepositoryDefBase_XmlAttributes(input);
                ruleWriter.Write_RuleRepositoryDefBase_XmlElements(input);
                ruleWriter.Write_CalcDef("Value", Ns, input.Value, false, false);

                ruleWriter.WriteEndElement();
            }
            ruleWriter.WriteEndElement();

            // Outputs use the same element name and layout as inputs; only the wrapper tells them
            // apart.
            ruleWriter.WriteStartElement("Outputs", Ns, null, false, null);
            foreach (var output in o.Outputs)
            {
                ruleWriter.WriteStartElement("ExecuteDecisionFieldValueDef", Ns, null, false, null);

                ruleWriter.Write_RuleRepositoryDefBase_XmlAttributes(output);
                ruleWriter.Write_RuleRepositoryDefBase_XmlElements(output);
                ruleWriter.Write_CalcDef("Value", Ns, output.Value, false, false);

                ruleWriter.WriteEndElement();
            }
            ruleWriter.WriteEndElement();
        }

        #region Core Writing Methods

        /// <summary>
        /// Wraps the given XmlWriter, to which every write in this part goes; each instance starts
        /// with its own empty in-use set.
        /// </summary>
        public RuleXmlWriter(XmlWriter writer)
        {
            _writer = writer;
            _objectsInUse = new HashSet<object>();
        }

        /// <summary>
        /// Returns true when the caller should stop because o is null. The nil element is written
        /// only if the slot is nullable, so a null in a non-nullable slot leaves nothing in the
        /// output.
        /// </summary>
        bool WriteNullElementIfNull(string name, string ns, object o, bool isNullable)
        {
            if (o != null) return false;
            if (isNullable) WriteNullTagLiteral(name, ns);
            return true;
        }

        void WriteNullTagLiteral(string name, string ns)
        {
            // With no name there is no element to mark as nil, so nothing is written.
            if (name == "" || name == null) return;
            WriteStartElement(name, ns, null, false);
            // The nil marker is an attribute named nil with value true in the namespace held by
            // XsiNs, added to the otherwise empty element.
            _writer.WriteAttributeString("nil", XsiNs, "true");
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Adds the type attribute in the XsiNs namespace, qualifying the type name with whatever
        /// prefix the writer has in scope for that type's namespace.
        /// </summary>
        void WriteXsiType(string name, string ns)
        {
            WriteAttribute("type", XsiNs, GetQualifiedName(name, ns));
        }

        string GetQualifiedName(string name, string ns)
        {
            // A name without a namespace is returned unqualified.
            if (ns == "" || ns == null) return name;
            string prefix = _writer.LookupPrefix(ns);
            // An empty prefix means the namespace is the default one in scope, so the bare name
            // already resolves. Otherwise the result is prefix:name, for example
            // p:DesignerItemLayout when p is bound to ns.
            switch (prefix) {
                case "": return name;
                default: return prefix + ":" + name;
            }
        }

        /// <summary>
        /// Builds the exception for an enum value that has no XML literal but does not throw it;
        /// callers throw it.
        /// </summary>
        Exception CreateInvalidEnumValueException(object value, string typeName)
        {
            return new System.InvalidOperationException(string.Format("Unknown XML constant '{0}' of type '{1}'.", value, typeName));
        }

        /// <summary>
        /// Unlike the other factory, this throws the NotImplementedException itself, naming the
        /// runtime type's full name, so the call ends here.
        /// </summary>
        Exception CreateUnknownTypeException(object o)
        {
            throw new System.NotImplementedException("Unable to XML serialize unknown type '" + o.GetType().FullName + "'.");
        }

        /// <summary>
        /// RoundtripKind keeps the value's Kind in the text: UTC values end in Z, local values
        /// carry their offset, and unspecified values carry neither.
        /// </summary>
        static string FromDateTime(System.DateTime value)
        {
            return System.Xml.XmlConvert.ToString(value, System.Xml.XmlDateTimeSerializationMode.RoundtripKind);
        }

        /// <summary>
        /// Turns a flags value into the space-separated names of its set bits, walking ids in array
        /// order. For val 5 with ids 1, 2, 4, the 1 bit adds the first name and leaves 4, the 2 bit
        /// is absent, the 4 bit adds the third name and leaves 0, and the next non-zero id stops
        /// the loop.
        /// </summary>
        static string FromEnum(long val, string[] values, long[] ids, string typeName)
        {
            long origVal = val;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int defaultValueIndex = -1;
            // check for presence of "default" value, i.e. one with no value
            for (int i = 0; i < ids.Length; i++)
            {
                // An id of zero records the name to use when no bit matches. Once val reaches
                // zero, however, the scan stops at the next non-zero id, so a zero id listed after
                // that point is not seen.
                if (ids[i] == 0) defaultValueIndex = i;
                else
                {
                    if (val == 0) break;
                    // Matching tests against the original value rather than the shrinking
                    // remainder, so an id whose bits overlap an earlier match is still listed when
                    // all of its bits are set.
                    if ((ids[i] & origVal) == ids[i])
                    {
                        if (sb.Length != 0) sb.Append(" ");
                        sb.Append(values[i]);
                        val &= ~ids[i];
                    }
                }
            }
            // Any bits still left once the loop ends have no name, such as 8192 against ids up to
            // 4096, and the whole value is rejected.
            if (val != 0) throw new System.InvalidOperationException("Unknown XML constant '" + (typeName ?? "enum") + "'.");
            // The zero-valued name is used only when no flag name was appended.
            if (sb.Length == 0 && defaultValueIndex >= 0) sb.Append(values[defaultValueIndex]);
            return sb.ToString();
        }

        void WriteStartElement(string name, string ns, object o, bool writePrefixed)
        {
            WriteStartElement(name, ns, o, writePrefixed, null);
        }

        /// <summary>
        /// Opens an element and, when o is given, records it, so a second start for the same object
        /// before its end is reported as a circular reference. Wrapper elements pass null and are
        /// not tracked.
        /// </summary>
        void WriteStartElement(string name, string ns, object o, bool writePrefixed, XmlSerializerNamespaces xmlns)
        {
            if (o != null)
            {
                // The set uses the default equality for object, so two distinct objects that
                // compare equal are treated as the same one.
                if (_objectsInUse.Contains(o)) throw new InvalidOperationException("Circular reference encountered during serialization of " + o.GetType().FullName);
                _objectsInUse.Add(o);
            }
            _writer.WriteStartElement(name, ns);
        }

        /// <summary>
        /// Applies the same tracking as WriteStartElement and adds an xsi:type attribute when
        /// needType is true; every typed object in this part is opened through here.
        /// </summary>
        void WriteXsiTypeStartElement(string name, string ns, object o, bool needType, string xsiTypeName, string xsiTypeNs)
        {
            if (o != null)
            {
                if (_objectsInUse.Contains(o)) throw new System.InvalidOperationException("Circular reference encountered during serialization of " + o.GetType().FullName);
                _objectsInUse.Add(o);
            }
            _writer.WriteStartElement(name, ns);
            if (needType) WriteXsiType(xsiTypeName, xsiTypeNs);
        }

        void WriteElementString(string localName, string ns, string value)
        {
            WriteElementString(localName, ns, value, null);
        }
        void WriteElementString(string localName, string ns, string value, XmlQualifiedName xsiType)
        {
            // A null value writes no element at all; WriteNullableStringLiteral is the variant
            // that writes a nil element instead.
            if (value == null) return;
            // Without a type, the writer's own WriteElementString escapes the value. With one, the
            // element is opened by hand so that the type attribute goes in before the text.
            if (xsiType == null) { _writer.WriteElementString(localName, ns, value); return; }
            _writer.WriteStartElement(localName, ns);
            WriteXsiType(xsiType.Name, xsiType.Namespace);
            _writer.WriteString(value);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Used for collection strings so that a null entry still holds its place as a nil element.
        /// For example, a category list of "A" and null writes one plain element and one with nil
        /// set.
        /// </summary>
        void WriteNullableStringLiteral(string name, string ns, string value)
        {
            if (value == null) { WriteNullTagLiteral(name, ns); return; }
            WriteElementString(name, ns, value, null);
        }

        void WriteElementStringRaw(string localName, string ns, string value)
        {
            WriteElementStringRaw(localName, ns, value, null);
        }
        /// <summary>
        /// Writes the value unescaped with WriteRaw, so it must already be well-formed element
        /// content. The callers here pass XmlConvert output such as "true", "42" or a Guid's
        /// hyphenated digits.
        /// </summary>
        void WriteElementStringRaw(string localName, string ns, string value, XmlQualifiedName xsiType)
        {
            if (value == null) return;
            _writer.WriteStartElement(localName, ns);
            if (xsiType != null) { WriteXsiType(xsiType.Name, xsiType.Namespace); }
            _writer.WriteRaw(value);
            _writer.WriteEndElement();
        }

        void WriteEndElement()
        {
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Closes the current element and releases o from the in-use set, so the same object can be
        /// written again elsewhere. Every typed writer pairs this call with its
        /// WriteXsiTypeStartElement.
        /// </summary>
        void WriteEndElement(object o)
        {
            _writer.WriteEndElement();
            if (o == null) return;
            if (_objectsInUse == null) return;
            _objectsInUse.Remove(o);
        }

        void WriteAttribute(string localName, string ns, string value)
        {
            if (value == null) return;
            // Namespace declarations passed as attributes are skipped, leaving namespaces to the
            // underlying XmlWriter.
            if (localName == "xmlns" || localName.StartsWith("xmlns:", System.StringComparison.Ordinal)) return;
            // A colon in localName is treated as prefix:local, so "x:Lang" is written with prefix
            // x and local name Lang in ns.
            int localNsSeparatorIndex = localName.IndexOf(':');
            if (localNsSeparatorIndex < 0) {
                // Attributes in the reserved xml namespace get the writer's bound prefix or, when
                // none is in scope, the fixed prefix xml.
                if (ns == @"http://www.w3.org/XML/1998/namespace") {
                    string prefix = _writer.LookupPrefix(ns);
                    if (string.IsNullOrEmpty(prefix)) { prefix = "xml"; }
                    _writer.WriteAttributeString(prefix, localName, ns, value);
                }
                else { _writer.WriteAttributeString(localName, ns, value); }
                return;
            }
            _writer.WriteAttributeString(localName.Substring(0, localNsSeparatorIndex), localName.Substring(localNsSeparatorIndex+1), ns, value);
        }

        /// <summary>
        /// Hands the underlying writer to the object's own WriteXml. When wrapped is true, this
        /// method opens and closes the named element around that output; otherwise WriteXml writes
        /// directly into the current element.
        /// </summary>
        void WriteSerializable(System.Xml.Serialization.IXmlSerializable serializable, string name, string ns, bool isNullable, bool wrapped)
        {
            // A null object writes a nil element only when isNullable is true.
            if (serializable == null) { 
                if (!isNullable) return;
                WriteNullTagLiteral(name, ns); 
                return; 
            }
            if (wrapped) _writer.WriteStartElement(name, ns);
            serializable.WriteXml(_writer);
            if (!wrapped) return;
            _writer.WriteEndElement();
        }
        #endregion

        #region RuleRepositoryDefBase

        /// <summary>
        /// Writes the child elements that every repository definition shares, in a fixed order:
        /// Notes, AssignedCategories, Comments, Attributes, SecurityPermissions. Each is gated by
        /// its Specified flag and, for collections, by a non-null check, and callers must have
        /// written the attributes first.
        /// </summary>
        void Write_RuleRepositoryDefBase_XmlElements(RuleRepositoryDefBase def)
        {
            if (def.NotesSpecified)
            {
                ObservableCollection<DefNote> def_Notes__dotnetColl = def.Notes;
                if (def_Notes__dotnetColl != null) {
                    WriteStartElement("Notes", Ns, null, false);
                    int c_def_Notes__dotnetColl_Count = def_Notes__dotnetColl.Count;
                    for (int i = 0; i < c_def_Notes__dotnetColl_Count; i++) {
                        Write_DefNote("DefNote", Ns, ((global::System.Collections.ObjectModel.ObservableCollection<global::IxbeLix.Repository.DefNote>)def_Notes__dotnetColl)[i], true, false);
                    }
                    WriteEndElement();
                }
            }
            if (def.AssignedCategoriesSpecified)
            {
                StringCollection def_AssignedCategories__dotnetColl = def.AssignedCategories;
                if (def_AssignedCategories__dotnetColl != null) {
                    WriteStartElement("AssignedCategories", Ns, null, false);
                    int c_def_AssignedCategories__dotnetColl_Count = def_AssignedCategories__dotnetColl.Count;
                    for (int i = 0; i < c_def_AssignedCategories__dotnetColl_Count; i++) {
                        // Categories are plain strings, each in a string element; null entries
                        // become nil elements so positions stay the same.
                        WriteNullableStringLiteral("string", Ns, ((global::System.String)def_AssignedCategories__dotnetColl[i]));
                    }
                    WriteEndElement();
                }
            }
            if (def.CommentsSpecified)
            {
                WriteElementString("Comments", Ns, def.Comments);
            }
            if (def.AttributesSpecified)
            {
                // Attributes serializes itself through IXmlSerializable inside an Attributes
                // element, and passing isNullable false means a null collection writes nothing.
                // This is where the hybrid writer's stored decision fragment ends up.
                WriteSerializable(((global::IxbeLix.Repository.RuleRepositoryDefBase.DefMetadataCollectionCollection)def.Attributes), "Attributes", Ns, false, true);
            }
            if (def.SecurityPermissionsSpecified)
            {
                global::IxbeLix.Repository.SecurityPermissionCollection def_SecurityPermissions__dotnetColl = def.SecurityPermissions;
                if (def_SecurityPermissions__dotnetColl != null) {
                    WriteStartElement("SecurityPermissions", Ns, null, false);
                    int c_def_SecurityPermissions__dotnetColl_Count = ((global::IxbeLix.Repository.SecurityPermissionCollection)def_SecurityPermissions__dotnetColl).Count;
                    for (int i = 0; i < c_def_SecurityPermissions__dotnetColl_Count; i++) {
                        // Permissions are nullable list items, and each is written using its own
                        // attributes only.
                        Write_SecurityPermission("SecurityPermission", Ns, ((global::IxbeLix.Repository.SecurityPermissionCollection)def_SecurityPermissions__dotnetColl)[i], true, false);
                    }
                    WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Writes the shared definition attributes, each only when its Specified flag is set and
        /// all without a namespace. Because attributes must precede content, this runs right after
        /// the start tag in every definition writer.
        /// </summary>
        void Write_RuleRepositoryDefBase_XmlAttributes(RuleRepositoryDefBase def)
        {
            if (def.RevisionSpecified) { WriteAttribute("Revision", "", XmlConvert.ToString(((global::System.Int32)def.Revision))); }
            if (def.PublicRevisionSpecified) { WriteAttribute("PublicRevision", "", XmlConvert.ToString(((global::System.Int32)def.PublicRevision))); }
            if (def.GuidSpecified) { WriteAttribute("Guid", "", XmlConvert.ToString(((global::System.Guid)def.Guid))); }
            if (def.IdSpecified) { WriteAttribute("Id", "", XmlConvert.ToString(((global::System.Int32)def.Id))); }
            if (def.IncludeInBusinessLanguageSpecified) { WriteAttribute("IncludeInBusinessLanguage", "", XmlConvert.ToString(((global::System.Boolean)def.IncludeInBusinessLanguage))); }
            // String attributes such as Name are written as given; WriteAttribute skips a null
            // value, and the XmlWriter escapes the rest.
            if (def.NameSpecified) { WriteAttribute("Name", "", ((global::System.String)def.Name)); }
            if (def.RepositoryAssemblyFileVersionSpecified) { WriteAttribute("RepositoryAssemblyFileVersion", "", ((global::System.String)def.RepositoryAssemblyFileVersion)); }
            if (def.IsActiveSpecified) { WriteAttribute("IsActive", "", XmlConvert.ToString(((global::System.Boolean)def.IsActive))); }
            if (def.AuthoringIsExpandedSpecified) { WriteAttribute("AuthoringIsExpanded", "", XmlConvert.ToString(((global::System.Boolean)def.AuthoringIsExpanded))); }
            if (def.AuthoringUseNameForElementTreeNameSpecified) { WriteAttribute("AuthoringUseNameForElementTreeName", "", XmlConvert.ToString(((global::System.Boolean)def.AuthoringUseNameForElementTreeName))); }
        }

        /// <summary>
        /// Writes a note: the creation info, then the optional edit history, then the text.
        /// </summary>
        void Write_DefNote(string n, string ns, global::IxbeLix.Repository.DefNote o, bool isNullable, bool needType)
        {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && !(o.GetType() == typeof(global::IxbeLix.Repository.DefNote))) throw CreateUnknownTypeException(o);
            WriteXsiTypeStartElement(n, ns, o, needType, "DefNote", Ns);
            // CreateInfo is passed as not nullable, so a null creation info writes no element.
            Write_DefNoteEditInfo("CreateInfo", Ns, ((global::IxbeLix.Repository.DefNoteEditInfo)o.CreateInfo), false, false);
            if (o.EditInfosSpecified)
            {
                ObservableCollection<DefNoteEditInfo> o_EditInfos__dotnetColl = o.EditInfos;
                if (o_EditInfos__dotnetColl != null) {
                    WriteStartElement("EditInfos", Ns, null, false);
                    int c_o_EditInfos__dotnetColl_Count = ((global::System.Collections.ObjectModel.ObservableCollection<global::IxbeLix.Repository.DefNoteEditInfo>)o_EditInfos__dotnetColl).Count;
                    for (int i = 0; i < c_o_EditInfos__dotnetColl_Count; i++) {
                        // Edit entries are nullable and keep their positions as nil elements when
                        // null.
                        Write_DefNoteEditInfo("DefNoteEditInfo", Ns, ((global::System.Collections.ObjectModel.ObservableCollection<global::IxbeLix.Repository.DefNoteEditInfo>)o_EditInfos__dotnetColl)[i], true, false);
                    }
                    WriteEndElement();
                }
            }
            // A null note text writes no Text element.
            WriteElementString("Text", Ns, ((global::System.String)o.Text));
            WriteEndElement(o);
        }

        /// <summary>
        /// An edit entry is an empty element carrying two attributes. The timestamp is taken as the
        /// already formatted DateTimeString, and a null value for either attribute is omitted.
        /// </summary>
        void Write_DefNoteEditInfo(string n, string ns, global::IxbeLix.Repository.DefNoteEditInfo o, bool isNullable, bool needType)
        {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && !(o.GetType() == typeof(global::IxbeLix.Repository.DefNoteEditInfo))) throw CreateUnknownTypeException(o);
            WriteXsiTypeStartElement(n, ns, o, needType, "DefNoteEditInfo", Ns);
            WriteAttribute("DateTime", "", ((global::System.String)o.DateTimeString));
            WriteAttribute("UserName", "", ((global::System.String)o.UserName));
            WriteEndElement(o);
        }

        /// <summary>
        /// A permission is an empty element with Permission, RoleName and Allow attributes; the
        /// permission flags are converted to text before being written.
        /// </summary>
        void Write_SecurityPermission(string n, string ns, global::IxbeLix.Repository.SecurityPermission o, bool isNullable, bool needType)
        {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && !(o.GetType() == typeof(global::IxbeLix.Repository.SecurityPermission))) throw CreateUnknownTypeException(o);
            WriteXsiTypeStartElement(n, ns, o, needType, "SecurityPermission", Ns);
            // A value outside the known flag set makes the conversion throw before this attribute
            // is added.
            WriteAttribute("Permission", "", Write_RuleUserRolePermissions(((global::IxbeLix.Security.RuleUserRolePermissions)o.Permission)));
            WriteAttribute("RoleName", "", ((global::System.String)o.RoleName));
            WriteAttribute("Allow", "", XmlConvert.ToString(((global::System.Boolean)o.Allow)));
            WriteEndElement(o);
        }

        /// <summary>
        /// Turns RuleUserRolePermissions into text. Values matching a case take the direct switch,
        /// and any other value goes to FromEnum, which lists the matching names separated by spaces
        /// in bit order.
        /// </summary>
        string Write_RuleUserRolePermissions(global::IxbeLix.Security.RuleUserRolePermissions v)
        {
            string s = null;
            switch (v) {
            case global::IxbeLix.Security.RuleUserRolePermissions.ManageUsersAndRoles: s = @"ManageUsersAndRoles"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.MarkDefsInactive: s = @"MarkDefsInactive"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.RemoveDefs: s = @"RemoveDefs"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.ModifyDefs: s = @"ModifyDefs"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.UndoAnyDefCheckout: s = @"UndoAnyDefCheckout"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.FileSystemDefsAccess: s = @"FileSystemDefsAccess"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.LabelDefs: s = @"LabelDefs"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.UseEngineService: s = @"UseEngineService"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.AdministerDefs: s = @"AdministerDefs"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.InsertDefs: s = @"InsertDefs"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.OpenDefs: s = @"OpenDefs"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.ModifyDefSchemas: s = @"ModifyDefSchemas"; break;
            case global::IxbeLix.Security.RuleUserRolePermissions.ModifySharedElements: s = @"ModifySharedElements"; break;
            // When a combined value such as 12 reaches FromEnum, bits 4 and 8 match, giving
            // "RemoveDefs ModifyDefs". Any bit above 4096 that is left over makes FromEnum throw.
            default: s = FromEnum((System.Int32)v, new string[] { @"ManageUsersAndRoles", @"MarkDefsInactive", @"RemoveDefs", @"ModifyDefs", @"UndoAnyDefCheckout", @"FileSystemDefsAccess", @"LabelDefs", @"UseEngineService", @"AdministerDefs", @"InsertDefs", @"OpenDefs", @"ModifyDefSchemas", @"ModifySharedElements" }, new long[] { 1L, 2L, 4L, 8L, 16L, 32L, 64L, 128L, 256L, 512L, 1024L, 2048L, 4096L }, @"IxbeLix.Security.RuleUserRolePermissions");
            break;
            }
            return s;
        }

        /// <summary>
        /// Maps each DataType member to the literal written in XML, keeping the member's own
        /// casing, such as table or sqlQuery; any other value throws with its number.
        /// </summary>
        string Write_DataType(DataType v) {
            switch (v) {
                case DataType.String: return @"String";
                case DataType.Integer: return @"Integer";
                case DataType.Date: return @"Date";
                case DataType.DateTime: return @"DateTime";
                case DataType.Number: return @"Number";
                case DataType.Boolean: return @"Boolean";
                case DataType.Entity: return @"Entity";
                case DataType.EntityReference: return @"EntityReference";
                case DataType.Complex: return @"Complex";
                case DataType.None: return @"None";
                case DataType.table: return @"table";
                case DataType.List: return @"List";
                case DataType.unknown: return @"unknown";
                case DataType.collection: return @"collection";
                case DataType.ruleValueError: return @"ruleValueError";
                case DataType.ruleValueVersion: return @"ruleValueVersion";
                case DataType.ruleValueLiteral: return @"ruleValueLiteral";
                case DataType.sqlQuery: return @"sqlQuery";
                case DataType.xmlDocument: return @"xmlDocument";
                case DataType.functionLibrary: return @"functionLibrary";
                case DataType.udfLibrary: return @"udfLibrary";
                case DataType.valueList: return @"valueList";
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.DataType");
            }
        }

        /// <summary>
        /// Maps AuthoringView members to literals spelled exactly as the members are; an undefined
        /// value throws with its number.
        /// </summary>
        string Write_AuthoringView(AuthoringView v) {
            switch (v) {
                case AuthoringView.None: return @"None";
                case AuthoringView.Syntax: return @"Syntax";
                case AuthoringView.BusinessLangauge: return @"BusinessLangauge";
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.AuthoringView");
            }
        }

        #endregion
    }
}
