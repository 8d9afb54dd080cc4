/*
 * Turns XML for rule-flow designer state and vocabulary definitions into repository objects by
 * walking the shared forward-only reader `_reader` one node at a time. Each object reader creates
 * its instance and sends stray attributes to UnknownNode. It then loops over child elements
 * matched by local name and the Ns namespace, filling scalar fields through XmlConvert and nested
 * objects by calling sibling readers; for example, the state readers call the layout readers. Enum
 * text goes through small static switch methods that throw on any unlisted value. Every reader
 * assumes `_reader` sits on its own element when called, and nested calls advance that same
 * reader, so they must run in document order.
 */
using System.Xml;
using System.Xml.Serialization;
using IxbeLix.Repository;
using IxbeLix.Repository.Serialization;

namespace IxbeLix.Repository.Serialization {
    internal sealed partial class RuleXmlReader {
        /// <summary>
        /// Reads an item state element into a new RuleFlowDesignerItemState, returning null early
        /// when CheckNull reports the element as null for the given isNullable and checkType flags.
        /// Layout, Value and OutcastStatus may come in any order. Any that is absent keeps the
        /// value the constructor gave it, and a repeated one overwrites the earlier value, so the
        /// last occurrence wins.
        /// </summary>
        IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemState Read_RuleFlowDesignerItemState(bool isNullable, bool checkType) {
            if (CheckNull("RuleFlowDesignerItemState", isNullable, checkType))
                return null;
            IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemState o;
            o = new IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemState();
            // Attributes are walked before any child element is touched. An xmlns declaration is
            // passed over, while any other attribute is handed to UnknownNode together with the
            // new object.
            while (_reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode((object) o);
                }
            }
            // When MoveToChildElements returns false, neither the loop nor ReadEndElement runs
            // here, and the object comes back with its constructor defaults.
            if (MoveToChildElements()) {
                // The loop stops on the parent's end tag or at the end of input (NodeType None),
                // so a truncated document ends the loop instead of spinning.
                while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                    if (_reader.NodeType == XmlNodeType.Element) {
                        // Both the local name and the namespace must match, so a Layout element
                        // from any namespace other than Ns falls through to UnknownNode.
                        if (_reader.LocalName == "Layout" && _reader.NamespaceURI == Ns) {
                            // Layout is read by the item-layout reader with isNullable false,
                            // unlike the collection entries further down, which pass true.
                            o.Layout = Read_RuleFlowDesignerItemLayout(false, true);
                        }
                        else if (_reader.LocalName == "Value" && _reader.NamespaceURI == Ns) {
                            o.Value = Read_RuleElementDef(false, true);
                        }
                        else if (_reader.LocalName == "OutcastStatus" && _reader.NamespaceURI == Ns) {
                            // ReadElementString takes the element's text and moves past its end
                            // tag. The text must be one of the four exact, case-sensitive names in
                            // Read_OutcastStatus, so "citizen" in lowercase throws.
                            o.OutcastStatus = Read_OutcastStatus(_reader.ReadElementString());
                        }
                        else {
                            // The second argument lists the qualified names that were allowed at
                            // this point, for UnknownNode to report. Keep it in step with the
                            // branches above when adding an element.
                            UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:Layout, http://www.ixbelix.com/XmlSchema/Schema:Value, http://www.ixbelix.com/XmlSchema/Schema:OutcastStatus");
                        }
                    }
                    else {
                        // Non-element content that MoveToContent does not skip, such as stray text
                        // between children, lands here with the same list of expected names.
                        UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:Layout, http://www.ixbelix.com/XmlSchema/Schema:Value, http://www.ixbelix.com/XmlSchema/Schema:OutcastStatus");
                    }
                    // MoveToContent skips whitespace, comments and processing instructions before
                    // the next test. It does not move off an element or text node, so each branch
                    // above has to advance the reader itself.
                    _reader.MoveToContent();
                }
                // This is reached only after the loop has stopped on an end tag or at the end of
                // input.
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Maps the element text to OutcastStatus by exact, case-sensitive match with no trimming.
        /// For example, " Recluse" with a leading space reaches the default branch and throws the
        /// exception built by CreateUnknownConstantException. The method is static because it uses
        /// no reader state.
        /// </summary>
        static IxbeLix.Repository.RuleFlow.OutcastStatus Read_OutcastStatus(string s) {
        	switch (s) {
        	case "Outcast": return IxbeLix.Repository.RuleFlow.OutcastStatus.Outcast;
        	case "Mercenary": return IxbeLix.Repository.RuleFlow.OutcastStatus.Mercenary;
        	case "Recluse": return IxbeLix.Repository.RuleFlow.OutcastStatus.Recluse;
        	case "Citizen": return IxbeLix.Repository.RuleFlow.OutcastStatus.Citizen;
        	default: throw CreateUnknownConstantException(s, typeof(IxbeLix.Repository.RuleFlow.OutcastStatus));
        	}
        }
        
