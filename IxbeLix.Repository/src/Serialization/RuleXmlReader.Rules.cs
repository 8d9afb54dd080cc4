/*
 * Turns rule-repository XML into RuleElements definition objects, with one reader method per
 * definition type, all moving the shared _reader cursor forward. The concrete readers share one
 * shape: a CheckNull gate, a pass over the attributes, a loop over child elements until an end tag
 * or end of input, then ReadEndElement. Read_RuleActionDef and Read_SimpleRuleDef pick a concrete
 * reader from the xsi:type attribute and call it with checkType false, so the type is not examined
 * twice. Nested values are read by calling the readers for calculations, variables and collections
 * in turn, so the position of _reader is what links one call to the next.
 */
using System;
using System.Xml;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Serialization
{
    internal sealed partial class RuleXmlReader
    {
        /// <summary>
        /// Reads a MapDataActionDef whose start tag is the current node. Base attributes are tried
        /// first, then the four local ones. Children are offered to the base helper, then Versions,
        /// then SourceField and TargetField. If SourceField appears twice, the second assignment
        /// overwrites the first, so the last one wins.
        /// </summary>
        private MapDataActionDef Read_MapDataActionDef(bool isNullable, bool checkType)
        {
            // When CheckNull returns true, the read ends with null before any attribute is
            // visited, so ob is never created for that element.
            if (CheckNull("MapDataActionDef", isNullable, checkType)) return null;
            MapDataActionDef ob = new MapDataActionDef();
            // MoveToNextAttribute returns false after the last attribute, which ends the loop; the
            // reader stays positioned on an attribute until MoveToChildElements moves it on.
            while (_reader.MoveToNextAttribute())
            {
                // Only when the base helper does not claim the attribute are the local names
                // tried, so a base attribute is never captured by a local name. Anything left that
                // IsXmlnsAttribute does not accept goes to UnknownNode with the full list of
                // expected names.
                if (!Read_RuleRepositoryDefBaseAttribute(ob))
                {
                    // Local attributes match only with an empty namespace, so a prefixed
                    // SourceDocumentDataType falls through to the unknown branch.
                    // XmlConvert.ToBoolean accepts true, false, 1 and 0 with optional surrounding
                    // whitespace and throws FormatException on anything else, such as "True" or
                    // "yes".
                    if (_reader.LocalName == "SourceDocumentDataType" && _reader.NamespaceURI == "")
                        ob.SourceDocumentDataType = Read_SourceDocumentDataType(_reader.Value);
                    else if (_reader.LocalName == "IgnoreDataShapeErrors" && _reader.NamespaceURI == "")
                        ob.IgnoreDataShapeErrors = System.Xml.XmlConvert.ToBoolean(_reader.Value);
                    else if (_reader.LocalName == "IgnoreCastingErrors" && _reader.NamespaceURI == "")
                        ob.IgnoreCastingErrors = System.Xml.XmlConvert.ToBoolean(_reader.Value);
                    else if (_reader.LocalName == "UseCaseInsensitiveNameMatch" && _reader.NamespaceURI == "")
                        ob.UseCaseInsensitiveNameMatch = System.Xml.XmlConvert.ToBoolean(_reader.Value);
                    else if (!IsXmlnsAttribute(_reader.Name))
                        UnknownNode(ob, UnknownRuleRepositoryDefBaseAttributeNames + ", :SourceDocumentDataType, :IgnoreDataShapeErrors, :IgnoreCastingErrors, :UseCaseInsensitiveNameMatch");
                }
            }

            // When MoveToChildElements returns false, ob is returned with only its attributes set,
            // and neither the child loop nor ReadEndElement runs for this element.
            if (!MoveToChildElements()) return ob;

            // The loop ends on the parent's end tag, or on NodeType None, which the reader reports
            // at end of input.
            while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // The short-circuit && keeps Read_Versions from running once the base helper
                    // has consumed the node. Local names are tested only when both helpers return
                    // false.
                    if (!Read_RuleRepositoryDefBaseElement(ob) &&
                        !Read_Versions(ob))
                    {
                        // Child elements must be in the Ns namespace, unlike attributes, which
                        // must have none. Both fields go through Read_CalcDef(false, true), the
                        // same call used for every calculation child in this file.
                        if (_reader.LocalName == "SourceField" && _reader.NamespaceURI == Ns)
                            ob.SourceField = Read_CalcDef(false, true);
                        else if (_reader.LocalName == "TargetField" && _reader.NamespaceURI == Ns)
                            ob.TargetField = Read_CalcDef(false, true);
                        else
                            UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:SourceField, http://www.ixbelix.com/XmlSchema/Schema:TargetField");
                    }
                    
                }
                else UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:SourceField, http://www.ixbelix.com/XmlSchema/Schema:TargetField");
                // After a child is consumed, MoveToContent skips whitespace, comments and
                // processing instructions, so the loop test sees the next element or the parent's
                // end tag.
                _reader.MoveToContent();
            }

            // Closes the element only on the path that read children; the early return above
            // bypasses this.
            ReadEndElement();

            return ob;
        }

        /// <summary>
        /// Maps the attribute text to the enum by exact, case-sensitive comparison: "JSON" gives
        /// SourceDocumentDataType.JSON, while "json" or " JSON" reaches the default branch.
        /// </summary>
        private static SourceDocumentDataType Read_SourceDocumentDataType(string s)
        {
            switch (s)
            {
                case "XML":
                    return SourceDocumentDataType.XML;
                case "JSON":
                    return SourceDocumentDataType.JSON;
                default:
                    // The helper's exception is thrown here, so an unrecognised value aborts the
                    // whole read instead of leaving a default enum value on ob.
                    throw CreateUnknownConstantException(s, typeof(SourceDocumentDataType));
            }
        }

        /// <summary>
        /// Reads a ForEachActionDef, whose children give the iterator variable, the collection, an
        /// optional filter and the nested rule elements.
        /// </summary>
        private ForEachActionDef Read_ForEachActionDef(bool isNullable, bool checkType)
        {
            if (CheckNull("ForEachActionDef", isNullable, checkType)) return null;
            ForEachActionDef ob = new ForEachActionDef();
            while (_reader.MoveToNextAttribute())
            {
                // This type has no attributes of its own, so any attribute that the base helper
                // does not claim and IsXmlnsAttribute does not accept is reported to UnknownNode.
                if (!Read_RuleRepositoryDefBaseAttribute(ob) &&
                    !IsXmlnsAttribute(_reader.Name))
                {
                    UnknownNode(ob, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }

            if (!MoveToChildElements()) return ob;

            while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!Read_RuleRepositoryDefBaseElement(ob) &&
                        !Read_Versions(ob))
                    {
                        // DeclaredIteratorVariable and ExistingIteratorVariable are read
                        // independently, so a document containing both sets both properties. The
                        // declared form is a full DeclareVariableActionDef; the existing form is a
                        // calculation.
                        if (_reader.LocalName == "DeclaredIteratorVariable" && _reader.NamespaceURI == Ns)
                            ob.DeclaredIteratorVariable = Read_DeclareVariableActionDef(false, true);
                        else if (_reader.LocalName == "ExistingIteratorVariable" && _reader.NamespaceURI == Ns)
                            ob.ExistingIteratorVariable = Read_CalcDef(false, true);
                        else if (_reader.LocalName == "Collection" && _reader.NamespaceURI == Ns)
                            ob.Collection = Read_CalcDef(false, true);
                        else if (_reader.LocalName == "Filter" && _reader.NamespaceURI == Ns)
                            ob.Filter = Read_CalcDef(false, true);
                        else if (_reader.LocalName == "RuleElements" && _reader.NamespaceURI == Ns)
                        {
                            // ReadNull is checked first, so a nil RuleElements element leaves
                            // ob.RuleElements unassigned; otherwise Read_RuleElementDefCollection
                            // reads the list.
                            if (!ReadNull()) ob.RuleElements = Read_RuleElementDefCollection();
                        }
                        else
                            UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:DeclaredIteratorVariable, http://www.ixbelix.com/XmlSchema/Schema:ExistingIteratorVariable, http://www.ixbelix.com/XmlSchema/Schema:Collection, http://www.ixbelix.com/XmlSchema/Schema:Filter, http://www.ixbelix.com/XmlSchema/Schema:RuleElements");
                    }
                    
                }
                else UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:DeclaredIteratorVariable, http://www.ixbelix.com/XmlSchema/Schema:ExistingIteratorVariable, http://www.ixbelix.com/XmlSchema/Schema:Collection, http://www.ixbelix.com/XmlSchema/Schema:Filter, http://www.ixbelix.com/XmlSchema/Schema:RuleElements");
                _reader.MoveToContent();
            }

            ReadEndElement();

            return ob;
        }

        /// <summary>
        /// Reads a DeclareVariableActionDef: DataType and DataTypeEntityName come from attributes
        /// and DefaultValue from a child element.
        /// </summary>
        private DeclareVariableActionDef Read_DeclareVariableActionDef(bool isNullable, bool checkType)
        {
            if (CheckNull("DeclareVariableActionDef", isNullable, checkType)) return null;
            DeclareVariableActionDef ob = new DeclareVariableActionDef();
            while (_reader.MoveToNextAttribute())
            {
                if (!Read_RuleRepositoryDefBaseAttribute(ob))
                {
                    // DataType text is converted by Read_DataType; DataTypeEntityName is stored
                    // exactly as written, with no trimming or conversion.
                    if (_reader.LocalName == "DataType" && _reader.NamespaceURI == "")
                        ob.DataType = Read_DataType(_reader.Value);
                    else if (_reader.LocalName == "DataTypeEntityName" && _reader.NamespaceURI == "")
                        ob.DataTypeEntityName = _reader.Value;
                    else if (!IsXmlnsAttribute(_reader.Name))
                        UnknownNode(ob, UnknownRuleRepositoryDefBaseAttributeNames + ", :DataType, :DataTypeEntityName");
                }
            }

            if (!MoveToChildElements()) return ob;

            while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!Read_RuleRepositoryDefBaseElement(ob) &&
                        !Read_Versions(ob))
                    {
                        // ReadElementString returns the element's text and moves past its end tag.
                        // It throws XmlException if DefaultValue contains child elements. An empty
                        // <DefaultValue/> yields an empty string, not null.
                        if (_reader.LocalName == "DefaultValue" && _reader.NamespaceURI == Ns)
                            ob.DefaultValue = _reader.ReadElementString();
                        else
                            UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:DefaultValue");
                    }
                    
                }
                else UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:DefaultValue");
                _reader.MoveToContent();
            }

            ReadEndElement();

            return ob;
        }

        /// <summary>
        /// Reads a RuleSetParameterDef with DataType, DataTypeEntityName and AutoCreate attributes;
        /// Fields is its only local child.
        /// </summary>
        private RuleSetParameterDef Read_RuleSetParameterDef(bool isNullable, bool checkType)
        {
            if (CheckNull("RuleSetParameterDef", isNullable, checkType)) return null;
            RuleSetParameterDef ob = new RuleSetParameterDef();
            while (_reader.MoveToNextAttribute())
            {
                if (!Read_RuleRepositoryDefBaseAttribute(ob))
                {
                    // AutoCreate follows the same XmlConvert.ToBoolean rule as the flags above:
                    // "1" sets it true, and "0" or "false" sets it false.
                    if (_reader.LocalName == "DataType" && _reader.NamespaceURI == "")
                        ob.DataType = Read_DataType(_reader.Value);
                    else if (_reader.LocalName == "DataTypeEntityName" && _reader.NamespaceURI == "")
                        ob.DataTypeEntityName = _reader.Value;
                    else if (_reader.LocalName == "AutoCreate" && _reader.NamespaceURI == "")
                        ob.AutoCreate = System.Xml.XmlConvert.ToBoolean(_reader.Value);
                    else if (!IsXmlnsAttribute(_reader.Name))
                        UnknownNode(ob, UnknownRuleRepositoryDefBaseAttributeNames + ", :DataType, :DataTypeEntityName, :AutoCreate");
                }
            }

            if (!MoveToChildElements()) return ob;

            while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!Read_RuleRepositoryDefBaseElement(ob) &&
                        !Read_Versions(ob))
                    {
                        if (_reader.LocalName == "Fields" && _reader.NamespaceURI == Ns)
                        {
                            if (!ReadNull())
                            {
                                // The whole Fields element is skipped when ob.Fields is null or
                                // the element is empty, as in <Fields/>. For a fresh ob, whether
                                // Fields is null depends on the RuleSetParameterDef constructor.
                                if ((ob.Fields == null) || _reader.IsEmptyElement) _reader.Skip();
                                else
                                {
                                    // ReadStartElement moves past the <Fields> tag, and
                                    // MoveToContent skips whitespace, so the inner loop starts on
                                    // the first child or on </Fields>.
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
                                    {
                                        if (_reader.NodeType == System.Xml.XmlNodeType.Element)
                                        {
                                            // Each RuleRepositoryDefBase child in Ns is consumed
                                            // with Skip, which moves past the child and all its
                                            // content; nothing from it is added to ob.Fields.
                                            // Other nodes go to UnknownNode with null in place of
                                            // ob.
                                            if (_reader.LocalName == "RuleRepositoryDefBase" && _reader.NamespaceURI == Ns)
                                                _reader.Skip();
                                            else
                                                UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:RuleRepositoryDefBase");
                                        }
                                        else
                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:RuleRepositoryDefBase");
                                        _reader.MoveToContent();
                                    }

                                    // Consumes </Fields>; the outer MoveToContent then places the
                                    // parent loop on the next sibling.
                                    ReadEndElement();
                                }
                            }
                        }
                        else
                            UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Fields");
                    }
                    
                }
                else UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Fields");
                _reader.MoveToContent();
            }

            ReadEndElement();

            return ob;
        }

        /// <summary>
        /// Reads an abstract RuleActionDef by dispatching on xsi:type. A type name in Ns that
        /// differs from RuleActionDef selects a concrete reader, which is called with checkType
        /// false; a name in any other namespace throws.
        /// </summary>
        private RuleActionDef Read_RuleActionDef(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            // ReadNull runs only for nullable reads, and its result is held until after dispatch.
            // A nil element that still names a derived type therefore goes to that type's reader.
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                // Only the name decides whether dispatch happens: a null xsiType, or RuleActionDef
                // under any namespace, drops to the end. There it yields null for a nil element
                // and otherwise the abstract-type exception.
                if (xsiType != null && xsiType.Name != "RuleActionDef")
                {
                    // The comparison is ordinal, with no case folding. For example,
                    // xsi:type="x:MapDataActionDef", where x maps to Ns, calls
                    // Read_MapDataActionDef(isNullable, false); the same local name under another
                    // namespace throws.
                    if (!(xsiType.Namespace.Equals(Ns, System.StringComparison.Ordinal)))
                        throw CreateUnknownTypeException(xsiType);
                    else
                    {
                        // Case labels match exactly, so an unlisted name in Ns, or a listed one in
                        // different case, reaches default and throws.
                        switch (xsiType.Name)
                        {
                            case "RuleSetParameterDef":
                                return Read_RuleSetParameterDef(isNullable, false);
                            case "ForEachActionDef":
                                return Read_ForEachActionDef(isNullable, false);
                            case "MapDataActionDef":
                                return Read_MapDataActionDef(isNullable, false);
                            case "ExecuteMemberRuleSetActionDef":
                                return Read_ExecuteMemberRuleSetActionDef(isNullable, false);
                            case "DeactivateCategoryActionDef":
                                return Read_DeactivateCategoryActionDef(isNullable, false);
                            case "ActivateCategoryActionDef":
                                return Read_ActivateCategoryActionDef(isNullable, false);
                            case "DeactivateRuleSetActionDef":
                                return Read_DeactivateRuleSetActionDef(isNullable, false);
                            case "ActivateRuleSetActionDef":
                                return Read_ActivateRuleSetActionDef(isNullable, false);
                            case "HaltRuleSetActionDef":
                                // This reader takes a factory delegate in addition to the two
                                // flags, and its result is cast to RuleActionDef to fit the common
                                // return type.
                                return (RuleActionDef)Read_HaltRuleSetActionDef(isNullable, false, CreateExecuteDecisionActionDef);
                            case "CopyCollectionActionDef":
                                return Read_CopyCollectionActionDef(isNullable, false);
                            case "SortCollectionActionDef":
                                return Read_SortCollectionActionDef(isNullable, false);
                            case "SetValueActionDef":
                                return Read_SetValueActionDef(isNullable, false);
                            case "SetFieldInvalidActionDef":
                                return Read_SetFieldInvalidActionDef(isNullable, false);
                            case "SendMailActionDef":
                                return Read_SendMailActionDef(isNullable, false);
                            case "RemoveCollectionMemberActionDef":
                                return Read_RemoveCollectionMemberActionDef(isNullable, false);
                            case "FireNotificationActionDef":
                                return Read_FireNotificationActionDef(isNullable, false);
                            case "ExecuteJavaScriptFunctionActionDef":
                                return Read_ExecuteJavaScriptFunctionActionDef(isNullable, false);
                            case "ExecuteMethodActionDef":
                                return Read_ExecuteMethodActionDef(isNullable, false);
                            case "RefreshFieldsActionDef":
                                return Read_RefreshFieldsActionDef(isNullable, false);
                            case "FireEventActionDef":
                                return Read_FireEventActionDef(isNullable, false);
                            case "ExecuteWorkflowActionDef":
                                return Read_ExecuteWorkflowActionDef(isNullable, false);
                            case "ExecuteRestServiceActionDef":
                                return Read_ExecuteRestServiceActionDef(isNullable, false);
                            case "ExecuteWebServiceOperationActionDef":
                                return Read_ExecuteWebServiceOperationActionDef(isNullable, false);
                            case "ExecuteXPathQueryActionDef":
                                return Read_ExecuteXPathQueryActionDef(isNullable, false);
                            case "ExecuteSqlQueryActionDef":
                                return Read_ExecuteSqlQueryActionDef(isNullable, false);
                            case "ExecuteActionDef":
                                return Read_ExecuteActionDef(isNullable, false);
                            case "DeclareVariableActionDef":
                                return Read_DeclareVariableActionDef(isNullable, false);
                            case "CopyEntityActionDef":
                                return Read_CopyEntityActionDef(isNullable, false);
                            case "ClearCollectionActionDef":
                                return Read_ClearCollectionActionDef(isNullable, false);
                            case "AddCollectionMemberActionDef":
                                return Read_AddCollectionMemberActionDef(isNullable, false);
                            default:
                                throw CreateUnknownTypeException(xsiType);
                        }
                    }
                }
            }
            // Reached only when no derived type was chosen; a nil element yields null.
            if (isNull) return null;
            // A non-nil element without a derived type produces no object; the helper's exception
            // is thrown instead.
            throw CreateAbstractTypeException("RuleActionDef", Ns);
        }

        /// <summary>
        /// Reads an ExclusiveRuleDef: a default root, a list of condition rules, default sub-rules
        /// and context-version settings. Read_ContextVersionSettings is tried after the fixed local
        /// names, and only what it also rejects is reported.
        /// </summary>
        private ExclusiveRuleDef Read_ExclusiveRuleDef(bool isNullable, bool checkType)
        {
            if (CheckNull("ExclusiveRuleDef", isNullable, checkType)) return null;
            ExclusiveRuleDef ob = new ExclusiveRuleDef();
            while (_reader.MoveToNextAttribute())
            {
                if (!Read_RuleRepositoryDefBaseAttribute(ob) &&
                    !IsXmlnsAttribute(_reader.Name))
                {
                    UnknownNode(ob, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }

            if (!MoveToChildElements()) return ob;

            while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!Read_RuleRepositoryDefBaseElement(ob) &&
                        !Read_Versions(ob))
                    {
                        if (_reader.LocalName == "DefaultSubRulesRoot" && _reader.NamespaceURI == Ns)
                        {
                            ob.DefaultSubRulesRoot = Read_ExclusiveRuleDefaultRootDef(false, true);
                        }
                        else if (_reader.LocalName == "Conditions" && _reader.NamespaceURI == Ns)
                        {
                            // Conditions is read by Read_SimpleRuleDefCollection. As with
                            // DefaultSubRules below, a nil list leaves the property unassigned.
                            if (!ReadNull()) ob.Conditions = Read_SimpleRuleDefCollection();
                        }
                        else if (_reader.LocalName == "DefaultSubRules" && _reader.NamespaceURI == Ns)
                        {
                            if (!ReadNull()) ob.DefaultSubRules = Read_RuleElementDefCollection();
                        }
                        else if (!Read_ContextVersionSettings(ob))
                        {
                            // The expected-name list includes the three context-version element
                            // names handled by Read_ContextVersionSettings, so the report covers
                            // every child the loop can accept.
                            UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:DefaultSubRulesRoot, http://www.ixbelix.com/XmlSchema/Schema:Conditions, http://www.ixbelix.com/XmlSchema/Schema:DefaultSubRules, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName");
                        }
                    }
                    
                }
                else UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:DefaultSubRulesRoot, http://www.ixbelix.com/XmlSchema/Schema:Conditions, http://www.ixbelix.com/XmlSchema/Schema:DefaultSubRules, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName");
                _reader.MoveToContent();
            }

            ReadEndElement();

            return ob;
        }

        /// <summary>
        /// Reads an ExclusiveRuleDefaultRootDef, which carries only base attributes, base elements
        /// and Versions; any other child is reported.
        /// </summary>
        private ExclusiveRuleDefaultRootDef Read_ExclusiveRuleDefaultRootDef(bool isNullable, bool checkType)
        {
            if (CheckNull("ExclusiveRuleDefaultRootDef", isNullable, checkType)) return null;
            ExclusiveRuleDefaultRootDef ob = new ExclusiveRuleDefaultRootDef();
            while (_reader.MoveToNextAttribute())
            {
                if (!Read_RuleRepositoryDefBaseAttribute(ob) &&
                    !IsXmlnsAttribute(_reader.Name))
                {
                    UnknownNode(ob, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }

            if (!MoveToChildElements()) return ob;

            while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!Read_RuleRepositoryDefBaseElement(ob) &&
                        !Read_Versions(ob))
                    {
                        UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions");
                    }
                    
                }
                else UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions");
                _reader.MoveToContent();
            }

            ReadEndElement();

            return ob;
        }

        /// <summary>
        /// Reads a SimpleRuleDef, or a WhileRuleDef when xsi:type names it. Unlike in
        /// Read_RuleActionDef, the base type here is built directly when no derived type is named.
        /// </summary>
        private SimpleRuleDef Read_SimpleRuleDef(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                // Both name and namespace are compared with ordinal string equality. With xsi:type
                // SimpleRuleDef in Ns, dispatch is skipped; WhileRuleDef in Ns goes to
                // Read_WhileRuleDef; SimpleRuleDef in another namespace enters this block, fails
                // the WhileRuleDef test and throws.
                if (xsiType != null && (xsiType.Name != "SimpleRuleDef" || xsiType.Namespace != Ns))
                {
                    if (xsiType.Name == "WhileRuleDef" && xsiType.Namespace == Ns)
                        return Read_WhileRuleDef(isNullable, false);
                    else
                        throw CreateUnknownTypeException(xsiType);
                }
            }
            // The nil result is applied only after the type check, so a nil element that names
            // WhileRuleDef is handled by that reader.
            if (isNull) return null;
            SimpleRuleDef ob = new SimpleRuleDef();
            while (_reader.MoveToNextAttribute())
            {
                if (!Read_RuleRepositoryDefBaseAttribute(ob) &&
                    !IsXmlnsAttribute(_reader.Name))
                {
                    UnknownNode(ob, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }

            if (!MoveToChildElements()) return ob;

            while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!Read_RuleRepositoryDefBaseElement(ob) &&
                        !Read_Versions(ob))
                    {
                        // Condition is a single calculation and SubRules a nested list. A repeated
                        // Condition replaces the earlier one.
                        if (_reader.LocalName == "Condition" && _reader.NamespaceURI == Ns)
                            ob.Condition = Read_CalcDef(false, true);
                        else if (_reader.LocalName == "SubRules" && _reader.NamespaceURI == Ns)
                        {
                            if (!ReadNull()) ob.SubRules = Read_RuleElementDefCollection();
                        }
                        else if (!Read_ContextVersionSettings(ob))
                        {
                            UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Condition, http://www.ixbelix.com/XmlSchema/Schema:SubRules, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName");
                        }
                    }
                    
                }
                else UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Condition, http://www.ixbelix.com/XmlSchema/Schema:SubRules, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName");
                _reader.MoveToContent();
            }

            ReadEndElement();

            return ob;
        }

        /// <summary>
        /// Reads a WhileRuleDef with the same attributes and children as SimpleRuleDef: a Condition
        /// calculation, a SubRules list and context-version settings. When Read_SimpleRuleDef
        /// dispatches here, it passes checkType false to CheckNull.
        /// </summary>
        private WhileRuleDef Read_WhileRuleDef(bool isNullable, bool checkType)
        {
            if (CheckNull("WhileRuleDef", isNullable, checkType)) return null;
            WhileRuleDef ob = new WhileRuleDef();
            while (_reader.MoveToNextAttribute())
            {
                if (!Read_RuleRepositoryDefBaseAttribute(ob) &&
                    !IsXmlnsAttribute(_reader.Name))
                {
                    UnknownNode(ob, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }

            if (!MoveToChildElements()) return ob;

            while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (_reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!Read_RuleRepositoryDefBaseElement(ob) &&
                        !Read_Versions(ob))
                    {
                        // The child handling matches Read_SimpleRuleDef line for line, so a change
                        // to accepted children there needs the same change here for WhileRuleDef
                        // documents to read alike.
                        if (_reader.LocalName == "Condition" && _reader.NamespaceURI == Ns)
                            ob.Condition = Read_CalcDef(false, true);
                        else if (_reader.LocalName == "SubRules" && _reader.NamespaceURI == Ns)
                        {
                            if (!ReadNull()) ob.SubRules = Read_RuleElementDefCollection();
                        }
                        else if (!Read_ContextVersionSettings(ob))
                        {
                            UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Condition, http://www.ixbelix.com/XmlSchema/Schema:SubRules, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName");
                        }
                    }
                    
                }
                else UnknownNode(ob, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Condition, http://www.ixbelix.com/XmlSchema/Schema:SubRules, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName");
                _reader.MoveToContent();
            }

            ReadEndElement();

            return ob;
        }

    }
}
