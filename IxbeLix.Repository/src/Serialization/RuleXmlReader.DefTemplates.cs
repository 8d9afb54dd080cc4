/*
 * Turns XML elements of the rule schema into template definition objects, one reader method per
 * type, all sharing the pull cursor _reader and the namespace Ns. Each method expects the cursor
 * on its type's start element, creates the object, offers each attribute to the shared
 * base-attribute reader, then walks the child elements. Each child goes first to the base-element
 * reader, then (for templates) to the template-element reader, and only then to the method's own
 * names. Nested objects and lists are read by calling other reader methods, which leave the cursor
 * past what they consumed so the loops can continue. The ActivateRuleSetTemplateDefBase reader
 * builds no object itself; it dispatches on xsi:type to one of the two concrete ruleset readers.
 */
using System;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace IxbeLix.Repository.Serialization {
#pragma warning disable 1591

    /// <summary>
    /// Represents a Reader that will deserilize a Rule from Xml.
    /// </summary>
    internal sealed partial class RuleXmlReader {
        
        /// <summary>
        /// Reads a method-execution template: base and template elements, then AliasName,
        /// MethodName, a ParameterValues list and a nested MethodReturnAssignTo object, accepted in
        /// any order.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteMethodTemplateDef Read_ExecuteMethodTemplateDef(bool isNullable, bool checkType) {
            // A true result from CheckNull ends the read with null before any object exists;
            // isNullable and checkType are passed straight through to it.
            if (CheckNull("ExecuteMethodTemplateDef", isNullable, checkType)) { return null; }
            IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteMethodTemplateDef o = new IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteMethodTemplateDef();
            // Walks every attribute on the start element; the cursor sits on attributes until
            // MoveToChildElements moves it on.
            while (_reader.MoveToNextAttribute()) {
                // The base reader is tried first. An attribute it does not claim and that
                // IsXmlnsAttribute rejects is reported, so namespace declarations pass silently
                // while any other stray attribute goes to UnknownNode.
                if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            // A false result means there is no child content to walk, for example a self-closing
            // element, so the object is returned with only its attribute values and ReadEndElement
            // is not called.
            if (!MoveToChildElements()) {
                return o;
            }
            // Stops at the element's closing tag, or at None when input runs out, so a truncated
            // document cannot keep the loop running.
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Because || short-circuits, the template-element reader sees a child only
                    // when the base reader did not take it; a name known to both is always given
                    // to the base reader.
                    if (!(Read_RuleRepositoryDefBaseElement(o) || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "AliasName") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // ReadElementString returns the text and moves past the end tag; if
                            // AliasName appears twice, the second value overwrites the first.
                            o.AliasName = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "MethodName") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.MethodName = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "ParameterValues") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // A nil ParameterValues wrapper adds nothing, and the collection keeps
                            // whatever it already holds.
                            if (!ReadNull()) {
                                // An empty wrapper such as <ParameterValues/> must be skipped.
                                // ReadStartElement would move past it, and the inner loop would
                                // then treat the following siblings as list items until the
                                // parent's end tag.
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else 
                                {
                                    // Consumes the wrapper's start tag; MoveToContent then skips
                                    // whitespace and comments to the first item or to the closing
                                    // tag.
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "ExecuteMethodActionParamDef") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Each item is read with isNullable and checkType
                                                // true, so nil marks and xsi:type are handled inside
                                                // the item reader. Items are appended in document
                                                // order, and a second ParameterValues wrapper
                                                // appends to the same collection rather than
                                                // replacing it.
                                                o.ParameterValues.Add(Read_ExecuteMethodActionParamDef(true, true));
                                            }
                                            else {
                                                // An element with any other name inside the wrapper
                                                // is reported with no owner object and with the one
                                                // name the list accepts.
                                                UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteMethodActionParamDef");
                                            }
                                        }
                                        else {
                                            // Non-element content inside the wrapper, such as
                                            // text, is reported the same way.
                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteMethodActionParamDef");
                                        }
                                        _reader.MoveToContent();
                                    }
                                    // Closes the wrapper so the outer loop resumes at the next
                                    // sibling of ParameterValues.
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (((_reader.LocalName == "MethodReturnAssignTo") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Called with isNullable false, so a nil mark on MethodReturnAssignTo
                            // is not turned into null by the nullable path; a repeated element
                            // replaces the earlier object.
                            o.MethodReturnAssignTo = Read_ReturnValueDef(false, true);
                        }
                        else {
                            // The expected-name list is built in the order names are checked: base
                            // names, template names, then the four elements of this type.
                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + (", http://www.ixbelix.com/XmlSchema/Schema:AliasName, http://www.ixbelix.com/XmlSchema/Schema:MethodName, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues" + ", http://www.ixbelix.com/XmlSchema/Schema:MethodReturnAssignTo")))));
                        }
                    }
                }
                else {
                    // Text or other non-element content directly inside the template is reported
                    // with the same list of accepted names.
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + (", http://www.ixbelix.com/XmlSchema/Schema:AliasName, http://www.ixbelix.com/XmlSchema/Schema:MethodName, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues" + ", http://www.ixbelix.com/XmlSchema/Schema:MethodReturnAssignTo")))));
                }
                // Skips whitespace and comments so the loop test sees the next element or the
                // closing tag.
                _reader.MoveToContent();
            }
            // Consumes this template's end tag, leaving the caller's cursor just after the whole
            // element.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a return-value definition. Only base elements and ArgValue are accepted, with no
        /// template-element step, since this is not a template type.
        /// </summary>
        private IxbeLix.Repository.RuleElements.ReturnValueDef Read_ReturnValueDef(bool isNullable, bool checkType) {
            if (CheckNull("ReturnValueDef", isNullable, checkType)) { return null; }
            IxbeLix.Repository.RuleElements.ReturnValueDef o = new IxbeLix.Repository.RuleElements.ReturnValueDef();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Only the base-element reader is consulted before ArgValue is matched.
                    if (!Read_RuleRepositoryDefBaseElement(o)) {
                        if (((_reader.LocalName == "ArgValue") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // ArgValue is built by Read_CalcDef with isNullable false; a second
                            // ArgValue element replaces the first.
                            o.ArgValue = Read_CalcDef(false, true);
                        }
                        else {
                            // The accepted names listed here are the base element names plus
                            // ArgValue.
                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:ArgValue"));
                        }
                    }
                }
                else {
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:ArgValue"));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a clear-collection template: base and template elements plus one string,
        /// TargetCollectionPrototype, taken verbatim from the element text.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.ClearCollectionTemplateDef Read_ClearCollectionTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("ClearCollectionTemplateDef", isNullable, checkType)) { return null; }
            IxbeLix.Repository.Vocabulary.ClearCollectionTemplateDef o = new IxbeLix.Repository.Vocabulary.ClearCollectionTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "TargetCollectionPrototype") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Stored as read, with no lookup of the named collection here; a
                            // repeated element keeps the last value.
                            o.TargetCollectionPrototype = _reader.ReadElementString();
                        }
                        else {
                            // Lists base names, template names and TargetCollectionPrototype as
                            // the accepted children.
                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionPrototype"))));
                        }
                    }
                }
                else {
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionPrototype"))));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads an SQL-query template. This type has the most children of any here: three strings,
        /// two lists and two booleans, in any order and each optional.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteSqlQueryTemplateDef Read_ExecuteSqlQueryTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("ExecuteSqlQueryTemplateDef", isNullable, checkType)) { return null; }
            IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteSqlQueryTemplateDef o = new IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteSqlQueryTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "SqlQuery") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // The query text is stored exactly as read, with no parsing or
                            // parameter checks at this stage.
                            o.SqlQuery = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "DefaultReturnValue") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // DefaultReturnValue is kept as a string; any typing of it happens
                            // elsewhere.
                            o.DefaultReturnValue = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "ParameterValues") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Same wrapper pattern as the method template: nil adds nothing, empty
                            // is skipped, otherwise items are read until the wrapper's end tag.
                            if (!ReadNull()) {
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else 
                                {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "ExecuteSqlQueryActionParameterValueDef") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Each ExecuteSqlQueryActionParameterValueDef item
                                                // is appended in document order to the collection
                                                // the object already holds.
                                                o.ParameterValues.Add(Read_ExecuteSqlQueryActionParameterValueDef(true, true));
                                            }
                                            else {
                                                UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteSqlQueryActionParameterValueDef");
                                            }
                                        }
                                        else {
                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteSqlQueryActionParameterValueDef");
                                        }
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (((_reader.LocalName == "QueryReturnAssignTo") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // QueryReturnAssignTo is a plain string here, unlike
                            // MethodReturnAssignTo, which is read as a nested object.
                            o.QueryReturnAssignTo = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "ColumnMappings") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // ColumnMappings follows the same wrapper rules: nil adds nothing,
                            // <ColumnMappings/> adds nothing, and a second wrapper appends more
                            // pairs.
                            if (!ReadNull()) {
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else 
                                {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "NameExpressionPairDef") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Each NameExpressionPairDef is read as a nullable,
                                                // type-checked item and appended.
                                                o.ColumnMappings.Add(Read_NameExpressionPairDef(true, true));
                                            }
                                            else {
                                                UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:NameExpressionPairDef");
                                            }
                                        }
                                        else {
                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:NameExpressionPairDef");
                                        }
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (((_reader.LocalName == "ReturnFirstRow") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // XmlConvert.ToBoolean accepts only XML Schema booleans. For example,
                            // "true" or "1" gives true and "false" or "0" gives false, while "yes"
                            // throws FormatException and aborts the whole read.
                            o.ReturnFirstRow = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else if (((_reader.LocalName == "AppendToTargetCollection") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Same parsing rules as ReturnFirstRow; a missing element leaves the
                            // property at its constructed value.
                            o.AppendToTargetCollection = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else {
                            // Lists base names, template names and all seven element names of this
                            // type in the order they are tested.
                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + (", http://www.ixbelix.com/XmlSchema/Schema:SqlQuery, http://www.ixbelix.com/XmlSchema/Schema:DefaultReturnValue, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues" + (", http://www.ixbelix.com/XmlSchema/Schema:QueryReturnAssignTo, http://www.ixbelix.com/XmlSchema/Schema:ColumnMappings, http://www.ixbelix.com/XmlSchema/Schema:ReturnFirstRow" + ", http://www.ixbelix.com/XmlSchema/Schema:AppendToTargetCollection"))))));
                        }
                    }
                }
                else {
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + (", http://www.ixbelix.com/XmlSchema/Schema:SqlQuery, http://www.ixbelix.com/XmlSchema/Schema:DefaultReturnValue, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues" + (", http://www.ixbelix.com/XmlSchema/Schema:QueryReturnAssignTo, http://www.ixbelix.com/XmlSchema/Schema:ColumnMappings, http://www.ixbelix.com/XmlSchema/Schema:ReturnFirstRow" + ", http://www.ixbelix.com/XmlSchema/Schema:AppendToTargetCollection"))))));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a sort-collection template: a target collection name plus a list of sort fields.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.SortCollectionTemplateDef Read_SortCollectionTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("SortCollectionTemplateDef", isNullable, checkType)) { return null; }
            IxbeLix.Repository.Vocabulary.SortCollectionTemplateDef o = new IxbeLix.Repository.Vocabulary.SortCollectionTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "TargetCollectionPrototype") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.TargetCollectionPrototype = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "SortFields") 
                                    && (_reader.NamespaceURI == Ns))) {
                            if (!ReadNull()) {
                                // SortFields is created only when null, so <SortFields/> yields an
                                // empty collection rather than null. A nil SortFields skips this
                                // and leaves the property as it was, and a second wrapper appends
                                // to the same collection.
                                if ((o.SortFields == null)) {
                                    o.SortFields = new NameSortOrderDefCollection();
                                }
                                // The empty-element check comes after the collection is created,
                                // so an empty wrapper still leaves a non-null SortFields.
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else 
                                {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "NameSortOrderDef") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Each NameSortOrderDef is appended in document
                                                // order, so the order of fields in the XML is the
                                                // order in the collection.
                                                o.SortFields.Add(Read_NameSortOrderDef(true, true));
                                            }
                                            else {
                                                UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:NameSortOrderDef");
                                            }
                                        }
                                        else {
                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:NameSortOrderDef");
                                        }
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else {
                            // Lists base names, template names, TargetCollectionPrototype and
                            // SortFields as the accepted children.
                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionPrototype, http://www.ixbelix.com/XmlSchema/Schema:SortFields"))));
                        }
                    }
                }
                else {
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionPrototype, http://www.ixbelix.com/XmlSchema/Schema:SortFields"))));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Resolves the abstract ruleset template to a concrete reader by xsi:type; it never
        /// returns an instance of the base type itself.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDefBase Read_ActivateRuleSetTemplateDefBase(bool isNullable, bool checkType) {
            // xsi:type is read only when checkType is true; otherwise xsiType stays null and
            // dispatch cannot happen.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            // The nil mark is read before dispatch, and only when isNullable allows it.
            if (isNullable) { isNull = ReadNull(); }
            // Dispatch happens only for an xsi:type naming some other type than the base.
            if (((checkType 
                        && (xsiType != null)) 
                        && (xsiType.Name != "ActivateRuleSetTemplateDefBase"))) {
                // The xsi:type must be in the schema namespace Ns; a matching name in another
                // namespace is rejected.
                if (!(xsiType.Namespace.Equals(Ns))) {
                    throw CreateUnknownTypeException(xsiType);
                }
                // For example, xsi:type naming DeactivateRuleSetTemplateDef in Ns goes to the
                // deactivate reader, and an unlisted name such as ActivateCategoryTemplateDef
                // throws.
                switch (xsiType.Name) {
                    case "DeactivateRuleSetTemplateDef":
                        // checkType false is passed because the type has already been resolved, so
                        // the concrete reader does not read xsi:type again.
                        return Read_DeactivateRuleSetTemplateDef(isNullable, false);
                    case "ActivateRuleSetTemplateDef":
                        return Read_ActivateRuleSetTemplateDef(isNullable, false);
                    default:
                        throw CreateUnknownTypeException(xsiType);
                }
            }
            else {
                // Reached when there is no xsi:type, or it names the base type itself; a nil
                // element then gives null.
                if (isNull) { return null; }
            }
            // Any non-nil element left at this point would need an instance of the abstract type,
            // so it fails. For example, an element with no xsi:type and no nil mark always ends
            // here.
            throw CreateAbstractTypeException("ActivateRuleSetTemplateDefBase", "http://www.ixbelix.com/XmlSchema/Schema");
        }
        
        /// <summary>
        /// Reads an activate-ruleset template: the target ruleset name and an activation type.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef Read_ActivateRuleSetTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("ActivateRuleSetTemplateDef", isNullable, checkType)) { return null; }
            IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef o = new IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "TargetRuleset") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // TargetRuleset is the name as written; no ruleset is looked up while
                            // reading.
                            o.TargetRuleset = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "ActivationType") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // The element text is handed to Read_RuleSetActivationType, which
                            // turns it into the ActivationType value; the raw text is not kept.
                            o.ActivationType = Read_RuleSetActivationType(_reader.ReadElementString());
                        }
                        else {
                            // Lists base names, template names, TargetRuleset and ActivationType
                            // as the accepted children.
                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetRuleset, http://www.ixbelix.com/XmlSchema/Schema:ActivationType"))));
                        }
                    }
                }
                else {
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetRuleset, http://www.ixbelix.com/XmlSchema/Schema:ActivationType"))));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a deactivate-ruleset template. It accepts the same children as the activate
        /// reader, including ActivationType, and differs only in the type it builds.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef Read_DeactivateRuleSetTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("DeactivateRuleSetTemplateDef", isNullable, checkType)) { return null; }
            IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef o = new IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "TargetRuleset") 
                                    && (_reader.NamespaceURI == Ns))) {
                            o.TargetRuleset = _reader.ReadElementString();
                        }
                        else if (((_reader.LocalName == "ActivationType") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Converted through Read_RuleSetActivationType exactly as in the
                            // activate reader.
                            o.ActivationType = Read_RuleSetActivationType(_reader.ReadElementString());
                        }
                        else {
                            // Same accepted-name list as the activate reader.
                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetRuleset, http://www.ixbelix.com/XmlSchema/Schema:ActivationType"))));
                        }
                    }
                }
                else {
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetRuleset, http://www.ixbelix.com/XmlSchema/Schema:ActivationType"))));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads an activate-category template with one own string element, TargetCategory.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef Read_ActivateCategoryTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("ActivateCategoryTemplateDef", isNullable, checkType)) { return null; }
            IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef o = new IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "TargetCategory") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // The category name is stored verbatim; a repeated element keeps the
                            // last value.
                            o.TargetCategory = _reader.ReadElementString();
                        }
                        else {
                            // Lists base names, template names and TargetCategory as the accepted
                            // children.
                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCategory"))));
                        }
                    }
                }
                else {
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCategory"))));
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a deactivate-category template, with the same shape as the activate-category
        /// reader but building the deactivate type.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef Read_DeactivateCategoryTemplateDef(bool isNullable, bool checkType) {
            if (CheckNull("DeactivateCategoryTemplateDef", isNullable, checkType)) { return null; }
            IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef o = new IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (!MoveToChildElements()) {
                return o;
            }
            while ((_reader.NodeType != System.Xml.XmlNodeType.EndElement) && (_reader.NodeType != System.Xml.XmlNodeType.None)) {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!(Read_RuleRepositoryDefBaseElement(o) || Read_TemplateDefElement(o))) {
                        if (((_reader.LocalName == "TargetCategory") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Stored verbatim; as elsewhere, a repeated TargetCategory element
                            // overwrites the earlier value.
                            o.TargetCategory = _reader.ReadElementString();
                        }
                        else {
                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCategory"))));
                        }
                    }
                }
                else {
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", " + (UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCategory"))));
                }
                _reader.MoveToContent();
            }
            // Consumes the end tag so the caller continues after this template element.
            ReadEndElement();
            return o;
        }
    }
}
#pragma warning restore 1591