        /// <summary>
        /// Reads a connection state, which carries only a Layout child. That child is read by
        /// Read_ConnectionLayout, the same reader used for each entry of ConnectionLayouts. Other
        /// children go to UnknownNode, and without a Layout child the result keeps its constructor
        /// defaults.
        /// </summary>
        IxbeLix.Repository.RuleFlow.RuleFlowConnectionState Read_RuleFlowConnectionState(bool isNullable, bool checkType) {
            if (CheckNull("RuleFlowConnectionState", isNullable, checkType))
                return null;
            IxbeLix.Repository.RuleFlow.RuleFlowConnectionState o;
            o = new IxbeLix.Repository.RuleFlow.RuleFlowConnectionState();
            while (_reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode((object) o);
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                    if (_reader.NodeType == XmlNodeType.Element) {
                        if (_reader.LocalName == "Layout" && _reader.NamespaceURI == Ns) {
                            o.Layout = Read_ConnectionLayout(false, true);
                        }
                        else {
                            UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:Layout");
                        }
                    }
                    else {
                        UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:Layout");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Reads the full designer layout: two wrapper elements holding lists of item and
        /// connection layouts, plus a ZoomLevel number, in any order.
        /// </summary>
        IxbeLix.Repository.RuleFlow.RuleFlowDesignerLayout Read_RuleFlowDesignerLayout(bool isNullable, bool checkType) {
            if (CheckNull("RuleFlowDesignerLayout", isNullable, checkType))
                return null;
            IxbeLix.Repository.RuleFlow.RuleFlowDesignerLayout o;
            o = new IxbeLix.Repository.RuleFlow.RuleFlowDesignerLayout();
            while (_reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode((object) o);
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                    if (_reader.NodeType == XmlNodeType.Element) {
                        // ItemLayouts is a wrapper whose children are the individual
                        // DesignerItemLayout entries; the wrapper itself carries no field data.
                        if (_reader.LocalName == "ItemLayouts" && _reader.NamespaceURI == Ns) {
                            // When ReadNull reports the wrapper as null, the list is left
                            // untouched. It stays null unless an earlier wrapper already created
                            // it.
                            if (!ReadNull()) {
                                // The list is created only while still null, so a second
                                // ItemLayouts wrapper appends to the first one's entries rather
                                // than replacing them. For example, wrappers of 2 and then 3
                                // entries give a list of 5.
                                if (o.ItemLayouts == null) o.ItemLayouts = new System.Collections.Generic.List<IxbeLix.Repository.Designer.DesignerItemLayout>();
                                // An empty wrapper such as <ItemLayouts/> has no end tag for
                                // ReadStartElement and ReadEndElement to pair with, so it is
                                // skipped whole. This leaves an empty but non-null list.
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    // ReadStartElement steps inside the wrapper, and MoveToContent
                                    // skips leading whitespace, putting the reader on the first
                                    // entry or on the wrapper's end tag.
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                                        if (_reader.NodeType == XmlNodeType.Element) {
                                            if (_reader.LocalName == "DesignerItemLayout" && _reader.NamespaceURI == Ns) {
                                                // Entries are read with isNullable true, so an entry
                                                // that Read_DesignerItemLayout returns as null is
                                                // appended as a null item. An xsi:type naming
                                                // RuleFlowDesignerItemLayout makes it add that
                                                // subtype instead.
                                                o.ItemLayouts.Add(Read_DesignerItemLayout(true, true));
                                            }
                                            else {
                                                // Inside a wrapper, unknown children are reported
                                                // with no owner object, because they sit in the list
                                                // rather than in a field of o.
                                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:DesignerItemLayout");
                                            }
                                        }
                                        else {
                                            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:DesignerItemLayout");
                                        }
                                        _reader.MoveToContent();
                                    }
                                    // Closes the wrapper; the outer loop then continues with the
                                    // wrapper's next sibling.
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (_reader.LocalName == "ConnectionLayouts" && _reader.NamespaceURI == Ns) {
                            if (!ReadNull()) {
                                // Same pattern as ItemLayouts: the list is created once, repeated
                                // wrappers extend it, and an empty wrapper leaves it empty rather
                                // than null.
                                if (o.ConnectionLayouts == null) o.ConnectionLayouts = new System.Collections.Generic.List<IxbeLix.Repository.Designer.ConnectionLayout>();
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                                        if (_reader.NodeType == XmlNodeType.Element) {
                                            if (_reader.LocalName == "ConnectionLayout" && _reader.NamespaceURI == Ns) {
                                                // Each entry goes through Read_ConnectionLayout with
                                                // isNullable true, the same reader the connection
                                                // state uses for its single Layout.
                                                o.ConnectionLayouts.Add(Read_ConnectionLayout(true, true));
                                            }
                                            else {
                                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ConnectionLayout");
                                            }
                                        }
                                        else {
                                            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ConnectionLayout");
                                        }
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (_reader.LocalName == "ZoomLevel" && _reader.NamespaceURI == Ns) {
                            o.ZoomLevel = System.Xml.XmlConvert.ToDouble(_reader.ReadElementString());
                        }
                        else {
                            UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:ItemLayouts, http://www.ixbelix.com/XmlSchema/Schema:ConnectionLayouts, http://www.ixbelix.com/XmlSchema/Schema:ZoomLevel");
                        }
                    }
                    else {
                        UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:ItemLayouts, http://www.ixbelix.com/XmlSchema/Schema:ConnectionLayouts, http://www.ixbelix.com/XmlSchema/Schema:ZoomLevel");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Reads a designer item layout and, unlike the other readers here, resolves an xsi:type
        /// itself. The type name is read first, then the null flag, then the element's fields.
        /// </summary>
        IxbeLix.Repository.Designer.DesignerItemLayout Read_DesignerItemLayout(bool isNullable, bool checkType) {
            // GetXsiType is consulted only when checkType is true. With false, xsiType stays null
            // and the base type is read.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            // With isNullable false, isNull stays false, so the early null return further down
            // cannot fire.
            if (isNullable) isNull = ReadNull();
            // Tracing the type check: no xsi:type, or DesignerItemLayout in Ns, falls through to
            // the base read. RuleFlowDesignerItemLayout in Ns is handed to the derived reader. Any
            // other name, or a right name in another namespace, throws the exception from
            // CreateUnknownTypeException.
            if (checkType && !(xsiType == null)) {
                if (xsiType.Name != "DesignerItemLayout" || xsiType.Namespace != Ns) {
                    // The derived reader gets checkType false because the type is already settled
                    // here. Returning its result as a DesignerItemLayout relies on
                    // RuleFlowDesignerItemLayout being a subtype. The hand-off comes before the
                    // isNull test, so the derived reader makes its own null decision through
                    // CheckNull.
                    if (xsiType.Name == "RuleFlowDesignerItemLayout" && xsiType.Namespace == Ns)
                        return Read_RuleFlowDesignerItemLayout(isNullable, false);
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            // The null return comes only after the type check, so an unrecognised xsi:type throws
            // even when the element is null.
            if (isNull) return null;
            IxbeLix.Repository.Designer.DesignerItemLayout o;
            o = new IxbeLix.Repository.Designer.DesignerItemLayout();
            // This type defines no attributes of its own, so any attribute other than an xmlns
            // declaration goes to UnknownNode.
            while (_reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode((object) o);
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                    if (_reader.NodeType == XmlNodeType.Element) {
                        if (_reader.LocalName == "ID" && _reader.NamespaceURI == Ns) {
                            // ID and ParentID go through XmlConvert.ToGuid, which throws a
                            // FormatException for text that is not a GUID. The exception leaves
                            // this method; no default value is kept.
                            o.ID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "ParentID" && _reader.NamespaceURI == Ns) {
                            o.ParentID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "Left" && _reader.NamespaceURI == Ns) {
                            // Left, Top, Width and Height are parsed as XML Schema doubles with no
                            // range check, so negative or NaN sizes pass through as read.
                            o.Left = System.Xml.XmlConvert.ToDouble(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "Top" && _reader.NamespaceURI == Ns) {
                            o.Top = System.Xml.XmlConvert.ToDouble(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "Width" && _reader.NamespaceURI == Ns) {
                            o.Width = System.Xml.XmlConvert.ToDouble(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "Height" && _reader.NamespaceURI == Ns) {
                            o.Height = System.Xml.XmlConvert.ToDouble(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "ZIndex" && _reader.NamespaceURI == Ns) {
                            // ZIndex is an Int32, so text outside its range, such as "3000000000",
                            // makes XmlConvert.ToInt32 throw an OverflowException.
                            o.ZIndex = System.Xml.XmlConvert.ToInt32(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "IsSelected" && _reader.NamespaceURI == Ns) {
                            // XmlConvert.ToBoolean accepts "true", "false", "1" and "0". It
                            // rejects "True" or "yes" with a FormatException.
                            o.IsSelected = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "IsGroup" && _reader.NamespaceURI == Ns) {
                            o.IsGroup = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else {
                            // This expected-name list covers only the nine base fields; the
                            // derived reader below keeps its own longer list.
                            UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:ID, http://www.ixbelix.com/XmlSchema/Schema:ParentID, http://www.ixbelix.com/XmlSchema/Schema:Left, http://www.ixbelix.com/XmlSchema/Schema:Top, http://www.ixbelix.com/XmlSchema/Schema:Width, http://www.ixbelix.com/XmlSchema/Schema:Height, http://www.ixbelix.com/XmlSchema/Schema:ZIndex, http://www.ixbelix.com/XmlSchema/Schema:IsSelected, http://www.ixbelix.com/XmlSchema/Schema:IsGroup");
                        }
                    }
                    else {
                        UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:ID, http://www.ixbelix.com/XmlSchema/Schema:ParentID, http://www.ixbelix.com/XmlSchema/Schema:Left, http://www.ixbelix.com/XmlSchema/Schema:Top, http://www.ixbelix.com/XmlSchema/Schema:Width, http://www.ixbelix.com/XmlSchema/Schema:Height, http://www.ixbelix.com/XmlSchema/Schema:ZIndex, http://www.ixbelix.com/XmlSchema/Schema:IsSelected, http://www.ixbelix.com/XmlSchema/Schema:IsGroup");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Reads the rule-flow item layout, the subtype that Read_DesignerItemLayout hands off to.
        /// It repeats the nine base field branches in full and adds FontSize, ContentKey,
        /// ConvergenceKey, ShapeType, TextSource and Alias, so a new base field has to be added to
        /// both readers. The null case is decided by CheckNull alone.
        /// </summary>
        IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemLayout Read_RuleFlowDesignerItemLayout(bool isNullable, bool checkType) {
            if (CheckNull("RuleFlowDesignerItemLayout", isNullable, checkType))
                return null;
            IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemLayout o;
            o = new IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemLayout();
            while (_reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode((object) o);
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                    if (_reader.NodeType == XmlNodeType.Element) {
                        if (_reader.LocalName == "ID" && _reader.NamespaceURI == Ns) {
                            o.ID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "ParentID" && _reader.NamespaceURI == Ns) {
                            o.ParentID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "Left" && _reader.NamespaceURI == Ns) {
                            o.Left = System.Xml.XmlConvert.ToDouble(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "Top" && _reader.NamespaceURI == Ns) {
                            o.Top = System.Xml.XmlConvert.ToDouble(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "Width" && _reader.NamespaceURI == Ns) {
                            o.Width = System.Xml.XmlConvert.ToDouble(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "Height" && _reader.NamespaceURI == Ns) {
                            o.Height = System.Xml.XmlConvert.ToDouble(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "ZIndex" && _reader.NamespaceURI == Ns) {
                            o.ZIndex = System.Xml.XmlConvert.ToInt32(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "IsSelected" && _reader.NamespaceURI == Ns) {
                            o.IsSelected = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "IsGroup" && _reader.NamespaceURI == Ns) {
                            o.IsGroup = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "FontSize" && _reader.NamespaceURI == Ns) {
                            // FontSize is parsed as an XML Schema double with no range check, like
                            // the position and size fields.
                            o.FontSize = System.Xml.XmlConvert.ToDouble(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "ContentKey" && _reader.NamespaceURI == Ns) {
                            // ContentKey and ConvergenceKey are parsed as GUIDs like ID and throw
                            // the same FormatException on malformed text.
                            o.ContentKey = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "ConvergenceKey" && _reader.NamespaceURI == Ns) {
                            o.ConvergenceKey = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "ShapeType" && _reader.NamespaceURI == Ns) {
                            // ShapeType and TextSource go through the static enum readers below,
                            // which accept only their listed names.
                            o.ShapeType = Read_RuleFlowShapeType(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "TextSource" && _reader.NamespaceURI == Ns) {
                            o.TextSource = Read_RuleFlowShapeTextSource(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "Alias" && _reader.NamespaceURI == Ns) {
                            // Alias is kept as the raw element text, with no conversion or check.
                            o.Alias = _reader.ReadElementString();
                        }
                        else {
                            // Besides the nine base names, this list names the six added fields
                            // and must follow any change to the branches above.
                            UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:ID, http://www.ixbelix.com/XmlSchema/Schema:ParentID, http://www.ixbelix.com/XmlSchema/Schema:Left, http://www.ixbelix.com/XmlSchema/Schema:Top, http://www.ixbelix.com/XmlSchema/Schema:Width, http://www.ixbelix.com/XmlSchema/Schema:Height, http://www.ixbelix.com/XmlSchema/Schema:ZIndex, http://www.ixbelix.com/XmlSchema/Schema:IsSelected, http://www.ixbelix.com/XmlSchema/Schema:IsGroup, http://www.ixbelix.com/XmlSchema/Schema:FontSize, http://www.ixbelix.com/XmlSchema/Schema:ContentKey, http://www.ixbelix.com/XmlSchema/Schema:ConvergenceKey, http://www.ixbelix.com/XmlSchema/Schema:ShapeType, http://www.ixbelix.com/XmlSchema/Schema:TextSource, http://www.ixbelix.com/XmlSchema/Schema:Alias");
                        }
                    }
                    else {
                        UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:ID, http://www.ixbelix.com/XmlSchema/Schema:ParentID, http://www.ixbelix.com/XmlSchema/Schema:Left, http://www.ixbelix.com/XmlSchema/Schema:Top, http://www.ixbelix.com/XmlSchema/Schema:Width, http://www.ixbelix.com/XmlSchema/Schema:Height, http://www.ixbelix.com/XmlSchema/Schema:ZIndex, http://www.ixbelix.com/XmlSchema/Schema:IsSelected, http://www.ixbelix.com/XmlSchema/Schema:IsGroup, http://www.ixbelix.com/XmlSchema/Schema:FontSize, http://www.ixbelix.com/XmlSchema/Schema:ContentKey, http://www.ixbelix.com/XmlSchema/Schema:ConvergenceKey, http://www.ixbelix.com/XmlSchema/Schema:ShapeType, http://www.ixbelix.com/XmlSchema/Schema:TextSource, http://www.ixbelix.com/XmlSchema/Schema:Alias");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Maps text-source text to its three values by exact match; any other text, including a
        /// different letter case, throws.
        /// </summary>
        static IxbeLix.Repository.RuleFlow.RuleFlowShapeTextSource Read_RuleFlowShapeTextSource(string s) {
        	switch (s) {
        	case "Value": return IxbeLix.Repository.RuleFlow.RuleFlowShapeTextSource.Value;
        	case "Alias": return IxbeLix.Repository.RuleFlow.RuleFlowShapeTextSource.Alias;
        	case "Name": return IxbeLix.Repository.RuleFlow.RuleFlowShapeTextSource.Name;
        	default: throw CreateUnknownConstantException(s, typeof(IxbeLix.Repository.RuleFlow.RuleFlowShapeTextSource));
        	}
        }
        
        /// <summary>
        /// Maps shape-type text to its ten values by exact, case-sensitive match. So "Workflow"
        /// with a lowercase f is rejected, while "WorkFlow" is accepted.
        /// </summary>
        static IxbeLix.Repository.RuleFlow.RuleFlowShapeType Read_RuleFlowShapeType(string s) {
        	switch (s) {
        	case "Unspecified": return IxbeLix.Repository.RuleFlow.RuleFlowShapeType.Unspecified;
        	case "Start": return IxbeLix.Repository.RuleFlow.RuleFlowShapeType.Start;
        	case "Condition": return IxbeLix.Repository.RuleFlow.RuleFlowShapeType.Condition;
        	case "RuleSet": return IxbeLix.Repository.RuleFlow.RuleFlowShapeType.RuleSet;
        	case "RuleFlow": return IxbeLix.Repository.RuleFlow.RuleFlowShapeType.RuleFlow;
        	case "WorkFlow": return IxbeLix.Repository.RuleFlow.RuleFlowShapeType.WorkFlow;
        	case "MemberRuleSet": return IxbeLix.Repository.RuleFlow.RuleFlowShapeType.MemberRuleSet;
        	case "Halt": return IxbeLix.Repository.RuleFlow.RuleFlowShapeType.Halt;
        	case "Convergence": return IxbeLix.Repository.RuleFlow.RuleFlowShapeType.Convergence;
        	case "End": return IxbeLix.Repository.RuleFlow.RuleFlowShapeType.End;
        	default: throw CreateUnknownConstantException(s, typeof(IxbeLix.Repository.RuleFlow.RuleFlowShapeType));
        	}
        }
        
        /// <summary>
        /// Reads one connection layout. ID, SourceID and SinkID are parsed as GUIDs, SourcePort,
        /// SinkPort and ZIndex as Int32, and Route as plain text. It serves both the single Layout
        /// of a connection state and each entry of ConnectionLayouts, and returns null only when
        /// CheckNull reports the element as null.
        /// </summary>
        IxbeLix.Repository.Designer.ConnectionLayout Read_ConnectionLayout(bool isNullable, bool checkType) {
            if (CheckNull("ConnectionLayout", isNullable, checkType))
                return null;
            IxbeLix.Repository.Designer.ConnectionLayout o;
            o = new IxbeLix.Repository.Designer.ConnectionLayout();
            while (_reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode((object) o);
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                    if (_reader.NodeType == XmlNodeType.Element) {
                        if (_reader.LocalName == "ID" && _reader.NamespaceURI == Ns) {
                            o.ID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "SourceID" && _reader.NamespaceURI == Ns) {
                            o.SourceID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "SinkID" && _reader.NamespaceURI == Ns) {
                            o.SinkID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "SourcePort" && _reader.NamespaceURI == Ns) {
                            // Port numbers are parsed as Int32 with no range check, so negative
                            // values are accepted as read.
                            o.SourcePort = System.Xml.XmlConvert.ToInt32(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "SinkPort" && _reader.NamespaceURI == Ns) {
                            o.SinkPort = System.Xml.XmlConvert.ToInt32(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "Route" && _reader.NamespaceURI == Ns) {
                            // Route is stored as raw text, and its content is not parsed here.
                            o.Route = _reader.ReadElementString();
                        }
                        else if (_reader.LocalName == "ConnectionType" && _reader.NamespaceURI == Ns) {
                            // ConnectionType accepts only the three names in Read_ConnectionType.
                            o.ConnectionType = Read_ConnectionType(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "ZIndex" && _reader.NamespaceURI == Ns) {
                            o.ZIndex = System.Xml.XmlConvert.ToInt32(_reader.ReadElementString());
                        }
                        else if (_reader.LocalName == "IsSelected" && _reader.NamespaceURI == Ns) {
                            o.IsSelected = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                        }
                        else {
                            UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:ID, http://www.ixbelix.com/XmlSchema/Schema:SourceID, http://www.ixbelix.com/XmlSchema/Schema:SinkID, http://www.ixbelix.com/XmlSchema/Schema:SourcePort, http://www.ixbelix.com/XmlSchema/Schema:SinkPort, http://www.ixbelix.com/XmlSchema/Schema:Route, http://www.ixbelix.com/XmlSchema/Schema:ConnectionType, http://www.ixbelix.com/XmlSchema/Schema:ZIndex, http://www.ixbelix.com/XmlSchema/Schema:IsSelected");
                        }
                    }
                    else {
                        UnknownNode((object) o, @"http://www.ixbelix.com/XmlSchema/Schema:ID, http://www.ixbelix.com/XmlSchema/Schema:SourceID, http://www.ixbelix.com/XmlSchema/Schema:SinkID, http://www.ixbelix.com/XmlSchema/Schema:SourcePort, http://www.ixbelix.com/XmlSchema/Schema:SinkPort, http://www.ixbelix.com/XmlSchema/Schema:Route, http://www.ixbelix.com/XmlSchema/Schema:ConnectionType, http://www.ixbelix.com/XmlSchema/Schema:ZIndex, http://www.ixbelix.com/XmlSchema/Schema:IsSelected");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Maps connection-type text by exact match. Explicit here belongs to a different enum than
        /// RuleSetFireMode.Explicit even though the text is the same, so the target enum is set by
        /// which reader is called.
        /// </summary>
        static IxbeLix.Repository.Designer.ConnectionType Read_ConnectionType(string s) {
        	switch (s) {
        	case "Unspecified": return IxbeLix.Repository.Designer.ConnectionType.Unspecified;
        	case "Implicit": return IxbeLix.Repository.Designer.ConnectionType.Implicit;
        	case "Explicit": return IxbeLix.Repository.Designer.ConnectionType.Explicit;
        	default: throw CreateUnknownConstantException(s, typeof(IxbeLix.Repository.Designer.ConnectionType));
        	}
        }
        
        /// <summary>
        /// Maps run-mode text to six values by exact match with no prefix matching. So
        /// "RunUntilResolved" and "RunUntilFullyResolved" map to separate values, and "RunOnce "
        /// with a trailing space throws.
        /// </summary>
        static IxbeLix.Repository.RuleElements.RuleSetRunMode Read_RuleSetRunMode(string s) {
        	switch (s) {
        	case "RunOnce": return IxbeLix.Repository.RuleElements.RuleSetRunMode.RunOnce;
        	case "RunUntilResolved": return IxbeLix.Repository.RuleElements.RuleSetRunMode.RunUntilResolved;
        	case "RunUntilFullyResolved": return IxbeLix.Repository.RuleElements.RuleSetRunMode.RunUntilFullyResolved;
        	case "Optimized": return IxbeLix.Repository.RuleElements.RuleSetRunMode.Optimized;
        	case "Sequential": return IxbeLix.Repository.RuleElements.RuleSetRunMode.Sequential;
        	case "SequentialRunOnce": return IxbeLix.Repository.RuleElements.RuleSetRunMode.SequentialRunOnce;
        	default: throw CreateUnknownConstantException(s, typeof(IxbeLix.Repository.RuleElements.RuleSetRunMode));
        	}
        }
        
        /// <summary>
        /// Maps fire-mode text to Auto, Procedural or Explicit, throwing for any other text.
        /// </summary>
        static IxbeLix.Repository.RuleElements.RuleSetFireMode Read_RuleSetFireMode(string s) {
        	switch (s) {
        	case "Auto": return IxbeLix.Repository.RuleElements.RuleSetFireMode.Auto;
        	case "Procedural": return IxbeLix.Repository.RuleElements.RuleSetFireMode.Procedural;
        	case "Explicit": return IxbeLix.Repository.RuleElements.RuleSetFireMode.Explicit;
        	default: throw CreateUnknownConstantException(s, typeof(IxbeLix.Repository.RuleElements.RuleSetFireMode));
        	}
        }
        
        /// <summary>
        /// Returns null when CheckNull reports the element as null, before any instance is made.
        /// Otherwise the new VocabularyDef is filled by Read_VocabularyDefContents.
        /// </summary>
        IxbeLix.Repository.Vocabulary.VocabularyDef Read_VocabularyDef(bool isNullable, bool checkType) {
            if (CheckNull("VocabularyDef", isNullable, checkType))
                return null;
            IxbeLix.Repository.Vocabulary.VocabularyDef o;
            o = new IxbeLix.Repository.Vocabulary.VocabularyDef();
            Read_VocabularyDefContents(o);
            return o;
        }

        /// <summary>
        /// Fills an existing VocabularyDef from the current element, so it can also populate an
        /// instance made by a caller. The reader has to be on the element's start tag with its
        /// attributes not yet visited. Shared base fields are read by
        /// Read_RuleRepositoryDefBaseAttribute and Read_RuleRepositoryDefBaseElement, and only what
        /// they do not accept is matched against the vocabulary's own children.
        /// </summary>
        public void Read_VocabularyDefContents(IxbeLix.Repository.Vocabulary.VocabularyDef o) {
            while (_reader.MoveToNextAttribute()) {
                // Each attribute is offered to the base attribute reader first. Only when that
                // returns false does the xmlns test apply, and the unknown report then lists the
                // names from UnknownRuleRepositoryDefBaseAttributeNames.
                if (!Read_RuleRepositoryDefBaseAttribute(o)) {
                    if (!IsXmlnsAttribute(_reader.Name)) UnknownNode((object) o, UnknownRuleRepositoryDefBaseAttributeNames);
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                    if (_reader.NodeType == XmlNodeType.Element) {
                        // Base elements take priority: any child the base element reader accepts
                        // never reaches the Templates or TemplateAvailabilitySettings checks.
                        if (!Read_RuleRepositoryDefBaseElement(o)) {
                            if (_reader.LocalName == "Templates" && _reader.NamespaceURI == Ns) {
                                if (!ReadNull()) {
                                    // Templates is a TemplateDefCollection rather than a List. As
                                    // with the designer lists, it is created only once, so
                                    // repeated wrappers append, and an empty wrapper leaves an
                                    // empty collection.
                                    if (o.Templates == null) o.Templates = new IxbeLix.Repository.Vocabulary.TemplateDefCollection();
                                    if (_reader.IsEmptyElement) {
                                        _reader.Skip();
                                    }
                                    else {
                                        _reader.ReadStartElement();
                                        _reader.MoveToContent();
                                        while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                                            if (_reader.NodeType == XmlNodeType.Element) {
                                                if (_reader.LocalName == "TemplateDef" && _reader.NamespaceURI == Ns) {
                                                    // Each TemplateDef entry is read with isNullable
                                                    // true and added exactly as returned, including a
                                                    // null result.
                                                    o.Templates.Add(Read_TemplateDef(true, true));
                                                }
                                                else {
                                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TemplateDef");
                                                }
                                            }
                                            else {
                                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TemplateDef");
                                            }
                                            _reader.MoveToContent();
                                        }
                                        ReadEndElement();
                                    }
                                }
                            }
                            else if (_reader.LocalName == "TemplateAvailabilitySettings" && _reader.NamespaceURI == Ns) {
                                if (!ReadNull()) {
                                    // Same wrapper pattern for TemplateAvailabilitySettings and
                                    // its TemplateAvailabilitySetting entries: created once,
                                    // appended across wrappers, empty for an empty wrapper.
                                    if (o.TemplateAvailabilitySettings == null) o.TemplateAvailabilitySettings = new IxbeLix.Repository.Vocabulary.TemplateAvailabilitySettingCollection();
                                    if (_reader.IsEmptyElement) {
                                        _reader.Skip();
                                    }
                                    else {
                                        _reader.ReadStartElement();
                                        _reader.MoveToContent();
                                        while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None) {
                                            if (_reader.NodeType == XmlNodeType.Element) {
                                                if (_reader.LocalName == "TemplateAvailabilitySetting" && _reader.NamespaceURI == Ns) {
                                                    // Each setting is read with isNullable true and
                                                    // added as returned, so a null result becomes a null
                                                    // item.
                                                    o.TemplateAvailabilitySettings.Add(Read_TemplateAvailabilitySetting(true, true));
                                                }
                                                else {
                                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TemplateAvailabilitySetting");
                                                }
                                            }
                                            else {
                                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TemplateAvailabilitySetting");
                                            }
                                            _reader.MoveToContent();
                                        }
                                        ReadEndElement();
                                    }
                                }
                            }
                            else {
                                // The expected-name list is the base element names followed by the
                                // two vocabulary wrappers, joined by string concatenation each
                                // time an unknown child is met.
                                UnknownNode((object) o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Templates, http://www.ixbelix.com/XmlSchema/Schema:TemplateAvailabilitySettings");
                            }
                        }
                    }
                    else {
                        UnknownNode((object) o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Templates, http://www.ixbelix.com/XmlSchema/Schema:TemplateAvailabilitySettings");
                    }
                    _reader.MoveToContent();
                }
                // Closes the vocabulary element once its base and vocabulary children have all
                // been consumed.
                ReadEndElement();
            }
        }
    }
}
