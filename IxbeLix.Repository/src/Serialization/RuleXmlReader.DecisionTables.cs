/*
 * Reads decision table definitions from XML: the table, its condition and action dimensions, their
 * values, and value list references with their parameters. Every reader works on the shared cursor
 * _reader in the same order. It checks for a null element, creates the object and scans the
 * attributes. It then loops over the child elements and dispatches each by local name and the
 * namespace Ns. Repeated child items are gathered by inner loops that call the item reader for
 * each entry, and enum text is mapped by string switches. Each reader expects the cursor on its
 * element's start tag, and callers call MoveToContent after it returns.
 */
namespace IxbeLix.Repository.Serialization {
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <summary>
    ///This is an internal class and should not be used by outside code</summary>
    internal sealed partial class RuleXmlReader {
        
        /// <summary>
        /// Builds a DecisionTableDef from the element under the cursor. Shared base members and
        /// versions are tried first through helper readers, and the chain tests this type's own
        /// names only when they decline an element. Children are matched one at a time by name, so
        /// they may come in any order. A repeated scalar element simply overwrites the earlier
        /// value.
        /// </summary>
        private IxbeLix.Repository.DecisionTables.DecisionTableDef Read_DecisionTableDef(bool isNullable, bool checkType) {
            // If CheckNull reports true, the method returns null before any object is made or any
            // attribute is read.
            if (CheckNull("DecisionTableDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.DecisionTables.DecisionTableDef o = new IxbeLix.Repository.DecisionTables.DecisionTableDef();
            // Attributes are visited one by one. Each is first offered to the base-member reader.
            // It goes to UnknownNode, with the accepted base attribute names, only if that reader
            // declines it and it is not a namespace declaration.
            while (_reader.MoveToNextAttribute()) {
                if ((Read_RuleRepositoryDefBaseAttribute(o) == false)) {
                    if ((IsXmlnsAttribute(_reader.Name) == false)) {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                    }
                }
            }
            // read all element nodes
            if ((MoveToChildElements() == false)) {
                // With no child elements there is nothing more to read, so the table keeps
                // whatever values its constructor gave it. ReadEndElement is not reached on this
                // path.
                return o;
            }
            // A do-while fits because MoveToChildElements has already found a first node. The loop
            // then runs until it meets the parent's end tag or the input ends (NodeType None).
            do {
                // Only element nodes are dispatched. Any other node that MoveToContent does not
                // skip, such as text between children, falls to the else branch at the bottom.
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Read_RuleRepositoryDefBaseElement and Read_Versions each return true when
                    // they have consumed the current element. A false result means the element is
                    // still unread, and the name tests below get their turn.
                    if ((Read_RuleRepositoryDefBaseElement(o) == false)) {
                        if ((Read_Versions(o) == false)) {
                            if (((_reader.LocalName == "Conditions") 
                                        && (_reader.NamespaceURI == Ns))) {
                                // When ReadNull returns true the whole block is skipped, so
                                // o.Conditions is left exactly as it was rather than replaced or
                                // cleared.
                                if ((ReadNull() == false)) {
                                    // The collection is created only if it is absent, so two
                                    // Conditions elements in one table append into a single
                                    // collection. One wrapper with two items and another with
                                    // three give five items.
                                    if ((o.Conditions == null)) {
                                        o.Conditions = new IxbeLix.Repository.DecisionTables.ConditionDimensionDefCollection();
                                    }
                                    // An empty element in self-closing form is skipped with no
                                    // items read. Because the collection was created just above,
                                    // the result is an empty but non-null collection.
                                    if (_reader.IsEmptyElement) {
                                        _reader.Skip();
                                    }
                                    else {
                                        // ReadStartElement moves past the wrapper's start tag, and
                                        // MoveToContent skips whitespace and comments. The inner
                                        // loop therefore begins on the first real child or on the
                                        // closing tag.
                                        _reader.ReadStartElement();
                                        _reader.MoveToContent();
                                        // The inner loop stops at the wrapper's end tag or at end
                                        // of input. It relies on each item reader leaving the
                                        // cursor past its own child element.
                                        while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                    && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                            if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                                if (((_reader.LocalName == "ConditionDimensionDef") 
                                                            && (_reader.NamespaceURI == Ns))) {
                                                    // Items are read with isNullable true, and the
                                                    // return value is added without a check, so a null
                                                    // result from the item reader becomes a null entry
                                                    // in the collection.
                                                    o.Conditions.Add(Read_ConditionDimensionDef(true, true));
                                                }
                                                else {
                                                    // A child element with any other name is handed to
                                                    // UnknownNode with null as the object and
                                                    // ConditionDimensionDef as the only expected name.
                                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ConditionDimensionDef");
                                                }
                                            }
                                            else {
                                                // Non-element nodes inside the wrapper, such as
                                                // stray text, get the same treatment as a wrongly
                                                // named child.
                                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ConditionDimensionDef");
                                            }
                                            // MoveToContent after every child brings the cursor to
                                            // the next child or to the end tag that ends the inner
                                            // loop.
                                            _reader.MoveToContent();
                                        }
                                        // ReadEndElement is called at the wrapper's end tag, and
                                        // the outer loop's MoveToContent then finds the table's
                                        // next child.
                                        ReadEndElement();
                                    }
                                }
                            }
                            else {
                                // Actions follows the same wrapper pattern as Conditions: created
                                // on first sight, appended to on repeats, left empty by a
                                // self-closing element, and filled from ActionDimensionDef
                                // children.
                                if (((_reader.LocalName == "Actions") 
                                            && (_reader.NamespaceURI == Ns))) {
                                    if ((ReadNull() == false)) {
                                        if ((o.Actions == null)) {
                                            o.Actions = new IxbeLix.Repository.DecisionTables.ActionDimensionDefCollection();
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
                                                    if (((_reader.LocalName == "ActionDimensionDef") 
                                                                && (_reader.NamespaceURI == Ns))) {
                                                        o.Actions.Add(Read_ActionDimensionDef(true, true));
                                                    }
                                                    else {
                                                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ActionDimensionDef");
                                                    }
                                                }
                                                else {
                                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ActionDimensionDef");
                                                }
                                                _reader.MoveToContent();
                                            }
                                            ReadEndElement();
                                        }
                                    }
                                }
                                else {
                                    // Decisions uses the same wrapper pattern. Each DecisionDef
                                    // child is read by Read_DecisionDef and added in document
                                    // order, so item order in the XML is the order in the
                                    // collection.
                                    if (((_reader.LocalName == "Decisions") 
                                                && (_reader.NamespaceURI == Ns))) {
                                        if ((ReadNull() == false)) {
                                            if ((o.Decisions == null)) {
                                                o.Decisions = new IxbeLix.Repository.DecisionTables.DecisionDefCollection();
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
                                                        if (((_reader.LocalName == "DecisionDef") 
                                                                    && (_reader.NamespaceURI == Ns))) {
                                                            o.Decisions.Add(Read_DecisionDef(true, true));
                                                        }
                                                        else {
                                                            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:DecisionDef");
                                                        }
                                                    }
                                                    else {
                                                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:DecisionDef");
                                                    }
                                                    _reader.MoveToContent();
                                                }
                                                ReadEndElement();
                                            }
                                        }
                                    }
                                    else {
                                        if (((_reader.LocalName == "Exhaustive") 
                                                    && (_reader.NamespaceURI == Ns))) {
                                            // XmlConvert.ToBoolean accepts only true, false, 1 or
                                            // 0 after trimming whitespace. A value such as yes or
                                            // an empty element throws a FormatException instead of
                                            // being read as false.
                                            o.Exhaustive = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                                        }
                                        else {
                                            if (((_reader.LocalName == "ExitOnFirstTrue") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Read the same way as Exhaustive, so 1 becomes true
                                                // and 0 becomes false. A later ExitOnFirstTrue
                                                // element overwrites an earlier one.
                                                o.ExitOnFirstTrue = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                                            }
                                            else {
                                                // Read_ContextVersionSettings is tried only after
                                                // the table's earlier names fail to match. As with
                                                // the base readers, false means the element was left
                                                // unread for the tests below.
                                                if ((Read_ContextVersionSettings(o) == false)) {
                                                    // Unlike Conditions, Actions and Decisions,
                                                    // SortOrder has no creation step. NameSortOrderDef
                                                    // items are added to whatever collection the new
                                                    // DecisionTableDef already holds in that property.
                                                    if (((_reader.LocalName == "SortOrder") 
                                                                && (_reader.NamespaceURI == Ns))) {
                                                        if ((ReadNull() == false)) {
                                                            if (_reader.IsEmptyElement) {
                                                                _reader.Skip();
                                                            }
                                                            else {
                                                                _reader.ReadStartElement();
                                                                _reader.MoveToContent();
                                                                while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                                            && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                                                    if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                                                        if (((_reader.LocalName == "NameSortOrderDef") 
                                                                                    && (_reader.NamespaceURI == Ns))) {
                                                                            // Each NameSortOrderDef is read with isNullable true
                                                                            // and appended in document order, so a second
                                                                            // SortOrder wrapper extends the same list.
                                                                            o.SortOrder.Add(Read_NameSortOrderDef(true, true));
                                                                        }
                                                                        else {
                                                                            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:NameSortOrderDef");
                                                                        }
                                                                    }
                                                                    else {
                                                                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:NameSortOrderDef");
                                                                    }
                                                                    _reader.MoveToContent();
                                                                }
                                                                ReadEndElement();
                                                            }
                                                        }
                                                    }
                                                    else {
                                                        if (((_reader.LocalName == "UseCompatibilityMode") 
                                                                    && (_reader.NamespaceURI == Ns))) {
                                                            // UseCompatibilityMode is the last name tested. Any
                                                            // other element in the namespace Ns, or any element
                                                            // in another namespace, falls through to the
                                                            // UnknownNode call below.
                                                            o.UseCompatibilityMode = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                                                        }
                                                        else {
                                                            // The expected-name text combines the base element
                                                            // names with every element this reader accepts,
                                                            // including names handled by the helper readers
                                                            // earlier in the chain.
                                                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", http://www.ixbelix.com/XmlSchema/Schema:Versions" 
                                                                            + (", http://www.ixbelix.com/XmlSchema/Schema:Conditions" 
                                                                            + (", http://www.ixbelix.com/XmlSchema/Schema:Actions" 
                                                                            + (", http://www.ixbelix.com/XmlSchema/Schema:Decisions" 
                                                                            + (", http://www.ixbelix.com/XmlSchema/Schema:Exhaustive" 
                                                                            + (", http://www.ixbelix.com/XmlSchema/Schema:ExitOnFirstTrue" 
                                                                            + (", http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings" 
                                                                            + (", http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName" 
                                                                            + (", http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName" 
                                                                            + (", http://www.ixbelix.com/XmlSchema/Schema:SortOrder" 
                                                                            + ", http://www.ixbelix.com/XmlSchema/Schema:UseCompatibilityMode"))))))))))));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    // Non-element nodes reached at this level are reported with the same
                    // expected-name list as unmatched elements.
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + (", http://www.ixbelix.com/XmlSchema/Schema:Versions" 
                                    + (", http://www.ixbelix.com/XmlSchema/Schema:Conditions" 
                                    + (", http://www.ixbelix.com/XmlSchema/Schema:Actions" 
                                    + (", http://www.ixbelix.com/XmlSchema/Schema:Decisions" 
                                    + (", http://www.ixbelix.com/XmlSchema/Schema:Exhaustive" 
                                    + (", http://www.ixbelix.com/XmlSchema/Schema:ExitOnFirstTrue" 
                                    + (", http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings" 
                                    + (", http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName" 
                                    + (", http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName" 
                                    + (", http://www.ixbelix.com/XmlSchema/Schema:SortOrder" 
                                    + ", http://www.ixbelix.com/XmlSchema/Schema:UseCompatibilityMode"))))))))))));
                }
                // Skips whitespace and comments so the while condition below tests the next real
                // node.
                _reader.MoveToContent();
            }
            // Ends at the table's own end tag. Nested end tags never reach this test because the
            // inner loops and child readers consume them first.
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)));
            // Runs only when child elements were present, for the end tag that stopped the loop.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds one condition dimension from eleven child elements and no attributes of its own.
        /// Text elements are copied as strings, flags and IDs are parsed with XmlConvert, and the
        /// condition values and value list come from nested readers.
        /// </summary>
        private IxbeLix.Repository.DecisionTables.ConditionDimensionDef Read_ConditionDimensionDef(bool isNullable, bool checkType) {
            if (CheckNull("ConditionDimensionDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.DecisionTables.ConditionDimensionDef o = new IxbeLix.Repository.DecisionTables.ConditionDimensionDef();
            // Every attribute other than a namespace declaration goes to UnknownNode with no list
            // of expected names, since this type reads no attributes.
            while (_reader.MoveToNextAttribute()) {
                if ((IsXmlnsAttribute(_reader.Name) == false)) {
                    UnknownNode(o);
                }
            }
            // read all element nodes
            if ((MoveToChildElements() == false)) {
                // When MoveToChildElements reports no children, the dimension is returned with
                // whatever values its constructor set.
                return o;
            }
            do {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((_reader.LocalName == "DisplayName") 
                                && (_reader.NamespaceURI == Ns))) {
                        // ReadElementString returns the element's text and moves past its end tag.
                        // An empty element yields an empty string, not null.
                        o.DisplayName = _reader.ReadElementString();
                    }
                    else {
                        if (((_reader.LocalName == "DimensionID") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // XmlConvert.ToGuid requires a well-formed GUID string and throws a
                            // FormatException otherwise. Nothing here supplies a default ID.
                            o.DimensionID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else {
                            if (((_reader.LocalName == "AllowExpression") 
                                        && (_reader.NamespaceURI == Ns))) {
                                o.AllowExpression = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                            }
                            else {
                                if (((_reader.LocalName == "LimitToList") 
                                            && (_reader.NamespaceURI == Ns))) {
                                    o.LimitToList = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                                }
                                else {
                                    if (((_reader.LocalName == "AllowNullValues") 
                                                && (_reader.NamespaceURI == Ns))) {
                                        o.AllowNullValues = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                                    }
                                    else {
                                        if (((_reader.LocalName == "Name") 
                                                    && (_reader.NamespaceURI == Ns))) {
                                            o.Name = _reader.ReadElementString();
                                        }
                                        else {
                                            if (((_reader.LocalName == "TargetExpression") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                o.TargetExpression = _reader.ReadElementString();
                                            }
                                            else {
                                                if (((_reader.LocalName == "TargetDataType") 
                                                            && (_reader.NamespaceURI == Ns))) {
                                                    // The element text is handed to Read_DataType, so
                                                    // what text is accepted depends on that mapping, not
                                                    // on this method.
                                                    o.TargetDataType = Read_DataType(_reader.ReadElementString());
                                                }
                                                else {
                                                    if (((_reader.LocalName == "ConditionValues") 
                                                                && (_reader.NamespaceURI == Ns))) {
                                                        if ((ReadNull() == false)) {
                                                            // As with the table's collections, ConditionValues
                                                            // is created on first sight and appended to on
                                                            // repeats. A self-closing element leaves it empty
                                                            // but non-null.
                                                            if ((o.ConditionValues == null)) {
                                                                o.ConditionValues = new IxbeLix.Repository.DecisionTables.ConditionValueDefCollection();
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
                                                                        if (((_reader.LocalName == "ConditionValueDef") 
                                                                                    && (_reader.NamespaceURI == Ns))) {
                                                                            // Read_ConditionValueDef gets isNullable true, so a
                                                                            // null-marked value is stored in the list as a null
                                                                            // entry.
                                                                            o.ConditionValues.Add(Read_ConditionValueDef(true, true));
                                                                        }
                                                                        else {
                                                                            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ConditionValueDef");
                                                                        }
                                                                    }
                                                                    else {
                                                                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ConditionValueDef");
                                                                    }
                                                                    // Moves to the next value or to the ConditionValues
                                                                    // end tag, which ends the inner loop.
                                                                    _reader.MoveToContent();
                                                                }
                                                                ReadEndElement();
                                                            }
                                                        }
                                                    }
                                                    else {
                                                        if (((_reader.LocalName == "ValueList") 
                                                                    && (_reader.NamespaceURI == Ns))) {
                                                            // The value list reference is read with isNullable
                                                            // false, unlike collection items. A second ValueList
                                                            // element replaces the first rather than merging
                                                            // with it.
                                                            o.ValueList = Read_ValueListReferenceDef(false, true);
                                                        }
                                                        else {
                                                            if (((_reader.LocalName == "UseFieldsValueList") 
                                                                        && (_reader.NamespaceURI == Ns))) {
                                                                o.UseFieldsValueList = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                                                            }
                                                            else {
                                                                // Lists the eleven accepted element names for
                                                                // UnknownNode. Unlike the table reader, there is no
                                                                // base-member list to prepend.
                                                                UnknownNode(o, "http://www.ixbelix.com/XmlSchema/Schema:DisplayName, http://www.ixbelix.com/XmlSchema/Schema:DimensionID, http://www.ixbelix.com/XmlSchema/Schema:AllowExpression, http://www.ixbelix.com/XmlSchema/Schema:LimitToList, http://www.ixbelix.com/XmlSchema/Schema:AllowNullValues, http://www.ixbelix.com/XmlSchema/Schema:Name, http://www.ixbelix.com/XmlSchema/Schema:TargetExpression, http://www.ixbelix.com/XmlSchema/Schema:TargetDataType, http://www.ixbelix.com/XmlSchema/Schema:ConditionValues, http://www.ixbelix.com/XmlSchema/Schema:ValueList, http://www.ixbelix.com/XmlSchema/Schema:UseFieldsValueList");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(o, "http://www.ixbelix.com/XmlSchema/Schema:DisplayName, http://www.ixbelix.com/XmlSchema/Schema:DimensionID, http://www.ixbelix.com/XmlSchema/Schema:AllowExpression, http://www.ixbelix.com/XmlSchema/Schema:LimitToList, http://www.ixbelix.com/XmlSchema/Schema:AllowNullValues, http://www.ixbelix.com/XmlSchema/Schema:Name, http://www.ixbelix.com/XmlSchema/Schema:TargetExpression, http://www.ixbelix.com/XmlSchema/Schema:TargetDataType, http://www.ixbelix.com/XmlSchema/Schema:ConditionValues, http://www.ixbelix.com/XmlSchema/Schema:ValueList, http://www.ixbelix.com/XmlSchema/Schema:UseFieldsValueList");
                }
                _reader.MoveToContent();
            }
            // Stops at the dimension's end tag. That tag is what the enclosing Conditions loop
            // expects to be consumed before it moves on.
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)));
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds one condition value from one optional attribute and four child elements: a GUID,
        /// a token dictionary, a condition type and a master-list flag.
        /// </summary>
        private IxbeLix.Repository.DecisionTables.ConditionValueDef Read_ConditionValueDef(bool isNullable, bool checkType) {
            if (CheckNull("CategoryValueDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.DecisionTables.ConditionValueDef o = new IxbeLix.Repository.DecisionTables.ConditionValueDef();
            // LastAuthoringView is matched only without a namespace, so a prefixed attribute with
            // the same local name is treated as unknown.
            while (_reader.MoveToNextAttribute()) {
                if (((_reader.LocalName == "LastAuthoringView") 
                            && (_reader.NamespaceURI == string.Empty))) {
                    // The raw attribute text goes to Read_AuthoringView, which turns it into the
                    // property's value.
                    o.LastAuthoringView = Read_AuthoringView(_reader.Value);
                }
                else {
                    if ((IsXmlnsAttribute(_reader.Name) == false)) {
                        // Other attributes that are not namespace declarations are reported with
                        // the unqualified LastAuthoringView as the only expected attribute.
                        UnknownNode(o, @":LastAuthoringView");
                    }
                }
            }
            // read all element nodes
            if ((MoveToChildElements() == false)) {
                // A value element with no children keeps its constructor defaults for ID, tokens,
                // type and flag, but still gets any LastAuthoringView read above.
                return o;
            }
            do {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((_reader.LocalName == "ValueID") 
                                && (_reader.NamespaceURI == Ns))) {
                        o.ValueID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                    }
                    else {
                        if (((_reader.LocalName == "Tokens") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Tokens is read by the dictionary type itself. ReadSerializable is
                            // given a fresh XmlSerializableStringDictionary to fill and the result
                            // is cast back, so each Tokens element replaces any earlier
                            // dictionary.
                            o.Tokens = ((XmlSerializableStringDictionary)(ReadSerializable(new XmlSerializableStringDictionary(), true)));
                        }
                        else {
                            if (((_reader.LocalName == "ConditionType") 
                                        && (_reader.NamespaceURI == Ns))) {
                                // The condition type text is mapped by Read_ConditionTypes, which
                                // throws for any name it does not recognise.
                                o.ConditionType = Read_ConditionTypes(_reader.ReadElementString());
                            }
                            else {
                                if (((_reader.LocalName == "IsFromMasterList") 
                                            && (_reader.NamespaceURI == Ns))) {
                                    // Parsed like the other flags, so only true, false, 1 or 0 are
                                    // valid.
                                    o.IsFromMasterList = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                                }
                                else {
                                    UnknownNode(o, "http://www.ixbelix.com/XmlSchema/Schema:ValueID, http://www.ixbelix.com/XmlSchema/Schema:Tokens, http://www.ixbelix.com/XmlSchema/Schema:ConditionType, http://www.ixbelix.com/XmlSchema/Schema:IsFromMasterList");
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(o, "http://www.ixbelix.com/XmlSchema/Schema:ValueID, http://www.ixbelix.com/XmlSchema/Schema:Tokens, http://www.ixbelix.com/XmlSchema/Schema:ConditionType, http://www.ixbelix.com/XmlSchema/Schema:IsFromMasterList");
                }
                _reader.MoveToContent();
            }
            // Ends at the value's end tag, leaving it for ReadEndElement below.
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)));
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps condition type text to its enum member by exact, case-sensitive comparison. Ten
        /// names are recognised, including None. For example, Between gives ConditionTypes.Between,
        /// while between or a name with surrounding spaces reaches the default branch.
        /// </summary>
        private static IxbeLix.Repository.DecisionTables.ConditionTypes Read_ConditionTypes(string s) {
            switch (s) {
                case ("EqualTo"):
                    return IxbeLix.Repository.DecisionTables.ConditionTypes.EqualTo;
                case ("Among"):
                    return IxbeLix.Repository.DecisionTables.ConditionTypes.Among;
                case ("NotEqualTo"):
                    return IxbeLix.Repository.DecisionTables.ConditionTypes.NotEqualTo;
                case ("GreaterThan"):
                    return IxbeLix.Repository.DecisionTables.ConditionTypes.GreaterThan;
                case ("EqualToOrGreaterThan"):
                    return IxbeLix.Repository.DecisionTables.ConditionTypes.EqualToOrGreaterThan;
                case ("LessThan"):
                    return IxbeLix.Repository.DecisionTables.ConditionTypes.LessThan;
                case ("EqualToOrLessThan"):
                    return IxbeLix.Repository.DecisionTables.ConditionTypes.EqualToOrLessThan;
                case ("Between"):
                    return IxbeLix.Repository.DecisionTables.ConditionTypes.Between;
                case ("Expression"):
                    return IxbeLix.Repository.DecisionTables.ConditionTypes.Expression;
                case ("None"):
                    return IxbeLix.Repository.DecisionTables.ConditionTypes.None;
                default:
                    // An unrecognised name throws the exception from
                    // CreateUnknownConstantException, which is given both the text and the target
                    // enum type. The method never falls back to None.
                    throw CreateUnknownConstantException(s, typeof(IxbeLix.Repository.DecisionTables.ConditionTypes));
            }
        }
        
        /// <summary>
        /// Builds one action dimension from three text or ID children, a nested ActionValues
        /// collection, two flags and an optional value list reference. It reads no attributes and
        /// no base members.
        /// </summary>
        private IxbeLix.Repository.DecisionTables.ActionDimensionDef Read_ActionDimensionDef(bool isNullable, bool checkType) {
            if (CheckNull("ActionDimensionDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.DecisionTables.ActionDimensionDef o = new IxbeLix.Repository.DecisionTables.ActionDimensionDef();
            while (_reader.MoveToNextAttribute()) {
                if ((IsXmlnsAttribute(_reader.Name) == false)) {
                    // Any attribute except a namespace declaration is reported to UnknownNode
                    // without an expected-name list.
                    UnknownNode(o);
                }
            }
            // read all element nodes
            if ((MoveToChildElements() == false)) {
                // With no children, the dimension is returned with its constructor values.
                return o;
            }
            do {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((_reader.LocalName == "DisplayName") 
                                && (_reader.NamespaceURI == Ns))) {
                        o.DisplayName = _reader.ReadElementString();
                    }
                    else {
                        if (((_reader.LocalName == "DimensionID") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Throws a FormatException if the text is not a well-formed GUID.
                            o.DimensionID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                        }
                        else {
                            if (((_reader.LocalName == "FieldName") 
                                        && (_reader.NamespaceURI == Ns))) {
                                o.FieldName = _reader.ReadElementString();
                            }
                            else {
                                if (((_reader.LocalName == "ActionValues") 
                                            && (_reader.NamespaceURI == Ns))) {
                                    if ((ReadNull() == false)) {
                                        if ((o.ActionValues == null)) {
                                            // Created on first sight and appended to on repeats,
                                            // exactly like the condition dimension's value list.
                                            o.ActionValues = new IxbeLix.Repository.DecisionTables.ActionValueDefCollection();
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
                                                    if (((_reader.LocalName == "ActionValueDef") 
                                                                && (_reader.NamespaceURI == Ns))) {
                                                        // Action values are created through the
                                                        // CreateActionValueDef factory passed to
                                                        // Read_ActionValueDef. Each result, null included,
                                                        // is appended in document order.
                                                        o.ActionValues.Add(Read_ActionValueDef(true, true, CreateActionValueDef));
                                                    }
                                                    else {
                                                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ActionValueDef");
                                                    }
                                                }
                                                else {
                                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ActionValueDef");
                                                }
                                                _reader.MoveToContent();
                                            }
                                            ReadEndElement();
                                        }
                                    }
                                }
                                else {
                                    if (((_reader.LocalName == "UseLanguageRules") 
                                                && (_reader.NamespaceURI == Ns))) {
                                        // Read with XmlConvert.ToBoolean like the other flags, so
                                        // invalid text throws a FormatException.
                                        o.UseLanguageRules = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                                    }
                                    else {
                                        if (((_reader.LocalName == "UseFieldsValueList") 
                                                    && (_reader.NamespaceURI == Ns))) {
                                            o.UseFieldsValueList = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                                        }
                                        else {
                                            if (((_reader.LocalName == "ValueList") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Read with isNullable false, as in the condition
                                                // dimension reader. A later ValueList element
                                                // replaces the earlier reference.
                                                o.ValueList = Read_ValueListReferenceDef(false, true);
                                            }
                                            else {
                                                // Seven element names are accepted here, and
                                                // anything else goes to UnknownNode with this list.
                                                UnknownNode(o, "http://www.ixbelix.com/XmlSchema/Schema:DisplayName, http://www.ixbelix.com/XmlSchema/Schema:DimensionID, http://www.ixbelix.com/XmlSchema/Schema:FieldName, http://www.ixbelix.com/XmlSchema/Schema:ActionValues, http://www.ixbelix.com/XmlSchema/Schema:UseLanguageRules, http://www.ixbelix.com/XmlSchema/Schema:UseFieldsValueList, http://www.ixbelix.com/XmlSchema/Schema:ValueList");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(o, "http://www.ixbelix.com/XmlSchema/Schema:DisplayName, http://www.ixbelix.com/XmlSchema/Schema:DimensionID, http://www.ixbelix.com/XmlSchema/Schema:FieldName, http://www.ixbelix.com/XmlSchema/Schema:ActionValues, http://www.ixbelix.com/XmlSchema/Schema:UseLanguageRules, http://www.ixbelix.com/XmlSchema/Schema:UseFieldsValueList, http://www.ixbelix.com/XmlSchema/Schema:ValueList");
                }
                _reader.MoveToContent();
            }
            // Stops at the action dimension's end tag before ReadEndElement.
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)));
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds one action value, but takes the instance from the caller's factory, so the caller
        /// decides which ActionValueDef object is filled. The factory runs only after CheckNull has
        /// ruled out a null element, so a null element never calls it. It must return a non-null
        /// object, since properties are set on it directly.
        /// </summary>
        public IxbeLix.Repository.DecisionTables.ActionValueDef Read_ActionValueDef(
                    bool isNullable, 
                    bool checkType, 
                    System.Func< IxbeLix.Repository.DecisionTables.ActionValueDef > getActionValueDef) 
        {
            if (CheckNull("ActionValueDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.DecisionTables.ActionValueDef o = getActionValueDef();
            // Action values read no attributes. Anything other than a namespace declaration is
            // reported to UnknownNode.
            while (_reader.MoveToNextAttribute()) {
                if ((IsXmlnsAttribute(_reader.Name) == false)) {
                    UnknownNode(o);
                }
            }
            // read all element nodes
            if ((MoveToChildElements() == false)) {
                // Without children, the factory's object is returned with whatever values the
                // factory gave it.
                return o;
            }
            do {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((_reader.LocalName == "ValueID") 
                                && (_reader.NamespaceURI == Ns))) {
                        // Throws a FormatException unless the text is a well-formed GUID.
                        o.ValueID = System.Xml.XmlConvert.ToGuid(_reader.ReadElementString());
                    }
                    else {
                        if (((_reader.LocalName == "Tokens") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Works as for condition values: the dictionary reads its own content
                            // through ReadSerializable, and a repeated Tokens element replaces the
                            // earlier dictionary.
                            o.Tokens = ((XmlSerializableStringDictionary)(ReadSerializable(new XmlSerializableStringDictionary(), true)));
                        }
                        else {
                            if (((_reader.LocalName == "ActionType") 
                                        && (_reader.NamespaceURI == Ns))) {
                                // Read_ActionTypes accepts only SetValue and Notification, and
                                // throws for anything else.
                                o.ActionType = Read_ActionTypes(_reader.ReadElementString());
                            }
                            else {
                                if (((_reader.LocalName == "IsFromMasterList") 
                                            && (_reader.NamespaceURI == Ns))) {
                                    o.IsFromMasterList = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                                }
                                else {
                                    if (((_reader.LocalName == "RuleElement") 
                                                && (_reader.NamespaceURI == Ns))) {
                                        // The rule element is read by Read_RuleElementDef with
                                        // isNullable false. A later RuleElement replaces an
                                        // earlier one.
                                        o.RuleElement = Read_RuleElementDef(false, true);
                                    }
                                    else {
                                        UnknownNode(o, "http://www.ixbelix.com/XmlSchema/Schema:ValueID, http://www.ixbelix.com/XmlSchema/Schema:Tokens, http://www.ixbelix.com/XmlSchema/Schema:ActionType, http://www.ixbelix.com/XmlSchema/Schema:IsFromMasterList, http://www.ixbelix.com/XmlSchema/Schema:RuleElement");
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(o, "http://www.ixbelix.com/XmlSchema/Schema:ValueID, http://www.ixbelix.com/XmlSchema/Schema:Tokens, http://www.ixbelix.com/XmlSchema/Schema:ActionType, http://www.ixbelix.com/XmlSchema/Schema:IsFromMasterList, http://www.ixbelix.com/XmlSchema/Schema:RuleElement");
                }
                _reader.MoveToContent();
            }
            // Ends at this value's end tag, which the enclosing ActionValues loop relies on being
            // consumed next.
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)));
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Exact, case-sensitive mapping of the two action type names. Notification yields
        /// ActionTypes.Notification, while notification or an empty string throws.
        /// </summary>
        private static IxbeLix.Repository.DecisionTables.ActionTypes Read_ActionTypes(string s) {
            switch (s) {
                case ("SetValue"):
                    return IxbeLix.Repository.DecisionTables.ActionTypes.SetValue;
                case ("Notification"):
                    return IxbeLix.Repository.DecisionTables.ActionTypes.Notification;
                default:
                    throw CreateUnknownConstantException(s, typeof(IxbeLix.Repository.DecisionTables.ActionTypes));
            }
        }
        
        /// <summary>
        /// Builds a reference to a value list. Shared base attributes and elements are read first,
        /// then a Parameters wrapper of parameter definitions and the SourceValueListName text.
        /// </summary>
        private IxbeLix.Repository.ValueLists.ValueListReferenceDef Read_ValueListReferenceDef(bool isNullable, bool checkType) {
            if (CheckNull("ValueListReferenceDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.ValueLists.ValueListReferenceDef o = new IxbeLix.Repository.ValueLists.ValueListReferenceDef();
            while (_reader.MoveToNextAttribute()) {
                if ((Read_RuleRepositoryDefBaseAttribute(o) == false)) {
                    if ((IsXmlnsAttribute(_reader.Name) == false)) {
                        // Attributes the base reader declines are reported with the base attribute
                        // names as the expected list.
                        UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                    }
                }
            }
            // read all element nodes
            if ((MoveToChildElements() == false)) {
                return o;
            }
            do {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((Read_RuleRepositoryDefBaseElement(o) == false)) {
                        if (((_reader.LocalName == "Parameters") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Parameters has no creation step. Each parameter is added to the
                            // collection the new ValueListReferenceDef already holds, and a
                            // repeated Parameters element keeps appending to it.
                            if ((ReadNull() == false)) {
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                }
                                else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (_reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            if (((_reader.LocalName == "ValueListReferenceParameterDef") 
                                                        && (_reader.NamespaceURI == Ns))) {
                                                // Each ValueListReferenceParameterDef is read with
                                                // isNullable true and appended in document order.
                                                o.Parameters.Add(Read_ValueListReferenceParameterDef(true, true));
                                            }
                                            else {
                                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ValueListReferenceParameterDef");
                                            }
                                        }
                                        else {
                                            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ValueListReferenceParameterDef");
                                        }
                                        // Moves to the next parameter or to the Parameters end
                                        // tag.
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else {
                            if (((_reader.LocalName == "SourceValueListName") 
                                        && (_reader.NamespaceURI == Ns))) {
                                // Plain text: a repeated SourceValueListName overwrites the
                                // earlier one, and an empty element gives an empty string.
                                o.SourceValueListName = _reader.ReadElementString();
                            }
                            else {
                                // The expected names are the base element names followed by
                                // Parameters and SourceValueListName.
                                UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:SourceValueListName"));
                            }
                        }
                    }
                }
                else {
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:SourceValueListName"));
                }
                _reader.MoveToContent();
            }
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)));
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds one value list reference parameter from the shared base members plus a single
        /// Expression child read by Read_CalcDef.
        /// </summary>
        private IxbeLix.Repository.ValueLists.ValueListReferenceParameterDef Read_ValueListReferenceParameterDef(bool isNullable, bool checkType) {
            if (CheckNull("ValueListReferenceParameterDef", isNullable, checkType)) {
                return null;
            }
            IxbeLix.Repository.ValueLists.ValueListReferenceParameterDef o = new IxbeLix.Repository.ValueLists.ValueListReferenceParameterDef();
            while (_reader.MoveToNextAttribute()) {
                if ((Read_RuleRepositoryDefBaseAttribute(o) == false)) {
                    if ((IsXmlnsAttribute(_reader.Name) == false)) {
                        // Attributes the base reader declines, other than namespace declarations,
                        // go to UnknownNode with the base attribute names.
                        UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                    }
                }
            }
            // read all element nodes
            if ((MoveToChildElements() == false)) {
                return o;
            }
            do {
                if ((_reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((Read_RuleRepositoryDefBaseElement(o) == false)) {
                        if (((_reader.LocalName == "Expression") 
                                    && (_reader.NamespaceURI == Ns))) {
                            // Read with isNullable false. A second Expression element replaces the
                            // first.
                            o.Expression = Read_CalcDef(false, true);
                        }
                        else {
                            // Any element that neither the base reader nor the Expression test
                            // consumes is reported with the base names plus Expression.
                            UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Expression"));
                        }
                    }
                }
                else {
                    UnknownNode(o, (UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Expression"));
                }
                _reader.MoveToContent();
            }
            // Stops at this parameter's end tag so ReadEndElement can handle it before the
            // enclosing Parameters loop continues.
            while (((_reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (_reader.NodeType != System.Xml.XmlNodeType.None)));
            ReadEndElement();
            return o;
        }
    }
}
