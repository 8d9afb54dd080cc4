/*
 * Reads an ExecuteDecisionTemplateDef and its field-value entries from the XmlReader held in
 * _reader, as one part of the partial RuleXmlReader. Read_ExecuteDecisionTemplateDef works in one
 * of two ways. Without a NotificationTemplateDef it reads the element's own attributes and its
 * base and template child elements; with one, it copies those values from that object and reads
 * only the decision-specific children. Inputs and Outputs are filled by calling
 * Read_ExecuteDecisionFieldValueTemplateDef once per child element, and both readers share the
 * reader cursor, each starting on its element and finishing past its end tag.
 */
#pragma warning disable 1591

namespace IxbeLix.Repository.Serialization {
    using IxbeLix.Repository.RuleElements;
    using System;
    using System.ComponentModel;
    using System.Xml;
    using System.Xml.Serialization;
    using IxbeLix.Repository;
    using IxbeLix.Repository.DecisionTables;
    using IxbeLix.Repository.Vocabulary;

    internal sealed partial class RuleXmlReader {
        /// <summary>
        /// A single shared factory instance that callers can pass as the
        /// getExecuteDecisionTemplateDef argument, so each read gets a fresh object without a new
        /// delegate being allocated.
        /// </summary>
        static readonly Func<ExecuteDecisionTemplateDef> CreateExecuteDecisionTemplateDef = delegate() { return new ExecuteDecisionTemplateDef(); };

