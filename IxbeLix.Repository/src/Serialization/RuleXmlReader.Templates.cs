/*
 * Turns XML elements of the rule repository schema into impersonation, template and parameter
 * definition objects, with one private reader method per type, all driving the shared _reader
 * cursor of the partial RuleXmlReader. Most object readers follow one order: CheckNull may cut the
 * read short with null, then attributes are offered to Read_RuleRepositoryDefBaseAttribute. Child
 * elements are offered first to the shared base reader, then to Read_TemplateDefElement for
 * template types, and only then matched by local name and the Ns namespace. Nested lists such as
 * Parameters, MemberValues and InputValues are read in place, item by item, and anything unmatched
 * goes to UnknownNode with the names the method expects. The notification reader can hand off to a
 * second RuleXmlReader built over XML stored in a reserved attribute group.
 */
namespace IxbeLix.Repository.Serialization {
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using IxbeLix.Repository;
    using System.ComponentModel;
    using IxbeLix.Repository.Serialization;
    
    
    internal sealed partial class RuleXmlReader {

        /// <summary>
        /// Reads one entity impersonation element at the current reader position and returns the
        /// populated object, or null when CheckNull reports a null case; both flags are passed
        /// straight through to CheckNull.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.EntityImpersonationDef Read_EntityImpersonationDef(bool isNullable, bool checkType) {
            // CheckNull gets the type name plus both flags; when it returns true nothing more of
            // the element is read here and null goes back to the caller.
            if (CheckNull("EntityImpersonationDef", isNullable, checkType)) {
                return null;
            }
            // The object is created before any attribute is read so that the attribute helper and
            // the element helper can both fill in its base fields.
            IxbeLix.Repository.Vocabulary.EntityImpersonationDef o = new IxbeLix.Repository.Vocabulary.EntityImpersonationDef();
            // MoveToNextAttribute walks the start tag's attributes in document order and returns
            // false after the last one, so every attribute is handled before any child content is
            // looked at.
            while (_reader.MoveToNextAttribute()) {
                // Base attributes are tried first, and namespace declarations pass without being
                // stored; any other attribute, for example one named Foo, goes to UnknownNode with
                // the names the base accepts.
                if (!(Read_RuleRepositoryDefBaseAttribute(o) || IsXmlnsAttribute(_reader.Name))) {
                    UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            // When MoveToChildElements returns false there is no child content to walk, so the
            // object is returned holding only its attribute values and ReadEndElement is not
            // reached from this method.
            if (!MoveToChildElements()) {
                return o;
            }
            // Loops over children until the closing tag or the end of input. MoveToContent does
            // not move off a content node it already sits on, so each branch must consume the node
            // under the cursor or the loop would see it again.
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Shared base elements get the first look; only when
                    // Read_RuleRepositoryDefBaseElement returns false is the element matched
                    // against this type's own names.
                    if (!Read_RuleRepositoryDefBaseElement(o)) {
                        // Both the local name and the namespace must match, so an EntityName
                        // element in a different namespace falls through to UnknownNode.
                        if (((_reader.LocalName == "EntityName") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // ReadElementString returns the element's text and moves past its end
                            // tag, and it throws if EntityName holds child elements; a second
                            // EntityName overwrites the first.
                            o.EntityName = _reader.ReadElementString();
                        }
                        else {
                            // The expected-names text handed to UnknownNode is the base element
                            // list with this type's one qualified name appended after a comma.
                            UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:EntityName"));
                        }
                    }
                }
                else {
                    // Non-element children, such as text between elements, land here with the same
                    // expected-names list.
                    UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:EntityName"));
                }
                // Skips whitespace, comments and processing instructions so the loop test sees the
                // next element or the closing tag.
                _reader.MoveToContent();
            }
            // Consumes the closing tag, leaving the reader on whatever follows this element inside
            // its parent.
            ReadEndElement();
            // The object is returned even if no own element appeared, so EntityName may still hold
            // whatever the constructor gave it.
            return o;
        }
        
