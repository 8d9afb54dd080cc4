/*
 * Reads one group of repository definition types from the XML stream held in _reader: notes and
 * their edit records, template availability settings, security permissions, rule element versions,
 * rule overrides, rule versions and their overrides, abstract exception values, and
 * execute-decision action definitions with their field values. Each Read_ method expects the
 * reader on the start tag of its element. It reads attributes first, then walks the child
 * elements, and then consumes the end tag, so a parent can call the matching child reader and
 * continue with the next sibling. Any node that is not recognized goes to UnknownNode together
 * with a list of the expected names. Element matching uses the shared Ns namespace, while
 * attributes must be unqualified.
 */
#pragma warning disable 1591

namespace IxbeLix.Repository.Serialization {
    using System;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Xml.Schema;
    using System.Xml;
    using System.Linq;
    using IxbeLix.Repository.RuleElements;
    using IxbeLix.Repository.Vocabulary;
    using IxbeLix.Repository;
    
    
    internal sealed partial class RuleXmlReader {
        
        /// <summary>
        /// Builds a DefNote from its element. When CheckNull returns true, null is returned and no
        /// object is created. Otherwise CreateInfo, the EditInfos wrapper and Text are read in
        /// whatever order they appear. Calling with isNullable false means a nil marker on the
        /// element is not treated as null here.
        /// </summary>
        private DefNote Read_DefNote(bool isNullable, bool checkType) {
            if (CheckNull("DefNote", isNullable, checkType)) return null;
            DefNote o = new DefNote();
            // DefNote has no attributes of its own, so every attribute other than a namespace
            // declaration is reported as unknown.
            while (_reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o);
                }
            }
            // The child loop runs only when MoveToChildElements returns true. It stops on the
            // parent's EndElement or at end of input (None), and ReadEndElement then consumes the
            // closing tag.
            if (MoveToChildElements()) {
                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                    if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                        if (_reader.LocalName == "CreateInfo" && _reader.NamespaceURI == Ns) {
                            // CreateInfo is read as non-nullable, so a nil marker on it is not
                            // turned into null at this point.
                            o.CreateInfo = Read_DefNoteEditInfo(false, true);
                        }
                        else if (_reader.LocalName == "EditInfos" && _reader.NamespaceURI == Ns) {
                            // EditInfos is a wrapper element. If it is nil or empty, nothing is
                            // added and EditInfos keeps whatever it held after construction.
                            // Otherwise each DefNoteEditInfo child is appended in document order.
                            if (!ReadNull()) {
                                if (_reader.IsEmptyElement) {
                                    _reader.Skip();
                                } else {
                                    _reader.ReadStartElement();
                                    _reader.MoveToContent();
                                    while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                                        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                                            if (_reader.LocalName == "DefNoteEditInfo" && _reader.NamespaceURI == Ns) {
                                                // Items are read as nullable, so a nil
                                                // DefNoteEditInfo child yields whatever
                                                // Read_DefNoteEditInfo returns for it, which may be
                                                // null, and that value is added as is.
                                                o.EditInfos.Add(Read_DefNoteEditInfo(true, true));
                                            }
                                            else {
                                                // Inside the wrapper, a child with the wrong name is
                                                // reported and not added. The note object itself is
                                                // not passed to UnknownNode here.
                                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:DefNoteEditInfo");
                                            }
                                        }
                                        else {
                                            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:DefNoteEditInfo");
                                        }
                                        // MoveToContent skips whitespace, comments and processing
                                        // instructions. Without it the loop would examine those
                                        // nodes and report them as unknown.
                                        _reader.MoveToContent();
                                    }
                                    ReadEndElement();
                                }
                            }
                        }
                        else if (_reader.LocalName == "Text" && _reader.NamespaceURI == Ns) {
                            // ReadElementString returns the text content and moves past the end
                            // tag. It throws if Text contains child elements.
                            o.Text = _reader.ReadElementString();
                        }
                        else {
                            UnknownNode(o, @"http://www.ixbelix.com/XmlSchema/Schema:CreateInfo, http://www.ixbelix.com/XmlSchema/Schema:EditInfos, http://www.ixbelix.com/XmlSchema/Schema:Text");
                        }
                    }
                    else {
                        UnknownNode(o, @"http://www.ixbelix.com/XmlSchema/Schema:CreateInfo, http://www.ixbelix.com/XmlSchema/Schema:EditInfos, http://www.ixbelix.com/XmlSchema/Schema:Text");
                    }
                    _reader.MoveToContent();
                }
                // This consumes the DefNote end tag, so the caller resumes at the next sibling.
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Reads an edit record whose data lives entirely in the DateTime and UserName attributes.
        /// Any child element is treated as unknown.
        /// </summary>
        private DefNoteEditInfo Read_DefNoteEditInfo(bool isNullable, bool checkType) {
            if (CheckNull("DefNoteEditInfo", isNullable, checkType)) return null;
            DefNoteEditInfo o = new DefNoteEditInfo();
            while (_reader.MoveToNextAttribute()) {
                // Attributes match only when unqualified (empty namespace). A prefixed DateTime
                // attribute falls through to UnknownNode.
                if (_reader.LocalName == "DateTime" && _reader.NamespaceURI == string.Empty) {
                    // The timestamp is stored as the raw attribute string, with no parsing here. A
                    // malformed value therefore does not fail at read time.
                    o.DateTimeString = _reader.Value;
                }
                else if (_reader.LocalName == "UserName" && _reader.NamespaceURI == string.Empty) {
                    o.UserName = _reader.Value;
                }
                else if (!IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, @":DateTime, :UserName");
                }
            }
            // No child elements are defined for this type. If content is present, each child is
            // reported and the loop continues until the end tag.
            if (MoveToChildElements()) {
                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                    if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                        UnknownNode(o, @"");
                    }
                    else {
                        UnknownNode(o, @"");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Reads a TemplateAvailabilitySetting, which combines the shared base definition data with
        /// its own ID and Filter attributes.
        /// </summary>
        private IxbeLix.Repository.Vocabulary.TemplateAvailabilitySetting Read_TemplateAvailabilitySetting(bool isNullable, bool checkType) {
            if (CheckNull("TemplateAvailabilitySetting", isNullable, checkType)) return null;
            IxbeLix.Repository.Vocabulary.TemplateAvailabilitySetting o = new IxbeLix.Repository.Vocabulary.TemplateAvailabilitySetting();
            while (_reader.MoveToNextAttribute()) {
                // The shared base reader gets the first chance at each attribute. Only attributes
                // it does not claim are matched against ID and Filter. String comparison is
                // ordinal, so "ID" here and the base "Id" are separate attributes, and both appear
                // in the expected list.
                if (!Read_RuleRepositoryDefBaseAttribute(o)) {
                    if (_reader.LocalName == "ID" && _reader.NamespaceURI == string.Empty) {
                        // XmlConvert.ToGuid throws a FormatException when the value is not a valid
                        // GUID string, which aborts the whole read.
                        o.ID = System.Xml.XmlConvert.ToGuid(_reader.Value);
                    }
                    else if (_reader.LocalName == "Filter" && _reader.NamespaceURI == string.Empty) {
                        // Filter must spell an enum constant exactly. Any other text throws from
                        // Read_TemplateAvailability.
                        o.Filter = Read_TemplateAvailability(_reader.Value);
                    }
                    else if (!IsXmlnsAttribute(_reader.Name)) {
                        UnknownNode(o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName, :ID, :Filter");
                    }
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                    if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                        // Only base definition elements are valid children. Everything else is
                        // reported using the shared base element name list.
                        if (!Read_RuleRepositoryDefBaseElement(o)) {
                            UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames);
                        }
                    }
                    else {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames);
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Maps the attribute text to TemplateAvailability with an exact, case-sensitive match. For
        /// example, "Include" gives Include, while "include" or an empty string throws the
        /// unknown-constant exception.
        /// </summary>
        private static IxbeLix.Repository.Vocabulary.TemplateAvailability Read_TemplateAvailability(string s) {
            switch (s) {
                case @"Exclude": return IxbeLix.Repository.Vocabulary.TemplateAvailability.Exclude;
                case @"Include": return IxbeLix.Repository.Vocabulary.TemplateAvailability.Include;
                default: throw CreateUnknownConstantException(s, typeof(IxbeLix.Repository.Vocabulary.TemplateAvailability));
            }
        }

        /// <summary>
        /// Reads one role permission entry from its Permission, RoleName and Allow attributes.
        /// Child elements are not expected.
        /// </summary>
        private SecurityPermission Read_SecurityPermission(bool isNullable, bool checkType) {
            if (CheckNull("SecurityPermission", isNullable, checkType)) return null;
            SecurityPermission o = new SecurityPermission();
            while (_reader.MoveToNextAttribute()) {
                if (_reader.LocalName == "Permission" && _reader.NamespaceURI == string.Empty) {
                    // The Permission text is converted through the RuleUserRolePermissions name
                    // table, and the number that results is cast to the flags enum.
                    o.Permission = Read_RuleUserRolePermissions(_reader.Value);
                }
                else if (_reader.LocalName == "RoleName" && _reader.NamespaceURI == string.Empty) {
                    o.RoleName = _reader.Value;
                }
                else if (_reader.LocalName == "Allow" && _reader.NamespaceURI == string.Empty) {
                    // XmlConvert.ToBoolean accepts "true", "false", "1" and "0", ignoring
                    // surrounding whitespace. Any other text throws a FormatException.
                    o.Allow = System.Xml.XmlConvert.ToBoolean(_reader.Value);
                }
                else if (!IsXmlnsAttribute(_reader.Name)) {
                    UnknownNode(o, @":Permission, :RoleName, :Allow");
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                    if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                        UnknownNode(o, @"");
                    }
                    else {
                        UnknownNode(o, @"");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }

        /// <summary>
        /// Converts permission text with ToEnum, using the lazily built name-to-value table below
        /// and the enum's full type name for error messages.
        /// </summary>
        private IxbeLix.Security.RuleUserRolePermissions Read_RuleUserRolePermissions(string s) {
            return (IxbeLix.Security.RuleUserRolePermissions)ToEnum(s, RuleUserRolePermissionsValues, @"global::IxbeLix.Security.RuleUserRolePermissions", true);
        }

        /// <summary>
        /// This table maps each permission name to its numeric enum value. Every value is a
        /// distinct power of two, so values can be OR-ed together without overlap. For example,
        /// ModifyDefs (8) combined with OpenDefs (1024) gives 1032.
        /// </summary>
        private System.Collections.Hashtable RuleUserRolePermissionsValues {
            get {
                // The table is built on first access and cached in _ruleUserRolePermissionsValues,
                // so later conversions reuse the same instance.
                if (_ruleUserRolePermissionsValues == null) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add(@"ManageUsersAndRoles", (long)1);
                    h.Add(@"MarkDefsInactive", (long)2);
                    h.Add(@"RemoveDefs", (long)4);
                    h.Add(@"ModifyDefs", (long)8);
                    h.Add(@"UndoAnyDefCheckout", (long)16);
                    h.Add(@"FileSystemDefsAccess", (long)32);
                    h.Add(@"LabelDefs", (long)64);
                    h.Add(@"UseEngineService", (long)128);
                    h.Add(@"AdministerDefs", (long)256);
                    h.Add(@"InsertDefs", (long)512);
                    h.Add(@"OpenDefs", (long)1024);
                    h.Add(@"ModifyDefSchemas", (long)2048);
                    h.Add(@"ModifySharedElements", (long)4096);
                    _ruleUserRolePermissionsValues = h;
                }
                return _ruleUserRolePermissionsValues;
            }
        }
        
        /// <summary>
        /// Reads a RuleElementVersion. This covers base definition attributes and elements, plus
        /// its dates, flags, date formulas and the nested rule element definition.
        /// </summary>
        private IxbeLix.Repository.RuleElements.RuleElementVersion Read_RuleElementVersion(bool isNullable, bool checkType) {
            if (CheckNull("RuleElementVersion", isNullable, checkType)) return null;
            IxbeLix.Repository.RuleElements.RuleElementVersion o = new IxbeLix.Repository.RuleElements.RuleElementVersion();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o)) {
                    if (!IsXmlnsAttribute(_reader.Name)) {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                    }
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                    if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                        // Base elements are tried first. Only elements the base reader does not
                        // claim are compared with the version-specific names.
                        if (!Read_RuleRepositoryDefBaseElement(o)) {
                            if (_reader.LocalName == "EffectiveDate" && _reader.NamespaceURI == Ns) {
                                // The element text is passed to ToDateTime. Formula elements are
                                // kept as plain strings and are not evaluated here.
                                o.EffectiveDate = ToDateTime(_reader.ReadElementString());
                            }
                            else if (_reader.LocalName == "ImplementedDate" && _reader.NamespaceURI == Ns) {
                                o.ImplementedDate = ToDateTime(_reader.ReadElementString());
                            }
                            else if (_reader.LocalName == "Active" && _reader.NamespaceURI == Ns) {
                                // Active and IsDefault follow XmlConvert.ToBoolean rules, so text
                                // such as "yes" throws.
                                o.Active = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                            }
                            else if (_reader.LocalName == "RuleElement" && _reader.NamespaceURI == Ns) {
                                // The nested RuleElement is read as non-nullable with type
                                // checking, so an xsi:type on it can select a derived reader
                                // inside Read_RuleElementDef.
                                o.RuleElement = Read_RuleElementDef(false, true);
                            }
                            else if (_reader.LocalName == "IsDefault" && _reader.NamespaceURI == Ns) {
                                o.IsDefault = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                            }
                            else if (_reader.LocalName == "EffectiveDateFormula" && _reader.NamespaceURI == Ns) {
                                o.EffectiveDateFormula = _reader.ReadElementString();
                            }
                            else if (_reader.LocalName == "ImplementedDateFormula" && _reader.NamespaceURI == Ns) {
                                o.ImplementedDateFormula = _reader.ReadElementString();
                            }
                            else {
                                UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:EffectiveDate, http://www.ixbelix.com/XmlSchema/Schema:ImplementedDate, http://www.ixbelix.com/XmlSchema/Schema:Active, http://www.ixbelix.com/XmlSchema/Schema:RuleElement, http://www.ixbelix.com/XmlSchema/Schema:IsDefault, http://www.ixbelix.com/XmlSchema/Schema:EffectiveDateFormula, http://www.ixbelix.com/XmlSchema/Schema:ImplementedDateFormula");
                            }
                        }
                    }
                    else {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:EffectiveDate, http://www.ixbelix.com/XmlSchema/Schema:ImplementedDate, http://www.ixbelix.com/XmlSchema/Schema:Active, http://www.ixbelix.com/XmlSchema/Schema:RuleElement, http://www.ixbelix.com/XmlSchema/Schema:IsDefault, http://www.ixbelix.com/XmlSchema/Schema:EffectiveDateFormula, http://www.ixbelix.com/XmlSchema/Schema:ImplementedDateFormula");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Reads a RuleOverride: base definition data, an OverrideWhen string, an abstract
        /// ExceptionValue, and a Versions wrapper of RuleVersion items.
        /// </summary>
        private RuleOverride Read_RuleOverride(bool isNullable, bool checkType) {
            if (CheckNull("RuleOverride", isNullable, checkType)) return null;
            RuleOverride o = new RuleOverride();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o)) {
                    if (!IsXmlnsAttribute(_reader.Name)) {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                    }
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                    if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                        if (!Read_RuleRepositoryDefBaseElement(o)) {
                            if (_reader.LocalName == "OverrideWhen" && _reader.NamespaceURI == Ns) {
                                o.OverrideWhen = _reader.ReadElementString();
                            }
                            else if (_reader.LocalName == "ExceptionValue" && _reader.NamespaceURI == Ns) {
                                // ExceptionValue is abstract. Read_RuleExceptionValue picks the
                                // concrete reader from xsi:type and throws when no usable type is
                                // given.
                                o.ExceptionValue = Read_RuleExceptionValue(false, true);
                            }
                            else if (_reader.LocalName == "Versions" && _reader.NamespaceURI == Ns) {
                                // A nil or empty Versions wrapper adds nothing. Otherwise each
                                // RuleVersion child is appended in document order, and other
                                // children are reported and skipped.
                                if (!ReadNull()) {
                                    if (_reader.IsEmptyElement) {
                                        _reader.Skip();
                                    } else {
                                        _reader.ReadStartElement();
                                        _reader.MoveToContent();
                                        while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                                            if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                                                if (_reader.LocalName == "RuleVersion" && _reader.NamespaceURI == Ns) {
                                                    o.Versions.Add(Read_RuleVersion(true, true));
                                                }
                                                else {
                                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleVersion");
                                                }
                                            }
                                            else {
                                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleVersion");
                                            }
                                            _reader.MoveToContent();
                                        }
                                        ReadEndElement();
                                    }
                                }
                            }
                            else {
                                UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:OverrideWhen, http://www.ixbelix.com/XmlSchema/Schema:ExceptionValue, http://www.ixbelix.com/XmlSchema/Schema:Versions");
                            }
                        }
                    }
                    else {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:OverrideWhen, http://www.ixbelix.com/XmlSchema/Schema:ExceptionValue, http://www.ixbelix.com/XmlSchema/Schema:Versions");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Reads a RuleVersion: base data, date formulas, parsed dates, the RequiresVersionOverride
        /// flag, a VersionOverrides wrapper and an abstract ExceptionValue.
        /// </summary>
        private RuleVersion Read_RuleVersion(bool isNullable, bool checkType) {
            if (CheckNull("RuleVersion", isNullable, checkType)) return null;
            RuleVersion o = new RuleVersion();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o)) {
                    if (!IsXmlnsAttribute(_reader.Name)) {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                    }
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                    if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                        if (!Read_RuleRepositoryDefBaseElement(o)) {
                            if (_reader.LocalName == "EffectiveDateFormula" && _reader.NamespaceURI == Ns) {
                                o.EffectiveDateFormula = _reader.ReadElementString();
                            }
                            else if (_reader.LocalName == "CreatedAsOfDateFormula" && _reader.NamespaceURI == Ns) {
                                o.CreatedAsOfDateFormula = _reader.ReadElementString();
                            }
                            else if (_reader.LocalName == "EffectiveDate" && _reader.NamespaceURI == Ns) {
                                o.EffectiveDate = ToDateTime(_reader.ReadElementString());
                            }
                            else if (_reader.LocalName == "CreatedAsOfDate" && _reader.NamespaceURI == Ns) {
                                o.CreatedAsOfDate = ToDateTime(_reader.ReadElementString());
                            }
                            else if (_reader.LocalName == "RequiresVersionOverride" && _reader.NamespaceURI == Ns) {
                                o.RequiresVersionOverride = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
                            }
                            else if (_reader.LocalName == "VersionOverrides" && _reader.NamespaceURI == Ns) {
                                // This wrapper follows the same pattern as the other collections.
                                // Nil or empty means no items are added, and each
                                // RuleVersionOverride child is read as nullable and appended.
                                if (!ReadNull()) {
                                    if (_reader.IsEmptyElement) {
                                        _reader.Skip();
                                    } else {
                                        _reader.ReadStartElement();
                                        _reader.MoveToContent();
                                        while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                                            if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                                                if (_reader.LocalName == "RuleVersionOverride" && _reader.NamespaceURI == Ns) {
                                                    o.VersionOverrides.Add(Read_RuleVersionOverride(true, true));
                                                }
                                                else {
                                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleVersionOverride");
                                                }
                                            }
                                            else {
                                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleVersionOverride");
                                            }
                                            _reader.MoveToContent();
                                        }
                                        ReadEndElement();
                                    }
                                }
                            }
                            else if (_reader.LocalName == "ExceptionValue" && _reader.NamespaceURI == Ns) {
                                // The exception value is read as non-nullable with type checking,
                                // so the element must carry an xsi:type naming one of the concrete
                                // types.
                                o.ExceptionValue = Read_RuleExceptionValue(false, true);
                            }
                            else {
                                UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:EffectiveDateFormula, http://www.ixbelix.com/XmlSchema/Schema:CreatedAsOfDateFormula, http://www.ixbelix.com/XmlSchema/Schema:EffectiveDate, http://www.ixbelix.com/XmlSchema/Schema:CreatedAsOfDate, http://www.ixbelix.com/XmlSchema/Schema:RequiresVersionOverride, http://www.ixbelix.com/XmlSchema/Schema:VersionOverrides, http://www.ixbelix.com/XmlSchema/Schema:ExceptionValue");
                            }
                        }
                    }
                    else {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:EffectiveDateFormula, http://www.ixbelix.com/XmlSchema/Schema:CreatedAsOfDateFormula, http://www.ixbelix.com/XmlSchema/Schema:EffectiveDate, http://www.ixbelix.com/XmlSchema/Schema:CreatedAsOfDate, http://www.ixbelix.com/XmlSchema/Schema:RequiresVersionOverride, http://www.ixbelix.com/XmlSchema/Schema:VersionOverrides, http://www.ixbelix.com/XmlSchema/Schema:ExceptionValue");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }
        
        /// <summary>
        /// Resolves the abstract RuleExceptionValue to a concrete type through xsi:type. For
        /// example, xsi:type="TableSettings" in Ns calls Read_TableSettings with checkType false,
        /// because the type has already been decided. A type from a different namespace, or an
        /// unlisted name, throws the unknown-type exception.
        /// </summary>
        private RuleExceptionValue Read_RuleExceptionValue(bool isNullable, bool checkType) {
            // The xsi:type attribute is looked up only when checkType is true. Otherwise xsiType
            // stays null and no dispatch can happen.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            // The nil marker is checked only for nullable reads, and before type dispatch. With
            // isNullable false, isNull stays false.
            if (isNullable) isNull = ReadNull();
            // Dispatch happens only when a type other than the abstract one itself is named. An
            // xsi:type of RuleExceptionValue, or none at all, skips to the checks below.
            if (checkType && xsiType != null && xsiType.Name != @"RuleExceptionValue") {
                if (xsiType.Namespace != Ns) throw CreateUnknownTypeException(xsiType);
                switch (xsiType.Name) {
                    case @"CalcDef": return Read_CalcDef(isNullable, false);
                    case @"XPathQuerySettings": return Read_XPathQuerySettings(isNullable, false);
                    case @"XmlDocumentSettings": return Read_XmlDocumentSettings(isNullable, false);
                    case @"TableSettings": return Read_TableSettings(isNullable, false);
                    case @"SqlQuerySettings": return Read_SqlQuerySettings(isNullable, false);
                    case @"ListSettings": return Read_ListSettings(isNullable, false);
                    default: throw CreateUnknownTypeException(xsiType);
                }
            }
            // With no concrete type named, the only valid result is null for a nil element. Every
            // other case throws, because an instance of the abstract type cannot be created.
            if (isNull) 
                return null;
            throw CreateAbstractTypeException(@"RuleExceptionValue", Ns);
        }
        
        /// <summary>
        /// Reads a RuleVersionOverride: base definition data plus OverrideWhen text and two dates
        /// parsed by ToDateTime.
        /// </summary>
        private RuleVersionOverride Read_RuleVersionOverride(bool isNullable, bool checkType) {
            if (CheckNull("RuleVersionOverride", isNullable, checkType)) return null;
            RuleVersionOverride o = new RuleVersionOverride();
            while (_reader.MoveToNextAttribute()) {
                if (!Read_RuleRepositoryDefBaseAttribute(o)) {
                    if (!IsXmlnsAttribute(_reader.Name)) {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                    }
                }
            }
            if (MoveToChildElements()) {
                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                    if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                        if (!Read_RuleRepositoryDefBaseElement(o)) {
                            if (_reader.LocalName == "OverrideWhen" && _reader.NamespaceURI == Ns) {
                                o.OverrideWhen = _reader.ReadElementString();
                            }
                            else if (_reader.LocalName == "EffectiveDate" && _reader.NamespaceURI == Ns) {
                                o.EffectiveDate = ToDateTime(_reader.ReadElementString());
                            }
                            else if (_reader.LocalName == "CreatedAsOfDate" && _reader.NamespaceURI == Ns) {
                                o.CreatedAsOfDate = ToDateTime(_reader.ReadElementString());
                            }
                            else {
                                UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:OverrideWhen, http://www.ixbelix.com/XmlSchema/Schema:EffectiveDate, http://www.ixbelix.com/XmlSchema/Schema:CreatedAsOfDate");
                            }
                        }
                    }
                    else {
                        UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:OverrideWhen, http://www.ixbelix.com/XmlSchema/Schema:EffectiveDate, http://www.ixbelix.com/XmlSchema/Schema:CreatedAsOfDate");
                    }
                    _reader.MoveToContent();
                }
                ReadEndElement();
            }
            return o;
        }

        /// <summary>
        /// Public entry point that fills an ExecuteDecisionActionDef obtained from the supplied
        /// factory. When haltActionDef is given, the base definition data comes from that object,
        /// not from the current element's attributes and base child elements. The children read
        /// here are Decision, Inputs and Outputs, matched by local name only.
        /// </summary>
        public IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef Read_ExecuteDecisionActionDef(IxbeLix.Repository.RuleElements.HaltRuleSetActionDef haltActionDef, System.Func<IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef> getExecuteDecisionActionDef) {
            // If -not- dealing with xsi:type and caller passed in populated HaltRuleSetActionDef, skip first Read_ExecuteDecisionActionDef call, and pretend current xml node at <ExecuteDecisionDef/>
            var o = getExecuteDecisionActionDef();

            // The base properties marked as specified are copied from haltActionDef, and the
            // attribute loop is skipped entirely.
            if (haltActionDef != null) {
                CopyRuleRepositoryDefBaseProperties(haltActionDef, o);
            }
            else {
                // Without a source object, attributes are read from the element, with the base
                // reader taking first claim as in the other readers.
                while (_reader.MoveToNextAttribute()) {
                    if (!Read_RuleRepositoryDefBaseAttribute(o)) {
                        if (!IsXmlnsAttribute(_reader.Name)) {
                            UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                        }
                    }
                }
            }

            // After walking attributes, the reader sits on an attribute node. MoveToContent
            // returns it to the owning element, so IsEmptyElement and ReadStartElement below act
            // on the element itself.
            _reader.MoveToContent();
            if (_reader.IsEmptyElement) {
                // For an empty element, Skip moves past it and the object is returned with only
                // its base data set.
                _reader.Skip();
            }
            else {
                _reader.ReadStartElement();
                _reader.MoveToContent();
                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                    if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                        // Base definition elements are consumed only when there is no
                        // haltActionDef. Otherwise such elements fall through to the Decision,
                        // Inputs and Outputs checks and end up reported as unknown.
                        if ((haltActionDef == null) && Read_RuleRepositoryDefBaseElement(o)) { }
                        else {
                            // Children are matched by ordinal local name alone, with no namespace
                            // check. For example, a Decision element in any namespace is accepted.
                            if (_reader.LocalName.Equals(@"Decision", System.StringComparison.Ordinal)) {
                                // Decision is read as a CalcDef with no nil handling and no
                                // xsi:type check.
                                o.Decision = Read_CalcDef(false, false);
                            }
                            else if (_reader.LocalName.Equals(@"Inputs", System.StringComparison.Ordinal)) {
                                // Inputs and Outputs each replace the current collection with a
                                // newly read one. If the element appears twice, the later one
                                // wins.
                                o.Inputs = Read_ExecuteDecisionFieldValueDefCollection();
                            }
                            else if (_reader.LocalName.Equals(@"Outputs", System.StringComparison.Ordinal)) {
                                o.Outputs = Read_ExecuteDecisionFieldValueDefCollection();
                            }
                            else {
                                UnknownNode(o, "Decision, Inputs, Outputs");
                            }
                        }
                    }
                    else {
                        UnknownNode(o, "Decision, Inputs, Outputs");
                    }
                    _reader.MoveToContent();
                }
            }
            return o;
        }

        // Copy backing properties of the RuleRepositoryDefBase class

        private static void CopyRuleRepositoryDefBaseProperties(RuleRepositoryDefBase source, RuleRepositoryDefBase target) {
            // Copies into target only those base values whose Specified flag is set on source, so
            // target keeps its own value for anything unspecified. Scalar values overwrite, while
            // Notes, AssignedCategories and SecurityPermissions have their items appended.
            if (source.RevisionSpecified) {
                target.Revision = source.Revision;
            }
            if (source.PublicRevisionSpecified) {
                target.PublicRevision = source.PublicRevision;
            }
            if (source.GuidSpecified) {
                target.Guid = source.Guid;
            }
            if (source.IdSpecified) {
                target.Id = source.Id;
            }
            if (source.IncludeInBusinessLanguageSpecified) {
                target.IncludeInBusinessLanguage = source.IncludeInBusinessLanguage;
            }
            if (source.NameSpecified) {
                target.Name = source.Name;
            }
            if (source.RepositoryAssemblyFileVersionSpecified) {
                target.RepositoryAssemblyFileVersion = source.RepositoryAssemblyFileVersion;
            }
            if (source.IsActiveSpecified) {
                target.IsActive = source.IsActive;
            }
            if (source.AuthoringIsExpandedSpecified) {
                target.AuthoringIsExpanded = source.AuthoringIsExpanded;
            }
            if (source.AuthoringUseNameForElementTreeNameSpecified) {
                target.AuthoringUseNameForElementTreeName = source.AuthoringUseNameForElementTreeName;
            }
            // The same note, category and permission objects are added to target's collections,
            // alongside any items target already holds.
            if (source.NotesSpecified) {
                foreach (var note in source.Notes) {
                    target.Notes.Add(note);
                }
            }
            if (source.AssignedCategoriesSpecified) {
                foreach (var category in source.AssignedCategories) {
                    target.AssignedCategories.Add(category);
                }
            }
            if (source.CommentsSpecified) {
                target.Comments = source.Comments;
            }
            // Attributes are copied by key. A key that already exists in target is overwritten
            // with the source collection, and other keys are kept.
            if (source.AttributesSpecified) {
                foreach (RuleRepositoryDefBase.DefMetadataCollectionCollection.CollectionItem item in source.Attributes) {
                    target.Attributes[item.Key] = item.Collection;
                }
            }
            if (source.SecurityPermissionsSpecified) {
                foreach (var item in source.SecurityPermissions) {
                    target.SecurityPermissions.Add(item);
                }
            }
        }

        // Non-base class methods

        private DefCollection<ExecuteDecisionFieldValueDef> Read_ExecuteDecisionFieldValueDefCollection() {
            // Always returns a collection, never null. A nil or empty wrapper gives an empty
            // collection, and otherwise each ExecuteDecisionFieldValueDef child in Ns is read and
            // appended in order.
            DefCollection<ExecuteDecisionFieldValueDef> o = new DefCollection<ExecuteDecisionFieldValueDef>();

            if (!ReadNull()) {
                if (_reader.IsEmptyElement) {
                    _reader.Skip();
                }
                else {
                    _reader.ReadStartElement();
                    _reader.MoveToContent();
                    while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                            if (_reader.LocalName == "ExecuteDecisionFieldValueDef" && _reader.NamespaceURI == Ns) {
                                // The item reader is entered while positioned on the item's start
                                // tag, and it consumes the whole item.
                                o.Add(Read_ExecuteDecisionFieldValueDef());
                            }
                            else {
                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ExecuteDecisionFieldValueDef");
                            }
                        }
                        else {
                            UnknownNode(o, @"http://www.ixbelix.com/XmlSchema/Schema:ExecuteDecisionFieldValueDef");
                        }
                        _reader.MoveToContent();
                    }
                    ReadEndElement();
                }
            }

            return o;
        }

        /// <summary>
        /// Reads one field value entry. There is no CheckNull here, so a new object is always
        /// returned. For a nil element it comes back with nothing set, and the reader is not moved
        /// past that element by this method.
        /// </summary>
        private ExecuteDecisionFieldValueDef Read_ExecuteDecisionFieldValueDef() {
            ExecuteDecisionFieldValueDef o = new ExecuteDecisionFieldValueDef();

            if (!ReadNull()) {
                // Attributes are read only for non-nil elements, again giving the base reader
                // first claim.
                while (_reader.MoveToNextAttribute()) {
                    if (!Read_RuleRepositoryDefBaseAttribute(o)) {
                        if (!IsXmlnsAttribute(_reader.Name)) {
                            UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
                        }
                    }
                }

                // MoveToElement returns from the last attribute to the element, which
                // IsEmptyElement and ReadStartElement need.
                _reader.MoveToElement();
                if (_reader.IsEmptyElement) {
                    _reader.Skip();
                }
                else {
                    _reader.ReadStartElement();
                    _reader.MoveToContent();
                    while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                            if (!Read_RuleRepositoryDefBaseElement(o)) {
                                if (_reader.LocalName == "Value" && _reader.NamespaceURI == Ns) {
                                    // Value is read as a CalcDef with no nil handling and no
                                    // xsi:type check.
                                    o.Value = Read_CalcDef(false, false);
                                }
                                else {
                                    UnknownNode(null, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:ExecuteDecisionFieldValueDef");
                                }
                            }
                        }
                        else {
                            UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:ExecuteDecisionFieldValueDef");
                        }
                        _reader.MoveToContent();
                    }
                    ReadEndElement();
                }
            }
            return o;
        }

        /// <summary>
        /// Helper that consumes a Versions wrapper into o.Versions when the current element is
        /// Versions in Ns. Callers can chain it with other element checks, because on no match it
        /// leaves the reader untouched and returns false.
        /// </summary>
        private bool Read_Versions(RuleElementDef o) {
            if (_reader.LocalName == "Versions" && _reader.NamespaceURI == Ns) {
                if (!ReadNull()) {
                    if (_reader.IsEmptyElement) {
                        _reader.Skip();
                    } else {
                        _reader.ReadStartElement();
                        _reader.MoveToContent();
                        while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                            if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                                if (_reader.LocalName == "RuleElementVersion" && _reader.NamespaceURI == Ns) {
                                    // Each item is read as nullable, and the result, which may be
                                    // null for a nil child, is passed straight to Add.
                                    o.Versions.Add(Read_RuleElementVersion(true, true));
                                }
                                else {
                                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleElementVersion");
                                }
                            }
                            else {
                                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleElementVersion");
                            }
                            _reader.MoveToContent();
                        }
                        ReadEndElement();
                    }
                }
                // Returns true whenever the name matched, including for a nil or empty wrapper,
                // because in each case the element has been consumed.
                return true;
            }
            // No match means nothing was read, so the caller must handle or report the current
            // element itself.
            return false;
        }
    }
}