        /// <summary>
        /// The factory decides which instance is filled in, and that instance is returned even when
        /// the element turns out to be empty.
        /// </summary>
        public ExecuteDecisionTemplateDef Read_ExecuteDecisionTemplateDef(NotificationTemplateDef notificationTemplateDef, Func<ExecuteDecisionTemplateDef> getExecuteDecisionTemplateDef) {
            ExecuteDecisionTemplateDef o = getExecuteDecisionTemplateDef();
            if (notificationTemplateDef != null) {
                // With a source object, attributes on the current element are not read at all; the
                // common base properties come from the source instead.
                CopyRuleRepositoryDefBaseProperties(notificationTemplateDef, o);

                o.DisplayName = notificationTemplateDef.DisplayName;
                o.MenuGroup = notificationTemplateDef.MenuGroup;

                foreach (TemplatePlaceholderDef placeholder in notificationTemplateDef.Placeholders) {
                    // The same placeholder objects are reused, not copied; their parent link is
                    // cleared before they go into o.Placeholders.
                    placeholder.SetParent(null);
                    o.Placeholders.Add(placeholder);
                }

                o.TemplateScope = notificationTemplateDef.TemplateScope;
            } else {
                // Without a source, every attribute is offered to the base attribute reader; xmlns
                // declarations are accepted silently, and anything else goes to UnknownNode.
                while (_reader.MoveToNextAttribute()) {
                    if (!Read_RuleRepositoryDefBaseAttribute(o)
                        && !IsXmlnsAttribute(_reader.Name)
                        ) {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                    }
                }
            }
            _reader.MoveToContent();
            // A self-closing element has no children and no end tag, so Skip consumes it and the
            // object keeps only its attribute or copied values.
            if (_reader.IsEmptyElement) {
                _reader.Skip();
                return o;
            }
            _reader.ReadStartElement();// read past the tag line
            _reader.MoveToContent();
            // The loop stops at the closing tag or at the end of input, so each branch must move
            // the reader past the current node or the loop cannot advance.
            while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None
                ) {
                if (_reader.NodeType == XmlNodeType.Element) {
                    // When a source object is given, the base and template element readers are
                    // bypassed because those values were already copied; only the names tested
                    // below are accepted.
                    if (notificationTemplateDef != null || !Read_RuleRepositoryDefBaseElement(o)) {
                        if (notificationTemplateDef != null || !Read_TemplateDefElement(o)) {
                            // These names are compared by local name only, so the namespace of
                            // these children is not checked, unlike the per-entry check inside
                            // Inputs and Outputs.
                            if (notificationTemplateDef != null && _reader.LocalName.Equals("Placeholders", StringComparison.Ordinal)) { Read_TemplateDefPlaceholders(o); }
                            else if (_reader.LocalName.Equals("BusinessLanguagePrototype", StringComparison.Ordinal)) o.BusinessLanguagePrototype = _reader.ReadElementString();
                            else if (_reader.LocalName.Equals("TargetDecisionName", StringComparison.Ordinal)) o.TargetDecisionName = _reader.ReadElementString();
                            else if (_reader.LocalName.Equals("Inputs", StringComparison.Ordinal)) {
                                {
                                    // When ReadNull treats the element as nil, Inputs is left
                                    // unchanged; otherwise the collection is created on first use,
                                    // so <Inputs/> yields an empty, non-null list.
                                    if (!ReadNull()) {
                                        if (o.Inputs == null) o.Inputs = new DefCollection<ExecuteDecisionFieldValueTemplateDef>();
                                        if (_reader.IsEmptyElement) { _reader.Skip(); } else {
                                            _reader.ReadStartElement();
                                            _reader.MoveToContent();
                                            while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None
                                                ) {
                                                if (_reader.NodeType == XmlNodeType.Element) {
                                                    // Only ExecuteDecisionFieldValueTemplateDef children
                                                    // in namespace Ns become entries, in document order;
                                                    // for example, two such children add two items to
                                                    // Inputs.
                                                    if (_reader.LocalName == "ExecuteDecisionFieldValueTemplateDef" && _reader.NamespaceURI == Ns) {
                                                        // Because isNullable is true, a nil child comes back
                                                        // as null, and that null is added to the list as an
                                                        // entry.
                                                        o.Inputs.Add(Read_ExecuteDecisionFieldValueTemplateDef(true, false));
                                                    } else
                                                        UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteDecisionFieldValueTemplateDef");
                                                } else
                                                    UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteDecisionFieldValueTemplateDef");
                                                _reader.MoveToContent();
                                            }
                                            // Consumes the closing Inputs tag so the outer loop
                                            // resumes at the next sibling.
                                            ReadEndElement();
                                        }
                                    }
                                }
                            } else if (_reader.LocalName.Equals("Outputs", StringComparison.Ordinal)) {
                                {
                                    // Outputs follows the same rules as Inputs, writing into
                                    // o.Outputs.
                                    if (!ReadNull()) {
                                        if (o.Outputs == null) o.Outputs = new DefCollection<ExecuteDecisionFieldValueTemplateDef>();
                                        if (_reader.IsEmptyElement) { _reader.Skip(); } else {
                                            _reader.ReadStartElement();
                                            _reader.MoveToContent();
                                            while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None
                                                ) {
                                                if (_reader.NodeType == XmlNodeType.Element) {
                                                    if (_reader.LocalName == "ExecuteDecisionFieldValueTemplateDef" && _reader.NamespaceURI == Ns) {
                                                        o.Outputs.Add(Read_ExecuteDecisionFieldValueTemplateDef(true, false));
                                                    } else
                                                        UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteDecisionFieldValueTemplateDef");
                                                } else
                                                    UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteDecisionFieldValueTemplateDef");
                                                _reader.MoveToContent();
                                            }
                                            ReadEndElement();
                                        }
                                    }
                                }
                            } else
                                UnknownNode(o, "TargetDecisionName, Inputs, Outputs");
                        }
                    }
                }
                else
                    UnknownNode(o, "TargetDecisionName, Inputs, Outputs");
                // Skips whitespace, comments and processing instructions between children, so the
                // loop condition sees the next element or the closing tag.
                _reader.MoveToContent();
            }
            // Consumes the closing tag of the template element itself.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Returns null when CheckNull reports the element as nil; otherwise it builds a new object
        /// from the attributes and the FieldName and Value children.
        /// </summary>
        ExecuteDecisionFieldValueTemplateDef Read_ExecuteDecisionFieldValueTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("ExecuteDecisionFieldValueTemplateDef", isNullable, checkType)) return null;
            ExecuteDecisionFieldValueTemplateDef o = new ExecuteDecisionFieldValueTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o)
                    && !IsXmlnsAttribute(_reader.Name)
                    ) {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            // When MoveToChildElements returns false, there are no children to read, and the
            // object holds only attribute values.
            if (!MoveToChildElements())
                return o;
            while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                if (_reader.NodeType == XmlNodeType.Element) {
                    // Base elements are tried first; FieldName and Value must match both local
                    // name and Ns, and a repeated one overwrites the earlier value.
                    if (!Read_RuleRepositoryDefBaseElement(o)) {
                        if (_reader.LocalName == "FieldName" && _reader.NamespaceURI == Ns) {
                            o.FieldName = _reader.ReadElementString();
                        }
                        else if (_reader.LocalName == "Value" && _reader.NamespaceURI == Ns) {
                            o.Value = _reader.ReadElementString();
                        }
                        else
                            UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:FieldName, http://www.ixbelix.com/XmlSchema/Schema:Value");
                    }
                }
                else
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:FieldName, http://www.ixbelix.com/XmlSchema/Schema:Value");
                _reader.MoveToContent();
            }
            // Consumes the closing tag after the children.
            ReadEndElement();
            return o;
        }
        /// <summary>
        /// Further shared factory delegates, each creating a new instance of its type on every
        /// call.
        /// </summary>
        static readonly Func<ExecuteDecisionActionDef> CreateExecuteDecisionActionDef = delegate() { return new ExecuteDecisionActionDef(); };
        static readonly Func<LanguageRuleDef> CreateLanguageRuleDef = delegate() { return new LanguageRuleDef(); };

        static readonly Func<ActionValueDef> CreateActionValueDef = delegate() { return new ActionValueDef(); };
        /// <summary>
        /// Expected-name text passed to UnknownNode, so a report lists the base elements alongside
        /// the type-specific names, as at the end of Read_ExecuteDecisionFieldValueTemplateDef.
        /// </summary>
        static readonly string UnknownRuleRepositoryDefBaseElementNames = "http://www.ixbelix.com/XmlSchema/Schema:Notes, http://www.ixbelix.com/XmlSchema/Schema:AssignedCategories, http://www.ixbelix.com/XmlSchema/Schema:Comments, http://www.ixbelix.com/XmlSchema/Schema:Attributes, http://www.ixbelix.com/XmlSchema/Schema:SecurityPermissions";
        /// <summary>
        /// Expected-name text in the same form for the template definition's own child elements.
        /// </summary>
        static readonly string UnknownTemplateDefElementNames = "http://www.ixbelix.com/XmlSchema/Schema:DisplayName, http://www.ixbelix.com/XmlSchema/Schema:MenuGroup, http://www.ixbelix.com/XmlSchema/Schema:BusinessLanguagePrototype, http://www.ixbelix.com/XmlSchema/Schema:Placeholders, http://www.ixbelix.com/XmlSchema/Schema:TemplateScope";
    }
}
#pragma warning restore 1591