        /// <summary>
        /// Same shape as the entity reader, but its single own child is a nested Category element
        /// read as an object rather than as text.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.CategoryImpersonationDef Read_CategoryImpersonationDef(bool isNullable, bool checkType) {
            if (CheckNull("CategoryImpersonationDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.Vocabulary.CategoryImpersonationDef o = new IxbeLix.Repository.Vocabulary.CategoryImpersonationDef();
            while (_reader.MoveToNextAttribute()) {
                if (!(Read_RuleRepositoryDefBaseAttribute(o) || IsXmlnsAttribute(_reader.Name))) {
                    UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!Read_RuleRepositoryDefBaseElement(o)) {
                        if (((_reader.LocalName == "Category") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Category is read with isNullable false and checkType true, unlike
                            // list items, which pass true for both; a later Category element
                            // replaces an earlier one.
                            o.Category = Read_TemplateCategory(false, true);
                        }
                        else {
                            UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Category"));
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Category"));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a category element that carries no data of its own: every non-namespace attribute
        /// and every child node goes to UnknownNode and no property is set, so the caller gets a
        /// default TemplateCategory whenever CheckNull does not return null.
        /// </summary>
        private IxbeLix.Repository.Templates.Categories.TemplateCategory Read_TemplateCategory(bool isNullable, bool checkType) {
            if (CheckNull("TemplateCategory", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.Templates.Categories.TemplateCategory o = new IxbeLix.Repository.Templates.Categories.TemplateCategory();
            while (_reader.MoveToNextAttribute()) {
                // Unlike the other readers there is no base-attribute helper here; only xmlns
                // declarations pass silently.
                if (!IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            // When child content exists it is only drained through UnknownNode, and none of it
            // reaches the returned object.
            if (!MoveToChildElements()) {
                return o;
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // The expected list is empty because no child element is recognised; an
                    // element and a text node are reported the same way.
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps a selection mode's text to its enum value by exact, case-sensitive match: "Token"
        /// yields Token, while "token" or " Token" with a leading space reaches the default branch.
        /// The exception built by CreateUnknownConstantException is thrown there, so an
        /// unrecognised value stops the read instead of producing a default.
        /// </summary>
        private static IxbeLix.Repository.Vocabulary.TemplateSelectionMode Read_TemplateSelectionMode(string s) {
            switch (s) {
                case @"Template":
                    return IxbeLix.Repository.Vocabulary.TemplateSelectionMode.Template;
                case @"Token":
                    return IxbeLix.Repository.Vocabulary.TemplateSelectionMode.Token;
                default:
                    throw CreateUnknownConstantException(s, typeof(IxbeLix.Repository.Vocabulary.TemplateSelectionMode));
            }
        }
        
        /// <summary>
        /// Reads an assignment template: after base elements, template elements are tried through
        /// Read_TemplateDefElement, then the two expression prototype strings are matched.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.AssignmentTemplateDef Read_AssignmentTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("AssignmentTemplateDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.Vocabulary.AssignmentTemplateDef o = new IxbeLix.Repository.Vocabulary.AssignmentTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!(Read_RuleRepositoryDefBaseAttribute(o) || IsXmlnsAttribute(_reader.Name))) {
                    UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // The || stops at the first helper that claims the element, so a name known to
                    // both helpers is taken by the base one and Read_TemplateDefElement never sees
                    // it.
                    if (!(Read_RuleRepositoryDefBaseElement(o) 
                                || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "TargetExpressionPrototype") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // The prototype is stored as raw text and is not parsed or checked
                            // here.
                            o.TargetExpressionPrototype = _reader.ReadElementString();
                        }
                        else {
                            if (((_reader.LocalName == "ValueExpressionPrototype") 
                                        && (_reader.NamespaceURI == Ns))) {
                                // ValueExpressionPrototype is independent of
                                // TargetExpressionPrototype; either one may be absent and then
                                // keeps whatever the constructor set.
                                o.ValueExpressionPrototype = _reader.ReadElementString();
                            }
                            else {
                                // The expected list joins three parts with ", ": base names,
                                // template names, then the two prototype names.
                                UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                                + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetExpressionPrototype, http://www.ixbelix.com/XmlSchema/Schema:ValueExpressionPrototype"))));
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                    + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetExpressionPrototype, http://www.ixbelix.com/XmlSchema/Schema:ValueExpressionPrototype"))));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a template that runs a ruleset per collection member: besides base and template
        /// elements it takes a target ruleset name, a Parameters list, a target collection name and
        /// a filter prototype, in any order.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef Read_ExecuteMemberRulesetTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("ExecuteMemberRulesetTemplateDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef o = new IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!(Read_RuleRepositoryDefBaseAttribute(o) || IsXmlnsAttribute(_reader.Name))) {
                    UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) 
                                || Read_TemplateDefElement(o))) {
                        // TargetRulesetName is stored as text; no lookup of a ruleset by that name
                        // is made here.
                        if (((_reader.LocalName == "TargetRulesetName") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.TargetRulesetName = _reader.ReadElementString();
                        }
                        else {
                            if (((_reader.LocalName == "Parameters") 
                                        && (_reader.NamespaceURI == Ns))) {
                                // ReadNull decides whether Parameters is marked nil; in that case
                                // the existing Parameters value is left untouched and may still be
                                // null.
                                if (!ReadNull()) {
                                    // The collection is created only when absent and then reused,
                                    // so two Parameters elements in one template append into one
                                    // list instead of replacing it.
                                    if ((o.Parameters == null)) {
                                        o.Parameters = new IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDefCollection();
                                    }
                                    // An empty <Parameters/> has no end tag for ReadEndElement to
                                    // consume, so it is skipped whole, leaving an empty but
                                    // non-null collection.
                                    if (_reader.IsEmptyElement) {
                                        _reader.Skip();
                                    }
                                    else {
                                        // Enters the list wrapper so the inner loop starts on its
                                        // first child.
                                        _reader.ReadStartElement();
                                        _reader.MoveToContent();
                                        while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                    && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                            if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                                if (((_reader.LocalName == "ExecuteRulesetParameterDef") 
                                                            && (_reader.NamespaceURI == Ns))) {
                                                    // Items are read with isNullable true, and whatever
                                                    // the item reader returns, null included, is added,
                                                    // so the list can hold null entries.
                                                    o.Parameters.Add(Read_ExecuteRulesetParameterDef(true, true));
                                                }
                                                else {
                                                    // UnknownNode is passed null rather than o here,
                                                    // since the stray node sits inside the list wrapper
                                                    // and not directly in the template.
                                                    UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteRulesetParameterDef");
                                                }
                                            }
                                            else {
                                                UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteRulesetParameterDef");
                                            }
                                            _reader.MoveToContent();
                                        }
                                        // Closes the Parameters wrapper so the outer loop
                                        // continues with the template's next child.
                                        ReadEndElement();
                                    }
                                }
                            }
                            else {
                                if (((_reader.LocalName == "TargetCollectionName") 
                                            && (_reader.NamespaceURI == Ns))) {
                                    o.TargetCollectionName = _reader.ReadElementString();
                                }
                                else {
                                    if (((_reader.LocalName == "FilteredByPrototype") 
                                                && (_reader.NamespaceURI == Ns))) {
                                        // FilteredByPrototype is kept as raw text, like the other
                                        // prototype strings.
                                        o.FilteredByPrototype = _reader.ReadElementString();
                                    }
                                    else {
                                        // This expected list names the four own elements in the
                                        // same order the if chain tests them.
                                        UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                                        + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetRulesetName, http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionName, http://www.ixbelix.com/XmlSchema/Schema:FilteredByPrototype"))));
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                    + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetRulesetName, http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionName, http://www.ixbelix.com/XmlSchema/Schema:FilteredByPrototype"))));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one parameter of a ruleset call, a field name and the prototype text for its value
        /// besides base data; it is called for each ExecuteRulesetParameterDef item inside a
        /// Parameters list.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDef Read_ExecuteRulesetParameterDef(bool isNullable, bool checkType) {
            if (CheckNull("ExecuteRulesetParameterDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDef o = new IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDef();
            while (_reader.MoveToNextAttribute()) {
                if (!(Read_RuleRepositoryDefBaseAttribute(o) || IsXmlnsAttribute(_reader.Name))) {
                    UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!Read_RuleRepositoryDefBaseElement(o)) {
                        if (((_reader.LocalName == "FieldName") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // The field name is stored as text; a repeated FieldName element
                            // overwrites the earlier value.
                            o.FieldName = _reader.ReadElementString();
                        }
                        else {
                            if (((_reader.LocalName == "FieldValuePrototype") 
                                        && (_reader.NamespaceURI == Ns))) {
                                // The value prototype stays unparsed text, independent of
                                // FieldName.
                                o.FieldValuePrototype = _reader.ReadElementString();
                            }
                            else {
                                UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:FieldName, http://www.ixbelix.com/XmlSchema/Schema:FieldValuePrototype"));
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:FieldName, http://www.ixbelix.com/XmlSchema/Schema:FieldValuePrototype"));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a plain ruleset call template; Parameters are handled as in the member-ruleset
        /// reader, but there is no collection name or filter, so those two elements go to
        /// UnknownNode here.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.ExecuteRulesetTemplateDef Read_ExecuteRulesetTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("ExecuteRulesetTemplateDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.Vocabulary.ExecuteRulesetTemplateDef o = new IxbeLix.Repository.Vocabulary.ExecuteRulesetTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!(Read_RuleRepositoryDefBaseAttribute(o) || IsXmlnsAttribute(_reader.Name))) {
                    UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) 
                                || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "TargetRulesetName") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.TargetRulesetName = _reader.ReadElementString();
                        }
                        else {
                            if (((_reader.LocalName == "Parameters") 
                                        && (_reader.NamespaceURI == Ns))) {
                                // A nil Parameters leaves the property as it was, an empty element
                                // gives an empty collection, and otherwise each item element is
                                // appended in document order.
                                if (!ReadNull()) {
                                    if ((o.Parameters == null)) {
                                        o.Parameters = new IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDefCollection();
                                    }
                                    if (_reader.IsEmptyElement) {
                                        _reader.Skip();
                                    }
                                    else {
                                        _reader.ReadStartElement();
                                        _reader.MoveToContent();
                                        while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                    && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                            if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                                if (((_reader.LocalName == "ExecuteRulesetParameterDef") 
                                                            && (_reader.NamespaceURI == Ns))) {
                                                    o.Parameters.Add(Read_ExecuteRulesetParameterDef(true, true));
                                                }
                                                else {
                                                    UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteRulesetParameterDef");
                                                }
                                            }
                                            else {
                                                UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteRulesetParameterDef");
                                            }
                                            _reader.MoveToContent();
                                        }
                                        ReadEndElement();
                                    }
                                }
                            }
                            else {
                                // The expected list has only two own names, TargetRulesetName and
                                // Parameters, after the base and template lists.
                                UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                                + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetRulesetName, http://www.ixbelix.com/XmlSchema/Schema:Parameters"))));
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                    + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetRulesetName, http://www.ixbelix.com/XmlSchema/Schema:Parameters"))));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a template that adds a member to a collection: two prototype strings, a
        /// MemberValues list of assignments and a CopyMode value, besides base and template
        /// elements.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.AddCollectionMemberTemplateDef Read_AddCollectionMemberTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("AddCollectionMemberTemplateDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.Vocabulary.AddCollectionMemberTemplateDef o = new IxbeLix.Repository.Vocabulary.AddCollectionMemberTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!(Read_RuleRepositoryDefBaseAttribute(o) || IsXmlnsAttribute(_reader.Name))) {
                    UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) 
                                || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "TargetCollectionPrototype") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.TargetCollectionPrototype = _reader.ReadElementString();
                        }
                        else {
                            if (((_reader.LocalName == "ExistingEntityFieldPrototype") 
                                        && (_reader.NamespaceURI == Ns))) {
                                o.ExistingEntityFieldPrototype = _reader.ReadElementString();
                            }
                            else {
                                if (((_reader.LocalName == "MemberValues") 
                                            && (_reader.NamespaceURI == Ns))) {
                                    if (!ReadNull()) {
                                        // As with Parameters, the list is created only if absent,
                                        // so repeated MemberValues elements accumulate into one
                                        // collection.
                                        if ((o.MemberValues == null)) {
                                            o.MemberValues = new IxbeLix.Repository.Vocabulary.CollectionMemberValueAssignmentDefCollection();
                                        }
                                        if (_reader.IsEmptyElement) {
                                            _reader.Skip();
                                        }
                                        else {
                                            _reader.ReadStartElement();
                                            _reader.MoveToContent();
                                            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                                    if (((_reader.LocalName == "CollectionMemberValueAssignmentDef") 
                                                                && (_reader.NamespaceURI == Ns))) {
                                                        // Each assignment item is parsed by
                                                        // Read_CollectionMemberValueAssignmentDef with
                                                        // isNullable true and appended in document order.
                                                        o.MemberValues.Add(Read_CollectionMemberValueAssignmentDef(true, true));
                                                    }
                                                    else {
                                                        UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:CollectionMemberValueAssignmentDef");
                                                    }
                                                }
                                                else {
                                                    UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:CollectionMemberValueAssignmentDef");
                                                }
                                                _reader.MoveToContent();
                                            }
                                            ReadEndElement();
                                        }
                                    }
                                }
                                else {
                                    if (((_reader.LocalName == "CopyMode") 
                                                && (_reader.NamespaceURI == Ns))) {
                                        // The CopyMode text is read first and then converted by
                                        // Read_CopyMode, so the element must hold plain text; a
                                        // CopyMode with child elements makes ReadElementString
                                        // throw.
                                        o.CopyMode = Read_CopyMode(_reader.ReadElementString());
                                    }
                                    else {
                                        // Reached by any element that matched no earlier test,
                                        // including a CopyMode element in a namespace other than
                                        // Ns.
                                        UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                                        + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionPrototype, http://www.ixbelix.com/XmlSchema/Schema:ExistingEntityFieldPrototype, http://www.ixbelix.com/XmlSchema/Schema:MemberValues, http://www.ixbelix.com/XmlSchema/Schema:CopyMode"))));
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                    + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionPrototype, http://www.ixbelix.com/XmlSchema/Schema:ExistingEntityFieldPrototype, http://www.ixbelix.com/XmlSchema/Schema:MemberValues, http://www.ixbelix.com/XmlSchema/Schema:CopyMode"))));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one value assignment inside MemberValues: the member name and the prototype text
        /// for the member's value, besides base data.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.CollectionMemberValueAssignmentDef Read_CollectionMemberValueAssignmentDef(bool isNullable, bool checkType) {
            if (CheckNull("CollectionMemberValueAssignmentDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.Vocabulary.CollectionMemberValueAssignmentDef o = new IxbeLix.Repository.Vocabulary.CollectionMemberValueAssignmentDef();
            while (_reader.MoveToNextAttribute()) {
                if (!(Read_RuleRepositoryDefBaseAttribute(o) || IsXmlnsAttribute(_reader.Name))) {
                    UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!Read_RuleRepositoryDefBaseElement(o)) {
                        if (((_reader.LocalName == "MemberName") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.MemberName = _reader.ReadElementString();
                        }
                        else {
                            if (((_reader.LocalName == "MemberValuePrototype") 
                                        && (_reader.NamespaceURI == Ns))) {
                                o.MemberValuePrototype = _reader.ReadElementString();
                            }
                            else {
                                UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:MemberName, http://www.ixbelix.com/XmlSchema/Schema:MemberValuePrototype"));
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:MemberName, http://www.ixbelix.com/XmlSchema/Schema:MemberValuePrototype"));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a notification template and returns it as the base DefTemplateBaseDef type, since
        /// the result may be replaced by an execute-decision template built from embedded XML; the
        /// delegate is only passed on to that nested read.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.DefTemplateBaseDef Read_NotificationTemplateDef(bool isNullable, bool checkType, Func<IxbeLix.Repository.Vocabulary.ExecuteDecisionTemplateDef> getExecuteDecisionTemplateDef) {
            if (CheckNull("NotificationTemplateDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.Vocabulary.NotificationTemplateDef o = new IxbeLix.Repository.Vocabulary.NotificationTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!(Read_RuleRepositoryDefBaseAttribute(o) || IsXmlnsAttribute(_reader.Name))) {
                    UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) 
                                || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "NotificationType") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // The NotificationType text is converted by Read_NotificationType
                            // after ReadElementString has consumed the element.
                            o.NotificationType = Read_NotificationType(_reader.ReadElementString());
                        }
                        else {
                            if (((_reader.LocalName == "AllowMultipleNotifications") 
                                        && (_reader.NamespaceURI == Ns))) {
                                // XmlConvert.ToBoolean accepts true, false, 1 and 0 after trimming
                                // whitespace and throws FormatException for anything else, such as
                                // True or yes.
                                o.AllowMultipleNotifications = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                            }
                            else {
                                if (((_reader.LocalName == "MessagePrototype") 
                                            && (_reader.NamespaceURI == Ns))) {
                                    o.MessagePrototype = _reader.ReadElementString();
                                }
                                else {
                                    if (((_reader.LocalName == "FieldName") 
                                                && (_reader.NamespaceURI == Ns))) {
                                        o.FieldName = _reader.ReadElementString();
                                    }
                                    else {
                                        UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                                        + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:NotificationType, http://www.ixbelix.com/XmlSchema/Schema:AllowMultipleNotifications, http://www.ixbelix.com/XmlSchema/Schema:MessagePrototype, http://www.ixbelix.com/XmlSchema/Schema:FieldName"))));
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                    + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:NotificationType, http://www.ixbelix.com/XmlSchema/Schema:AllowMultipleNotifications, http://www.ixbelix.com/XmlSchema/Schema:MessagePrototype, http://www.ixbelix.com/XmlSchema/Schema:FieldName"))));
                }
                _reader.MoveToContent();
            }
            // The closing tag is consumed before the embedded-XML check, so the outer reader is
            // already past this notification whichever object is returned.
            ReadEndElement();
            // The stored ExecuteDecisionTemplateDef XML is considered only when the reserved
            // attribute group exists on the object.
            if (o.Attributes.Contains(IxbeLix.Repository.RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey)) {
                // Takes the ExecuteDecisionTemplateDef entry from inside the reserved group; its
                // value is treated as XML text below.
                string edtXml = o.Attributes[IxbeLix.Repository.RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["ExecuteDecisionTemplateDef"];
                // A null, empty or whitespace-only value means there is nothing to parse, and the
                // notification object itself is returned.
                if (!string.IsNullOrWhiteSpace(edtXml)) {
                    // The stored text is parsed from a string by a fresh XmlReader and a second
                    // RuleXmlReader, so the outer _reader does not move during this nested read.
                    using (var textReader = new System.IO.StringReader(edtXml)) {
                        using (var xmlReader = XmlReader.Create(textReader)) {
                            var reader = new IxbeLix.Repository.Serialization.RuleXmlReader(xmlReader);
                            // The notification read so far is passed in along with the delegate,
                            // and whatever Read_ExecuteDecisionTemplateDef returns becomes the
                            // result; both using blocks dispose their readers after that call
                            // returns.
                            return reader.Read_ExecuteDecisionTemplateDef(o, getExecuteDecisionTemplateDef);
                        }
                    }
                }
            }
            return o;
        }
        
        /// <summary>
        /// Reads a template that calls a REST service operation: the operation text, a return-value
        /// name, a return-value field read as a CalcDef object, and an InputValues list, besides
        /// base and template elements.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.ExecuteRestServiceTemplateDef Read_ExecuteRestServiceTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("ExecuteRestServiceTemplateDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.Vocabulary.ExecuteRestServiceTemplateDef o = new IxbeLix.Repository.Vocabulary.ExecuteRestServiceTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!(Read_RuleRepositoryDefBaseAttribute(o) || IsXmlnsAttribute(_reader.Name))) {
                    UnknownNode(((object)(o)), UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) 
                                || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "Operation") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // The operation is kept as plain text from the element.
                            o.Operation = _reader.ReadElementString();
                        }
                        else {
                            if (((_reader.LocalName == "AssignReturnValueToName") 
                                        && (_reader.NamespaceURI == Ns))) {
                                o.AssignReturnValueToName = _reader.ReadElementString();
                            }
                            else {
                                if (((_reader.LocalName == "AssignReturnValueToField") 
                                            && (_reader.NamespaceURI == Ns))) {
                                    // AssignReturnValueToField is a nested object read by
                                    // Read_CalcDef with isNullable false, not a text value like
                                    // its neighbour AssignReturnValueToName.
                                    o.AssignReturnValueToField = Read_CalcDef(false, true);
                                }
                                else {
                                    if (((_reader.LocalName == "InputValues") 
                                                && (_reader.NamespaceURI == Ns))) {
                                        // Nil leaves InputValues as it was; otherwise a collection
                                        // is created if absent and reused, so repeated InputValues
                                        // elements accumulate.
                                        if (!ReadNull()) {
                                            if ((o.InputValues == null)) {
                                                o.InputValues = new IxbeLix.Repository.RuleElements.ExecuteRestServiceActionParameterValueDefCollection();
                                            }
                                            if (_reader.IsEmptyElement) {
                                                _reader.Skip();
                                            }
                                            else {
                                                _reader.ReadStartElement();
                                                _reader.MoveToContent();
                                                while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                            && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                                    if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                                        if (((_reader.LocalName == "ExecuteRestServiceActionParameterValueDef") 
                                                                    && (_reader.NamespaceURI == Ns))) {
                                                            // Each ExecuteRestServiceActionParameterValueDef
                                                            // child is appended in document order; any other
                                                            // child of InputValues goes to UnknownNode with null
                                                            // as the object.
                                                            o.InputValues.Add(Read_ExecuteRestServiceActionParameterValueDef(true, true));
                                                        }
                                                        else {
                                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteRestServiceActionParameterValueDef");
                                                        }
                                                    }
                                                    else {
                                                        UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteRestServiceActionParameterValueDef");
                                                    }
                                                    _reader.MoveToContent();
                                                }
                                                ReadEndElement();
                                            }
                                        }
                                    }
                                    else {
                                        UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                                        + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Operation, http://www.ixbelix.com/XmlSchema/Schema:AssignReturnValueToName, http://www.ixbelix.com/XmlSchema/Schema:AssignReturnValueToField, http://www.ixbelix.com/XmlSchema/Schema:InputValues"))));
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), (UnknownRuleRepositoryDefBaseElementNames + (", " 
                                    + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Operation, http://www.ixbelix.com/XmlSchema/Schema:AssignReturnValueToName, http://www.ixbelix.com/XmlSchema/Schema:AssignReturnValueToField, http://www.ixbelix.com/XmlSchema/Schema:InputValues"))));
                }
                _reader.MoveToContent();
            }
            // Consumes the template's closing tag after the own elements have been handled, in any
            // order and any number of times.
            ReadEndElement();
            return o;
        }
    }
}
