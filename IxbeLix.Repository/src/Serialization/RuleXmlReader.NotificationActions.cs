/*
 * Builds rule-repository action definitions from XML by pulling nodes from the shared reader field
 * _reader, one Read_ method per element type. Every reader follows the same order: CheckNull,
 * create the object, apply the attributes, step into the children, dispatch each child on its
 * local name and the Ns namespace, then consume the closing tag with ReadEndElement. Wrapper
 * elements such as Arguments, FieldNames, ParameterValues and Attachments hold repeated items, and
 * each item is handed to its own item reader. Calculated values go to Read_CalcDef, and the two
 * notification enums are decoded by static string switches. Nodes that no branch claims go to
 * UnknownNode.
 */
#pragma warning disable 1591

namespace IxbeLix.Repository.Serialization
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Collections.Specialized;
    using IxbeLix.Repository;
    using IxbeLix.Repository.RuleElements;
    using IxbeLix.Repository.DecisionTables;
    using IxbeLix.Common;

    internal sealed partial class RuleXmlReader
    {
        /// <summary>
        /// Reads a fire-event action: base members, Versions, the EventName text and a list of
        /// argument items. It expects the reader on the action's start element and, on a normal
        /// return, leaves it just past that element's end tag, so the caller's loop can go on to
        /// the next sibling.
        /// </summary>
        FireEventActionDef Read_FireEventActionDef(bool isNullable, bool checkType)
        {
            // When CheckNull reports true, null is returned before any attribute or child is read,
            // so no partial object reaches the caller.
            if (CheckNull("FireEventActionDef", isNullable, checkType)) return null;
            FireEventActionDef o = new FireEventActionDef();
            // Each attribute is first offered to the shared base-attribute handler, and xmlns
            // declarations are passed over. Any other attribute is reported with the list of
            // expected base attribute names, and the loop carries on with the next attribute.
            while (_reader.MoveToNextAttribute())
            {
                if (Read_RuleRepositoryDefBaseAttribute(o)) continue;
                if (IsXmlnsAttribute(_reader.Name)) continue;
                UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
            }
            // When MoveToChildElements returns false, the object is returned with only its
            // attributes set, and ReadEndElement below is not called for this element.
            if (!MoveToChildElements()) return o;
            // The loop stops at this element's end tag, or at None when the input runs out. Each
            // branch must move the reader past the current node, or the same node would be
            // examined again.
            while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    // The order of checks matters. Shared base elements are tried first, then
                    // Versions, and only then the names specific to this type, so a child handled
                    // by a shared reader never reaches the branches below.
                    if (Read_RuleRepositoryDefBaseElement(o)) { }
                    else if (Read_Versions(o)) { }
                    else if ((_reader.LocalName == "EventName") && (_reader.NamespaceURI == Ns))
                    {
                        // ReadElementString takes the element's text and moves past its end tag.
                        // If EventName appears twice, the second value replaces the first.
                        o.EventName = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "Arguments") && (_reader.NamespaceURI == Ns))
                    {
                        // When ReadNull reports true, the wrapper counts as nil and Arguments is
                        // left exactly as it was.
                        if (!ReadNull())
                        {
                            // A self-closing <Arguments/> has no children and no separate end tag,
                            // so Skip moves past it and no items are added.
                            if (_reader.IsEmptyElement)
                            {
                                _reader.Skip();
                            }
                            else
                            {
                                // Steps inside the wrapper. MoveToContent then passes over
                                // whitespace and comments, so the loop starts on the first item or
                                // on the wrapper's end tag.
                                _reader.ReadStartElement();
                                _reader.MoveToContent();
                                while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
                                {
                                    if (_reader.NodeType == XmlNodeType.Element)
                                    {
                                        if ((_reader.LocalName == "FireEventActionArgDef") && (_reader.NamespaceURI == Ns))
                                        {
                                            // Items are added straight to o.Arguments, and this
                                            // branch never creates that collection, so it must
                                            // already exist. Unlike the Read_CalcDef calls, which
                                            // pass false, the item reader is called with
                                            // isNullable true. A second Arguments wrapper adds its
                                            // items to the same collection.
                                            o.Arguments.Add(Read_FireEventActionArgDef(true, true));
                                        }
                                        else
                                        {
                                            // Items with an unexpected name inside the wrapper are
                                            // reported with a null target object and the single
                                            // expected item name.
                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:FireEventActionArgDef");
                                        }
                                    }
                                    else
                                    {
                                        UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:FireEventActionArgDef");
                                    }
                                    // Moves past whitespace between items, so that only real
                                    // content reaches the item checks on the next pass.
                                    _reader.MoveToContent();
                                }
                                // Consumes the wrapper's own end tag, leaving the reader on the
                                // next sibling of Arguments for the outer loop.
                                ReadEndElement();
                            }
                        }
                    }
                    else
                    {
                        // This list of expected names must match the branches above. When a child
                        // element is added to this method, both copies of the string need the new
                        // name.
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:EventName, http://www.ixbelix.com/XmlSchema/Schema:Arguments");
                    }
                }
                else
                {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:EventName, http://www.ixbelix.com/XmlSchema/Schema:Arguments");
                }
                // Passes over whitespace and comments between children before the loop condition
                // is checked again.
                _reader.MoveToContent();
            }
            // Consumes the action's end tag. This runs only after the child loop has stopped on an
            // end tag or at the end of input.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads one event argument: base members, an ArgName string and an ArgValue calculation.
        /// Unlike the action readers, it does not try Read_Versions, so a Versions child here falls
        /// through to UnknownNode.
        /// </summary>
        FireEventActionArgDef Read_FireEventActionArgDef(bool isNullable, bool checkType)
        {
            if (CheckNull("FireEventActionArgDef", isNullable, checkType)) return null;
            FireEventActionArgDef o = new FireEventActionArgDef();
            while (_reader.MoveToNextAttribute())
            {
                if (Read_RuleRepositoryDefBaseAttribute(o)) continue;
                if (IsXmlnsAttribute(_reader.Name)) continue;
                UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
            }
            if (!MoveToChildElements()) return o;
            while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    if (Read_RuleRepositoryDefBaseElement(o)) { }
                    else if ((_reader.LocalName == "ArgName") && (_reader.NamespaceURI == Ns))
                    {
                        o.ArgName = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "ArgValue") && (_reader.NamespaceURI == Ns))
                    {
                        // ArgValue is parsed as a nested calculation by Read_CalcDef, which
                        // consumes the whole element. Here isNullable is false, while the list
                        // items above are read with true.
                        o.ArgValue = Read_CalcDef(false, true);
                    }
                    else
                    {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:ArgName, http://www.ixbelix.com/XmlSchema/Schema:ArgValue");
                    }
                }
                else
                {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:ArgName, http://www.ixbelix.com/XmlSchema/Schema:ArgValue");
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a refresh-fields action: base members, Versions, a FieldNames list of strings and
        /// an IncludeChildren flag.
        /// </summary>
        RefreshFieldsActionDef Read_RefreshFieldsActionDef(bool isNullable, bool checkType)
        {
            if (CheckNull("RefreshFieldsActionDef", isNullable, checkType)) return null;
            RefreshFieldsActionDef o = new RefreshFieldsActionDef();
            while (_reader.MoveToNextAttribute())
            {
                if (Read_RuleRepositoryDefBaseAttribute(o)) continue;
                if (IsXmlnsAttribute(_reader.Name)) continue;
                UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
            }
            if (!MoveToChildElements()) return o;
            while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    if (Read_RuleRepositoryDefBaseElement(o)) { }
                    else if (Read_Versions(o)) { }
                    else if ((_reader.LocalName == "FieldNames") && (_reader.NamespaceURI == Ns))
                    {
                        if (!ReadNull())
                        {
                            // The collection is created before the empty-element test. As a
                            // result, <FieldNames/> leaves an empty StringCollection, while a
                            // missing or nil FieldNames leaves the property untouched.
                            if (o.FieldNames == null) o.FieldNames = new StringCollection();
                            if (_reader.IsEmptyElement)
                            {
                                _reader.Skip();
                            }
                            else
                            {
                                _reader.ReadStartElement();
                                _reader.MoveToContent();
                                while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
                                {
                                    if (_reader.NodeType == XmlNodeType.Element)
                                    {
                                        if ((_reader.LocalName == "string") && (_reader.NamespaceURI == Ns))
                                        {
                                            // An item named string that is itself nil is added as
                                            // a null entry, so the count still matches the number
                                            // of item elements. For example, three items with the
                                            // middle one nil give a value, null and a value.
                                            o.FieldNames.Add((ReadNull() ? null : _reader.ReadElementString()));
                                        }
                                        else
                                        {
                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:string");
                                        }
                                    }
                                    else
                                    {
                                        UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:string");
                                    }
                                    _reader.MoveToContent();
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else if ((_reader.LocalName == "IncludeChildren") && (_reader.NamespaceURI == Ns))
                    {
                        // XmlConvert.ToBoolean accepts true, false, 1 and 0, with surrounding
                        // whitespace allowed. Any other text, such as yes, throws a
                        // FormatException that leaves this method.
                        o.IncludeChildren = XmlConvert.ToBoolean(_reader.ReadElementString());
                    }
                    else
                    {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:FieldNames, http://www.ixbelix.com/XmlSchema/Schema:IncludeChildren");
                    }
                }
                else
                {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:FieldNames, http://www.ixbelix.com/XmlSchema/Schema:IncludeChildren");
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads an execute-method action: base members, Versions, the alias, method and
        /// return-target strings, and a ParameterValues list of parameter definitions.
        /// </summary>
        ExecuteMethodActionDef Read_ExecuteMethodActionDef(bool isNullable, bool checkType)
        {
            if (CheckNull("ExecuteMethodActionDef", isNullable, checkType)) return null;
            ExecuteMethodActionDef o = new ExecuteMethodActionDef();
            while (_reader.MoveToNextAttribute())
            {
                if (Read_RuleRepositoryDefBaseAttribute(o)) continue;
                if (IsXmlnsAttribute(_reader.Name)) continue;
                UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
            }
            if (!MoveToChildElements()) return o;
            while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    if (Read_RuleRepositoryDefBaseElement(o)) { }
                    else if (Read_Versions(o)) { }
                    else if ((_reader.LocalName == "AliasName") && (_reader.NamespaceURI == Ns))
                    {
                        o.AliasName = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "MethodName") && (_reader.NamespaceURI == Ns))
                    {
                        o.MethodName = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "MethodReturnAssignTo") && (_reader.NamespaceURI == Ns))
                    {
                        o.MethodReturnAssignTo = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "ParameterValues") && (_reader.NamespaceURI == Ns))
                    {
                        if (!ReadNull())
                        {
                            if (_reader.IsEmptyElement)
                            {
                                _reader.Skip();
                            }
                            else
                            {
                                _reader.ReadStartElement();
                                _reader.MoveToContent();
                                while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
                                {
                                    if (_reader.NodeType == XmlNodeType.Element)
                                    {
                                        if ((_reader.LocalName == "ExecuteMethodActionParamDef") && (_reader.NamespaceURI == Ns))
                                        {
                                            // As with Arguments, ParameterValues is not created
                                            // here and must already exist. Each item is read in
                                            // full by its own reader before it is added.
                                            o.ParameterValues.Add(Read_ExecuteMethodActionParamDef(true, true));
                                        }
                                        else
                                        {
                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteMethodActionParamDef");
                                        }
                                    }
                                    else
                                    {
                                        UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteMethodActionParamDef");
                                    }
                                    _reader.MoveToContent();
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else
                    {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:AliasName, http://www.ixbelix.com/XmlSchema/Schema:MethodName, http://www.ixbelix.com/XmlSchema/Schema:MethodReturnAssignTo, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues");
                    }
                }
                else
                {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:AliasName, http://www.ixbelix.com/XmlSchema/Schema:MethodName, http://www.ixbelix.com/XmlSchema/Schema:MethodReturnAssignTo, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues");
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads one method parameter: its name, full type name, display type name, assembly name,
        /// an IsOut flag and an ArgValue calculation. Versions is not tried here.
        /// </summary>
        ExecuteMethodActionParamDef Read_ExecuteMethodActionParamDef(bool isNullable, bool checkType)
        {
            if (CheckNull("ExecuteMethodActionParamDef", isNullable, checkType)) return null;
            ExecuteMethodActionParamDef o = new ExecuteMethodActionParamDef();
            while (_reader.MoveToNextAttribute())
            {
                if (Read_RuleRepositoryDefBaseAttribute(o)) continue;
                if (IsXmlnsAttribute(_reader.Name)) continue;
                UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
            }
            if (!MoveToChildElements()) return o;
            while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    if (Read_RuleRepositoryDefBaseElement(o)) { }
                    else if ((_reader.LocalName == "ArgName") && (_reader.NamespaceURI == Ns))
                    {
                        o.ArgName = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "FullTypeName") && (_reader.NamespaceURI == Ns))
                    {
                        o.FullTypeName = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "FullDisplayTypeName") && (_reader.NamespaceURI == Ns))
                    {
                        o.FullDisplayTypeName = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "AssemblyName") && (_reader.NamespaceURI == Ns))
                    {
                        o.AssemblyName = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "IsOut") && (_reader.NamespaceURI == Ns))
                    {
                        // The IsOut text goes through XmlConvert.ToBoolean, so only the forms
                        // true, false, 1 and 0 are accepted.
                        o.IsOut = XmlConvert.ToBoolean(_reader.ReadElementString());
                    }
                    else if ((_reader.LocalName == "ArgValue") && (_reader.NamespaceURI == Ns))
                    {
                        o.ArgValue = Read_CalcDef(false, true);
                    }
                    else
                    {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:ArgName, http://www.ixbelix.com/XmlSchema/Schema:FullTypeName, http://www.ixbelix.com/XmlSchema/Schema:FullDisplayTypeName, http://www.ixbelix.com/XmlSchema/Schema:AssemblyName, http://www.ixbelix.com/XmlSchema/Schema:IsOut, http://www.ixbelix.com/XmlSchema/Schema:ArgValue");
                    }
                }
                else
                {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:ArgName, http://www.ixbelix.com/XmlSchema/Schema:FullTypeName, http://www.ixbelix.com/XmlSchema/Schema:FullDisplayTypeName, http://www.ixbelix.com/XmlSchema/Schema:AssemblyName, http://www.ixbelix.com/XmlSchema/Schema:IsOut, http://www.ixbelix.com/XmlSchema/Schema:ArgValue");
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads an execute-JavaScript-function action: base members, Versions, the function name,
        /// the return-assignment target, a ParameterValues list and an IsAsync flag.
        /// </summary>
        ExecuteJavaScriptFunctionActionDef Read_ExecuteJavaScriptFunctionActionDef(bool isNullable, bool checkType)
        {
            if (CheckNull("ExecuteJavaScriptFunctionActionDef", isNullable, checkType)) return null;
            ExecuteJavaScriptFunctionActionDef o = new ExecuteJavaScriptFunctionActionDef();
            while (_reader.MoveToNextAttribute())
            {
                if (Read_RuleRepositoryDefBaseAttribute(o)) continue;
                if (IsXmlnsAttribute(_reader.Name)) continue;
                UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
            }
            if (!MoveToChildElements()) return o;
            while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    if (Read_RuleRepositoryDefBaseElement(o)) { }
                    else if (Read_Versions(o)) { }
                    else if ((_reader.LocalName == "FunctionName") && (_reader.NamespaceURI == Ns))
                    {
                        o.FunctionName = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "FunctionReturnAssignTo") && (_reader.NamespaceURI == Ns))
                    {
                        o.FunctionReturnAssignTo = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "ParameterValues") && (_reader.NamespaceURI == Ns))
                    {
                        if (!ReadNull())
                        {
                            if (_reader.IsEmptyElement)
                            {
                                _reader.Skip();
                            }
                            else
                            {
                                _reader.ReadStartElement();
                                _reader.MoveToContent();
                                while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
                                {
                                    if (_reader.NodeType == XmlNodeType.Element)
                                    {
                                        if ((_reader.LocalName == "ExecuteJavaScriptFunctionActionParamDef") && (_reader.NamespaceURI == Ns))
                                        {
                                            // Items go to a ParameterValues collection that this
                                            // branch does not create. Each item is a JavaScript
                                            // parameter definition read by its own reader.
                                            o.ParameterValues.Add(Read_ExecuteJavaScriptFunctionActionParamDef(true, true));
                                        }
                                        else
                                        {
                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteJavaScriptFunctionActionParamDef");
                                        }
                                    }
                                    else
                                    {
                                        UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteJavaScriptFunctionActionParamDef");
                                    }
                                    _reader.MoveToContent();
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else if ((_reader.LocalName == "IsAsync") && (_reader.NamespaceURI == Ns))
                    {
                        // IsAsync is parsed in the same way as the other flags, and an
                        // unrecognised value throws a FormatException.
                        o.IsAsync = XmlConvert.ToBoolean(_reader.ReadElementString());
                    }
                    else
                    {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:FunctionName, http://www.ixbelix.com/XmlSchema/Schema:FunctionReturnAssignTo, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues, http://www.ixbelix.com/XmlSchema/Schema:IsAsync");
                    }
                }
                else
                {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:FunctionName, http://www.ixbelix.com/XmlSchema/Schema:FunctionReturnAssignTo, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues, http://www.ixbelix.com/XmlSchema/Schema:IsAsync");
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads one JavaScript parameter. Apart from the shared base members, its only child is an
        /// ArgValue calculation; no name or type elements are recognised.
        /// </summary>
        ExecuteJavaScriptFunctionActionParamDef Read_ExecuteJavaScriptFunctionActionParamDef(bool isNullable, bool checkType)
        {
            if (CheckNull("ExecuteJavaScriptFunctionActionParamDef", isNullable, checkType)) return null;
            ExecuteJavaScriptFunctionActionParamDef o = new ExecuteJavaScriptFunctionActionParamDef();
            while (_reader.MoveToNextAttribute())
            {
                if (Read_RuleRepositoryDefBaseAttribute(o)) continue;
                if (IsXmlnsAttribute(_reader.Name)) continue;
                UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
            }
            if (!MoveToChildElements()) return o;
            while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    if (Read_RuleRepositoryDefBaseElement(o)) { }
                    else if ((_reader.LocalName == "ArgValue") && (_reader.NamespaceURI == Ns))
                    {
                        o.ArgValue = Read_CalcDef(false, true);
                    }
                    else
                    {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:ArgValue");
                    }
                }
                else
                {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:ArgValue");
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a fire-notification action: base members, Versions, two enum values given as text,
        /// a NotificationMessage calculation and a FieldName string.
        /// </summary>
        FireNotificationActionDef Read_FireNotificationActionDef(bool isNullable, bool checkType)
        {
            if (CheckNull("FireNotificationActionDef", isNullable, checkType)) return null;
            FireNotificationActionDef o = new FireNotificationActionDef();
            while (_reader.MoveToNextAttribute())
            {
                if (Read_RuleRepositoryDefBaseAttribute(o)) continue;
                if (IsXmlnsAttribute(_reader.Name)) continue;
                UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
            }
            if (!MoveToChildElements()) return o;
            while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    if (Read_RuleRepositoryDefBaseElement(o)) { }
                    else if (Read_Versions(o)) { }
                    else if ((_reader.LocalName == "NotificationType") && (_reader.NamespaceURI == Ns))
                    {
                        // The element text is read in full and then decoded. An unknown value
                        // throws from Read_NotificationType after the reader has already moved
                        // past the element.
                        o.NotificationType = Read_NotificationType(_reader.ReadElementString());
                    }
                    else if ((_reader.LocalName == "NotificationMode") && (_reader.NamespaceURI == Ns))
                    {
                        o.NotificationMode = Read_NotificationMode(_reader.ReadElementString());
                    }
                    else if ((_reader.LocalName == "NotificationMessage") && (_reader.NamespaceURI == Ns))
                    {
                        // The message is a calculation rather than plain text, so it is parsed as
                        // a nested CalcDef.
                        o.NotificationMessage = Read_CalcDef(false, true);
                    }
                    else if ((_reader.LocalName == "FieldName") && (_reader.NamespaceURI == Ns))
                    {
                        o.FieldName = _reader.ReadElementString();
                    }
                    else
                    {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:NotificationType, http://www.ixbelix.com/XmlSchema/Schema:NotificationMode, http://www.ixbelix.com/XmlSchema/Schema:NotificationMessage, http://www.ixbelix.com/XmlSchema/Schema:FieldName");
                    }
                }
                else
                {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:NotificationType, http://www.ixbelix.com/XmlSchema/Schema:NotificationMode, http://www.ixbelix.com/XmlSchema/Schema:NotificationMessage, http://www.ixbelix.com/XmlSchema/Schema:FieldName");
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps the exact element text to a NotificationType member. The match is case-sensitive
        /// and nothing is trimmed: Warning gives NotificationType.Warning, while warning or "
        /// Warning" fall to the default branch.
        /// </summary>
        static NotificationType Read_NotificationType(string s)
        {
            switch (s)
            {
                case @"Informational": return NotificationType.Informational;
                case @"Warning": return NotificationType.Warning;
                case @"Error": return NotificationType.Error;
                // Any text outside the three listed names throws the exception built by
                // CreateUnknownConstantException from that text and the enum type.
                default: throw CreateUnknownConstantException(s, typeof(NotificationType));
            }
        }

        /// <summary>
        /// Maps Single or Multiple, matched exactly and case-sensitively, to a NotificationMode
        /// member; any other text throws in the same way as Read_NotificationType.
        /// </summary>
        static NotificationMode Read_NotificationMode(string s)
        {
            switch (s)
            {
                case @"Single": return NotificationMode.Single;
                case @"Multiple": return NotificationMode.Multiple;
                default: throw CreateUnknownConstantException(s, typeof(NotificationMode));
            }
        }

        /// <summary>
        /// Reads a remove-collection-member action: base members, Versions, a Collection
        /// calculation, a MemberIndex calculation and a MemberIndexExpression string.
        /// </summary>
        RemoveCollectionMemberActionDef Read_RemoveCollectionMemberActionDef(bool isNullable, bool checkType)
        {
            if (CheckNull("RemoveCollectionMemberActionDef", isNullable, checkType)) return null;
            RemoveCollectionMemberActionDef o = new RemoveCollectionMemberActionDef();
            while (_reader.MoveToNextAttribute())
            {
                if (Read_RuleRepositoryDefBaseAttribute(o)) continue;
                if (IsXmlnsAttribute(_reader.Name)) continue;
                UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
            }
            if (!MoveToChildElements()) return o;
            while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    if (Read_RuleRepositoryDefBaseElement(o)) { }
                    else if (Read_Versions(o)) { }
                    else if ((_reader.LocalName == "Collection") && (_reader.NamespaceURI == Ns))
                    {
                        o.Collection = Read_CalcDef(false, true);
                    }
                    else if ((_reader.LocalName == "MemberIndex") && (_reader.NamespaceURI == Ns))
                    {
                        // MemberIndex and MemberIndexExpression are separate branches, so both may
                        // be present. Each one sets its own property, and neither clears the
                        // other.
                        o.MemberIndex = Read_CalcDef(false, true);
                    }
                    else if ((_reader.LocalName == "MemberIndexExpression") && (_reader.NamespaceURI == Ns))
                    {
                        o.MemberIndexExpression = _reader.ReadElementString();
                    }
                    else
                    {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Collection, http://www.ixbelix.com/XmlSchema/Schema:MemberIndex, http://www.ixbelix.com/XmlSchema/Schema:MemberIndexExpression");
                    }
                }
                else
                {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Collection, http://www.ixbelix.com/XmlSchema/Schema:MemberIndex, http://www.ixbelix.com/XmlSchema/Schema:MemberIndexExpression");
                }
                _reader.MoveToContent();
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a send-mail action: base members, Versions, a server name, the address, name,
        /// subject and message calculations, an IsHtml flag and an Attachments list.
        /// </summary>
        SendMailActionDef Read_SendMailActionDef(bool isNullable, bool checkType)
        {
            if (CheckNull("SendMailActionDef", isNullable, checkType)) return null;
            SendMailActionDef o = new SendMailActionDef();
            while (_reader.MoveToNextAttribute())
            {
                if (Read_RuleRepositoryDefBaseAttribute(o)) continue;
                if (IsXmlnsAttribute(_reader.Name)) continue;
                UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
            }
            if (!MoveToChildElements()) return o;
            while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    if (Read_RuleRepositoryDefBaseElement(o)) { }
                    else if (Read_Versions(o)) { }
                    else if ((_reader.LocalName == "SendMailServer") && (_reader.NamespaceURI == Ns))
                    {
                        // Only the server is stored as plain text. From, FromFriendlyName, To,
                        // Subject and Message are each parsed as nested calculations by
                        // Read_CalcDef.
                        o.SendMailServer = _reader.ReadElementString();
                    }
                    else if ((_reader.LocalName == "From") && (_reader.NamespaceURI == Ns))
                    {
                        o.From = Read_CalcDef(false, true);
                    }
                    else if ((_reader.LocalName == "FromFriendlyName") && (_reader.NamespaceURI == Ns))
                    {
                        o.FromFriendlyName = Read_CalcDef(false, true);
                    }
                    else if ((_reader.LocalName == "To") && (_reader.NamespaceURI == Ns))
                    {
                        o.To = Read_CalcDef(false, true);
                    }
                    else if ((_reader.LocalName == "Subject") && (_reader.NamespaceURI == Ns))
                    {
                        o.Subject = Read_CalcDef(false, true);
                    }
                    else if ((_reader.LocalName == "Message") && (_reader.NamespaceURI == Ns))
                    {
                        o.Message = Read_CalcDef(false, true);
                    }
                    else if ((_reader.LocalName == "IsHtml") && (_reader.NamespaceURI == Ns))
                    {
                        // IsHtml is parsed by XmlConvert.ToBoolean, so text other than true,
                        // false, 1 or 0 throws.
                        o.IsHtml = XmlConvert.ToBoolean(_reader.ReadElementString());
                    }
                    else if ((_reader.LocalName == "Attachments") && (_reader.NamespaceURI == Ns))
                    {
                        if (!ReadNull())
                        {
                            // As with FieldNames, the collection is created before the
                            // empty-element test. <Attachments/> therefore yields an empty
                            // collection rather than leaving the property as it was.
                            if (o.Attachments == null) o.Attachments = new SendMailActionAttachmentDefCollection();
                            if (_reader.IsEmptyElement)
                            {
                                _reader.Skip();
                            }
                            else
                            {
                                _reader.ReadStartElement();
                                _reader.MoveToContent();
                                while ((_reader.NodeType != XmlNodeType.EndElement) && _reader.NodeType != XmlNodeType.None)
                                {
                                    if (_reader.NodeType == XmlNodeType.Element)
                                    {
                                        if ((_reader.LocalName == "SendMailActionAttachmentDef") && (_reader.NamespaceURI == Ns))
                                        {
                                            // Each attachment element is read in full by
                                            // Read_SendMailActionAttachmentDef with isNullable
                                            // true, then added. A second Attachments wrapper
                                            // appends to the same collection.
                                            o.Attachments.Add(Read_SendMailActionAttachmentDef(true, true));
                                        }
                                        else
                                        {
                                            UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:SendMailActionAttachmentDef");
                                        }
                                    }
                                    else
                                    {
                                        UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:SendMailActionAttachmentDef");
                                    }
                                    _reader.MoveToContent();
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else
                    {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:SendMailServer, http://www.ixbelix.com/XmlSchema/Schema:From, http://www.ixbelix.com/XmlSchema/Schema:FromFriendlyName, http://www.ixbelix.com/XmlSchema/Schema:To, http://www.ixbelix.com/XmlSchema/Schema:Subject, http://www.ixbelix.com/XmlSchema/Schema:Message, http://www.ixbelix.com/XmlSchema/Schema:IsHtml, http://www.ixbelix.com/XmlSchema/Schema:Attachments");
                    }
                }
                else
                {
                    UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:SendMailServer, http://www.ixbelix.com/XmlSchema/Schema:From, http://www.ixbelix.com/XmlSchema/Schema:FromFriendlyName, http://www.ixbelix.com/XmlSchema/Schema:To, http://www.ixbelix.com/XmlSchema/Schema:Subject, http://www.ixbelix.com/XmlSchema/Schema:Message, http://www.ixbelix.com/XmlSchema/Schema:IsHtml, http://www.ixbelix.com/XmlSchema/Schema:Attachments");
                }
                _reader.MoveToContent();
            }
            // Consumes the send-mail element's end tag, so the caller's loop continues from the
            // next sibling.
            ReadEndElement();
            return o;
        }
    }
}

#pragma warning restore 1591
