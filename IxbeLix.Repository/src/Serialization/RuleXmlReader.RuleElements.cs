/*
 * Turns XML elements of the rule repository schema namespace (Ns) into rule element definition
 * objects, with one reader method per type, all sharing the single _reader cursor. Each object
 * reader follows the same order: a null check, an attribute pass in which the shared
 * base-attribute handler gets first claim, then a child-element pass in which the shared
 * base-element handler (and, for action types, Read_Versions) gets first claim before the type's
 * own children, and finally ReadEndElement. Read_RuleElementDef dispatches on xsi:type to the
 * concrete readers, and the collection readers call it or a concrete reader once per child item.
 * Anything not recognised goes to UnknownNode together with the names that would have been
 * accepted.
 */
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Serialization {
  #pragma warning disable 1591

  using System;
  using System.Xml;
  using System.Xml.Serialization;
  using System.ComponentModel;

  /// <summary>
  /// Provides methods for reading rule repository artifacts from the IxbeLix serialization format.
  /// </summary>
  internal sealed partial class RuleXmlReader {
    #region Read Methods

    /// <summary>
    /// Builds a ListItemDef whose own data (Value, DisplayName, SortKey) lives only in attributes.
    /// Its child elements are limited to those the shared base-element handler accepts.
    /// </summary>
    private IxbeLix.Repository.ListItemDef Read_ListItemDef(bool isNullable, bool checkType) {
      // CheckNull decides, from the two flags, whether the current element stands for null. When
      // it does, no object is built and null is returned without reading any attributes.
      if (CheckNull(@"ListItemDef", isNullable, checkType)) return null;
      IxbeLix.Repository.ListItemDef o = new IxbeLix.Repository.ListItemDef();
      // Walks every attribute on the start tag. The reader is left positioned on attributes until
      // MoveToChildElements moves it on.
      while (_reader.MoveToNextAttribute()) {
        // This if has no braces, so the whole if/else-if chain below is its body. Value,
        // DisplayName and SortKey are therefore tested only when the base handler did not already
        // consume the attribute, and a base attribute never reaches UnknownNode.
        if (!Read_RuleRepositoryDefBaseAttribute(o))
        if ((_reader.LocalName == @"Value") && (_reader.NamespaceURI == string.Empty)) {
          // The raw attribute text is stored verbatim, as are DisplayName and SortKey below. No
          // type conversion or trimming is applied.
          o.Value = _reader.Value;
        }
        else if ((_reader.LocalName == @"DisplayName") && (_reader.NamespaceURI == string.Empty)) {
          o.DisplayName = _reader.Value;
        }
        else if ((_reader.LocalName == @"SortKey") && (_reader.NamespaceURI == string.Empty)) {
          o.SortKey = _reader.Value;
        }
        else if (!IsXmlnsAttribute(_reader.Name)) {
          UnknownNode((object)o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName, :Value, :DisplayName, :SortKey");
        }
      }

      // When MoveToChildElements reports no child content, the object is returned with only its
      // attributes set, and ReadEndElement is not called on this path.
      if (!MoveToChildElements()) return o;
      // Runs until the closing tag of this element, or until the input ends (None), so truncated
      // input ends the loop instead of spinning. Each branch must advance the reader for the loop
      // to make progress.
      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          // Only base-class child elements are allowed here. Any element the base handler rejects
          // is reported with the base element names alone.
          if (!Read_RuleRepositoryDefBaseElement(o)) {
            UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames);
          }
        }
        else {
          // Non-element nodes that MoveToContent does not skip, such as text, are reported the
          // same way as unknown elements.
          UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames);
        } _reader.MoveToContent();
      }
      // Consumes this element's closing tag, leaving the reader on the next sibling for the
      // caller's loop.
      ReadEndElement();
      return o;
    }

    /// <summary>
    /// Maps element text to ListSourceType using exact, case-sensitive comparison. Only "Inline" is
    /// recognised, so "inline" or " Inline" with a leading space would throw.
    /// </summary>
    private static ListSourceType Read_ListSourceType(string s) {
      if (s == @"Inline") {
        return ListSourceType.Inline;
      }
      // Any other text, including an empty string, becomes an unknown-constant exception naming
      // the enum type, rather than a default value.
      throw CreateUnknownConstantException(s, typeof(ListSourceType));
    }

    /// <summary>
    /// RuleElementDef is abstract in the schema, so a usable result needs an xsi:type naming a
    /// concrete type in Ns. For example, xsi:type="SimpleRuleDef" leads to
    /// Read_SimpleRuleDef(isNullable, false). The only other outcome is null for a nil element;
    /// every other case throws.
    /// </summary>
    public IxbeLix.Repository.RuleElements.RuleElementDef Read_RuleElementDef(bool isNullable, bool checkType) {
      // The xsi:type is read only when type checking is requested. With checkType false, xsiType
      // stays null and the dispatch below is skipped entirely.
      System.Xml.XmlQualifiedName xsiType = checkType? GetXsiType(): null;
      bool isNull = false;
      // The nil marker is read before dispatch, but isNull is consulted only when no concrete type
      // was selected. A concrete reader receives isNullable and performs its own null check.
      if (isNullable) isNull = ReadNull();
      // An xsi:type equal to the abstract name itself falls through to the nil check and the
      // abstract-type exception, rather than into the switch.
      if (checkType && xsiType != null && xsiType.Name != @"RuleElementDef") {
        // The namespace is checked with ordinal comparison before the name. A matching local name
        // such as SimpleRuleDef in any other namespace therefore throws instead of being
        // dispatched.
        if (!xsiType.Namespace.Equals(Ns, System.StringComparison.Ordinal)) {
          throw CreateUnknownTypeException(xsiType);
        }
        // Each case passes checkType as false, because the type is already resolved. This keeps
        // the concrete reader from reading xsi:type again and dispatching a second time.
        switch (xsiType.Name) {
          case @"RuleSetDefBase": return Read_RuleSetDefBase(isNullable, false);
          case @"RuleSetFolderDef": return Read_RuleSetFolderDef(isNullable, false);
          case @"RuleSetDef": return Read_RuleSetDef(isNullable, false);
          case @"RuleFlowDef": return Read_RuleFlowDef(isNullable, false);
          case @"TemplateValueDef": return Read_TemplateValueDef(isNullable, false);
          // This case and the HaltRuleSetActionDef case are the only ones that pass a factory
          // method as a third argument to their readers.
          case @"LanguageRuleDef": return Read_LanguageRuleDef(isNullable, false, CreateLanguageRuleDef);
          case @"DecisionTableDef": return Read_DecisionTableDef(isNullable, false);
          case @"SimpleRuleDef": return Read_SimpleRuleDef(isNullable, false);
          case @"WhileRuleDef": return Read_WhileRuleDef(isNullable, false);
          case @"ExclusiveRuleDefaultRootDef": return Read_ExclusiveRuleDefaultRootDef(isNullable, false);
          case @"ExclusiveRuleDef": return Read_ExclusiveRuleDef(isNullable, false);
          case @"RuleActionDef": return Read_RuleActionDef(isNullable, false);
          case @"RuleSetParameterDef": return Read_RuleSetParameterDef(isNullable, false);
          case @"ForEachActionDef": return Read_ForEachActionDef(isNullable, false);
          case @"MapDataActionDef": return Read_MapDataActionDef(isNullable, false);
          case @"ExecuteMemberRuleSetActionDef": return Read_ExecuteMemberRuleSetActionDef(isNullable, false);
          case @"DeactivateCategoryActionDef": return Read_DeactivateCategoryActionDef(isNullable, false);
          case @"ActivateCategoryActionDef": return Read_ActivateCategoryActionDef(isNullable, false);
          case @"DeactivateRuleSetActionDef": return Read_DeactivateRuleSetActionDef(isNullable, false);
          case @"ActivateRuleSetActionDef": return Read_ActivateRuleSetActionDef(isNullable, false);
          case @"HaltRuleSetActionDef": return Read_HaltRuleSetActionDef(isNullable, false, CreateExecuteDecisionActionDef);
          case @"CopyCollectionActionDef": return Read_CopyCollectionActionDef(isNullable, false);
          case @"SortCollectionActionDef": return Read_SortCollectionActionDef(isNullable, false);
          case @"SetValueActionDef": return Read_SetValueActionDef(isNullable, false);
          case @"SetFieldInvalidActionDef": return Read_SetFieldInvalidActionDef(isNullable, false);
          case @"SendMailActionDef": return Read_SendMailActionDef(isNullable, false);
          case @"RemoveCollectionMemberActionDef": return Read_RemoveCollectionMemberActionDef(isNullable, false);
          case @"FireNotificationActionDef": return Read_FireNotificationActionDef(isNullable, false);
          case @"ExecuteJavaScriptFunctionActionDef": return Read_ExecuteJavaScriptFunctionActionDef(isNullable, false);
          case @"ExecuteMethodActionDef": return Read_ExecuteMethodActionDef(isNullable, false);
          case @"RefreshFieldsActionDef": return Read_RefreshFieldsActionDef(isNullable, false);
          case @"FireEventActionDef": return Read_FireEventActionDef(isNullable, false);
          case @"ExecuteWorkflowActionDef": return Read_ExecuteWorkflowActionDef(isNullable, false);
          case @"ExecuteRestServiceActionDef": return Read_ExecuteRestServiceActionDef(isNullable, false);
          case @"ExecuteWebServiceOperationActionDef": return Read_ExecuteWebServiceOperationActionDef(isNullable, false);
          case @"ExecuteXPathQueryActionDef": return Read_ExecuteXPathQueryActionDef(isNullable, false);
          case @"ExecuteSqlQueryActionDef": return Read_ExecuteSqlQueryActionDef(isNullable, false);
          case @"ExecuteActionDef": return Read_ExecuteActionDef(isNullable, false);
          case @"DeclareVariableActionDef": return Read_DeclareVariableActionDef(isNullable, false);
          case @"CopyEntityActionDef": return Read_CopyEntityActionDef(isNullable, false);
          case @"ClearCollectionActionDef": return Read_ClearCollectionActionDef(isNullable, false);
          case @"AddCollectionMemberActionDef": return Read_AddCollectionMemberActionDef(isNullable, false);
          // A name in the right namespace that is missing from this list throws. Adding a new
          // concrete element type requires a new case here, or it cannot be read polymorphically.
          default:
            throw CreateUnknownTypeException(xsiType);
        }
      }

      // Reached when there is no xsi:type (or it is the abstract name itself): a nil element
      // yields null, and anything else cannot be instantiated.
      if (isNull) return null;
      throw CreateAbstractTypeException(@"RuleElementDef", @"http://www.ixbelix.com/XmlSchema/Schema");
    }

    /// <summary>
    /// Always returns a list and never null; an empty element yields an empty list. Each
    /// RuleElementDef child goes through the polymorphic reader, so each child needs a concrete
    /// xsi:type or must be nil.
    /// </summary>
    internal IxbeLix.Repository.RuleElements.RuleElementDefCollection Read_RuleElementDefCollection() {
      IxbeLix.Repository.RuleElements.RuleElementDefCollection list = new IxbeLix.Repository.RuleElements.RuleElementDefCollection();
      // A self-closing element such as <X/> has no end tag for ReadEndElement to consume, so it is
      // skipped whole here. Without this step, ReadStartElement would leave the reader on the
      // following sibling.
      if (_reader.IsEmptyElement) {
        _reader.Skip();
        return list;
      }
      // Steps past the start tag, and MoveToContent skips whitespace and comments so the loop
      // starts on the first meaningful node.
      _reader.ReadStartElement();
      _reader.MoveToContent();

      // Each iteration reads one child or reports one unknown node. The loop stops at the
      // collection's closing tag or at the end of input.
      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          if ((_reader.LocalName == @"RuleElementDef") && (_reader.NamespaceURI == Ns)) {
            // Both flags are true, so a nil item produces null from the reader, and that null is
            // what gets passed to Add.
            list.Add(Read_RuleElementDef(true, true));
          }
          else {
            // Only RuleElementDef children in Ns are accepted. Elements with another name or
            // namespace are reported with no target object, since they belong to the list rather
            // than to an item.
            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleElementDef");
          }
        }
        else {
          // Stray text between items is reported the same way as a wrong element.
          UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleElementDef");
        }
        // Re-seats the reader on the next content node after the item reader or UnknownNode has
        // moved past the current one.
        _reader.MoveToContent();
      }
      // Consumes the collection's closing tag. It is reached only on the non-empty path.
      ReadEndElement();
      return list;
    }

    /// <summary>
    /// Same shape as the RuleElementDef list reader, but items must be RuleSetDefBase elements read
    /// through Read_RuleSetDefBase with type checking on. An empty element yields an empty list.
    /// </summary>
    internal IxbeLix.Repository.RuleElements.RuleSetDefBaseCollection Read_RuleSetDefBaseCollection() {
      IxbeLix.Repository.RuleElements.RuleSetDefBaseCollection list = new IxbeLix.Repository.RuleElements.RuleSetDefBaseCollection();
      if (_reader.IsEmptyElement) {
        _reader.Skip();
        return list;
      }
      _reader.ReadStartElement();
      _reader.MoveToContent();

      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          if ((_reader.LocalName == @"RuleSetDefBase") && (_reader.NamespaceURI == Ns)) {
            // Nil items come back as null and are passed to Add, the same as in the other
            // collection readers.
            list.Add(Read_RuleSetDefBase(true, true));
          }
          else {
            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleSetDefBase");
          }
        }
        else {
          UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleSetDefBase");
        }
        _reader.MoveToContent();
      }
      ReadEndElement();
      return list;
    }

    /// <summary>
    /// Reads a list of SimpleRuleDef children. Any other child name in this list is reported, not
    /// read.
    /// </summary>
    private IxbeLix.Repository.RuleElements.SimpleRuleDefCollection Read_SimpleRuleDefCollection() {
      IxbeLix.Repository.RuleElements.SimpleRuleDefCollection list = new IxbeLix.Repository.RuleElements.SimpleRuleDefCollection();
      if (_reader.IsEmptyElement) {
        _reader.Skip();
        return list;
      }
      _reader.ReadStartElement();
      _reader.MoveToContent();

      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          if ((_reader.LocalName == @"SimpleRuleDef") && (_reader.NamespaceURI == Ns)) {
            list.Add(Read_SimpleRuleDef(true, true));
          }
          else {
            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:SimpleRuleDef");
          }
        }
        else {
          UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:SimpleRuleDef");
        }
        _reader.MoveToContent();
      }
      ReadEndElement();
      return list;
    }

    /// <summary>
    /// Reads a list of RuleSetParameterDef children. A self-closing element gives an empty list
    /// rather than null.
    /// </summary>
    private IxbeLix.Repository.RuleElements.RuleSetParameterDefCollection Read_RuleSetParameterDefCollection() {
      IxbeLix.Repository.RuleElements.RuleSetParameterDefCollection list = new IxbeLix.Repository.RuleElements.RuleSetParameterDefCollection();
      if (_reader.IsEmptyElement) {
        _reader.Skip();
        return list;
      }
      _reader.ReadStartElement();
      _reader.MoveToContent();

      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          if ((_reader.LocalName == @"RuleSetParameterDef") && (_reader.NamespaceURI == Ns)) {
            list.Add(Read_RuleSetParameterDef(true, true));
          }
          else {
            UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleSetParameterDef");
          }
        }
        else {
          UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleSetParameterDef");
        }
        _reader.MoveToContent();
      }
      ReadEndElement();
      return list;
    }

    /// <summary>
    /// Reads an AddCollectionMemberActionDef. Child elements are tried in a fixed order: the base
    /// elements, then Versions, then this type's MemberValues, FromEntityFieldName, Collection and
    /// CopyMode. Because the base handler goes first, a child sharing a base element's name is
    /// always taken by it.
    /// </summary>
    private IxbeLix.Repository.RuleElements.AddCollectionMemberActionDef Read_AddCollectionMemberActionDef(bool isNullable, bool checkType) {
      // When CheckNull treats the element as null, the method returns before any attribute or
      // child is read.
      if (CheckNull(@"AddCollectionMemberActionDef", isNullable, checkType)) return null;
      IxbeLix.Repository.RuleElements.AddCollectionMemberActionDef o = new IxbeLix.Repository.RuleElements.AddCollectionMemberActionDef();
      while (_reader.MoveToNextAttribute()) {
        if (!Read_RuleRepositoryDefBaseAttribute(o)) {
          if (!IsXmlnsAttribute(_reader.Name)) {
            // This type has no attributes of its own, so only the ten base attribute names are
            // listed as acceptable.
            UnknownNode((object)o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName");
          }
        }
      }

      if (!MoveToChildElements()) return o;
      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          if (!Read_RuleRepositoryDefBaseElement(o)) {
            // Action types accept a Versions child in addition to the base elements. Read_Versions
            // returns false when the current element is not one it handles, which passes the
            // decision to the type-specific checks below.
            if (!Read_Versions(o)) {
            if ((_reader.LocalName == @"MemberValues") && (_reader.NamespaceURI == Ns)) {
              // A nil MemberValues element adds nothing and leaves the existing collection as it
              // was. It is not replaced with null.
              if (!ReadNull()) {
              // Items are appended to the collection already held by the object, not to a new one.
              // Anything already in it stays, and a second MemberValues element appends to the
              // first.
              IxbeLix.Repository.RuleElements.NameExpressionPairDefCollection memberValues = o.MemberValues;
              // A self-closing MemberValues element adds no items and needs no closing-tag read.
              if (_reader.IsEmptyElement) {
                _reader.Skip();
              }
              else {
                _reader.ReadStartElement();
                _reader.MoveToContent();

                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                  if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if ((_reader.LocalName == @"NameExpressionPairDef") && (_reader.NamespaceURI == Ns)) {
                      // Each NameExpressionPairDef item is read with nil and xsi:type support, so
                      // a nil item adds null.
                      memberValues.Add(Read_NameExpressionPairDef(true, true));
                    }
                    else {
                      UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:NameExpressionPairDef");
                    }
                  }
                  else {
                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:NameExpressionPairDef");
                  }
                  _reader.MoveToContent();
                }
                // Closes MemberValues only. The outer loop then continues with the action's next
                // child.
                ReadEndElement();
              }
              } // end if (!ReadNull())
            }
            else if ((_reader.LocalName == @"FromEntityFieldName") && (_reader.NamespaceURI == Ns)) {
              // Not nullable but type checked, so Read_CalcDef may dispatch on the child's
              // xsi:type. A repeated element overwrites the earlier value.
              o.FromEntityFieldName = Read_CalcDef(false, true);
            }
            else if ((_reader.LocalName == @"Collection") && (_reader.NamespaceURI == Ns)) {
              o.Collection = Read_CalcDef(false, true);
            }
            else if ((_reader.LocalName == @"CopyMode") && (_reader.NamespaceURI == Ns)) {
              // ReadElementString takes the element's text and advances past it. Read_CopyMode
              // then maps that text to the enum, and it throws if the element has child elements.
              o.CopyMode = Read_CopyMode( _reader.ReadElementString());
            }
            else {
              // The reported list names every element this type accepts: the base names plus
              // Versions and the type's own four.
              UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:MemberValues, http://www.ixbelix.com/XmlSchema/Schema:FromEntityFieldName, http://www.ixbelix.com/XmlSchema/Schema:Collection, http://www.ixbelix.com/XmlSchema/Schema:CopyMode");
            }
            }
          }
        }
        else {
          // Text directly inside the action element is reported with the same list of accepted
          // names.
          UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:MemberValues, http://www.ixbelix.com/XmlSchema/Schema:FromEntityFieldName, http://www.ixbelix.com/XmlSchema/Schema:Collection, http://www.ixbelix.com/XmlSchema/Schema:CopyMode");
        } _reader.MoveToContent();
      }
      ReadEndElement();
      return o;
    }

    /// <summary>
    /// Reads a ClearCollectionActionDef. Apart from the base elements and Versions, its only own
    /// child is Collection.
    /// </summary>
    private IxbeLix.Repository.RuleElements.ClearCollectionActionDef Read_ClearCollectionActionDef(bool isNullable, bool checkType) {
      if (CheckNull(@"ClearCollectionActionDef", isNullable, checkType)) return null;
      IxbeLix.Repository.RuleElements.ClearCollectionActionDef o = new IxbeLix.Repository.RuleElements.ClearCollectionActionDef();
      while (_reader.MoveToNextAttribute()) {
        if (!Read_RuleRepositoryDefBaseAttribute(o)) {
          if (!IsXmlnsAttribute(_reader.Name)) {
            UnknownNode((object)o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName");
          }
        }
      }

      if (!MoveToChildElements()) return o;
      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          if (!Read_RuleRepositoryDefBaseElement(o)) {
            if (!Read_Versions(o)) {
            if ((_reader.LocalName == @"Collection") && (_reader.NamespaceURI == Ns)) {
              // A missing Collection child leaves the property as the constructor set it. A
              // repeated one keeps the last value read.
              o.Collection = Read_CalcDef(false, true);
            }
            else {
              UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Collection");
            }
            }
          }
        }
        else {
          UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Collection");
        } _reader.MoveToContent();
      }
      ReadEndElement();
      return o;
    }

    /// <summary>
    /// Reads a CopyEntityActionDef with source field, target field and copy mode children. Each is
    /// optional, and the children may appear in any order.
    /// </summary>
    private IxbeLix.Repository.RuleElements.CopyEntityActionDef Read_CopyEntityActionDef(bool isNullable, bool checkType) {
      if (CheckNull(@"CopyEntityActionDef", isNullable, checkType)) return null;
      IxbeLix.Repository.RuleElements.CopyEntityActionDef o = new IxbeLix.Repository.RuleElements.CopyEntityActionDef();
      while (_reader.MoveToNextAttribute()) {
        if (!Read_RuleRepositoryDefBaseAttribute(o)) {
          if (!IsXmlnsAttribute(_reader.Name)) {
            UnknownNode((object)o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName");
          }
        }
      }

      if (!MoveToChildElements()) return o;
      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          if (!Read_RuleRepositoryDefBaseElement(o)) {
            if (!Read_Versions(o)) {
            if ((_reader.LocalName == @"CopyFromField") && (_reader.NamespaceURI == Ns)) {
              // Both field children are read as calculation definitions with type checking, not as
              // plain strings.
              o.CopyFromField = Read_CalcDef(false, true);
            }
            else if ((_reader.LocalName == @"CopyToField") && (_reader.NamespaceURI == Ns)) {
              o.CopyToField = Read_CalcDef(false, true);
            }
            else if ((_reader.LocalName == @"CopyMode") && (_reader.NamespaceURI == Ns)) {
              // CopyMode is parsed the same way as in AddCollectionMemberActionDef, from the
              // element's text through Read_CopyMode.
              o.CopyMode = Read_CopyMode( _reader.ReadElementString());
            }
            else {
              UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:CopyFromField, http://www.ixbelix.com/XmlSchema/Schema:CopyToField, http://www.ixbelix.com/XmlSchema/Schema:CopyMode");
            }
            }
          }
        }
        else {
          UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:CopyFromField, http://www.ixbelix.com/XmlSchema/Schema:CopyToField, http://www.ixbelix.com/XmlSchema/Schema:CopyMode");
        } _reader.MoveToContent();
      }
      ReadEndElement();
      return o;
    }

    /// <summary>
    /// Reads an ExecuteActionDef: a Target calculation plus a list of parameters read into the
    /// object's existing ParameterValues collection.
    /// </summary>
    private IxbeLix.Repository.RuleElements.ExecuteActionDef Read_ExecuteActionDef(bool isNullable, bool checkType) {
      if (CheckNull(@"ExecuteActionDef", isNullable, checkType)) return null;
      IxbeLix.Repository.RuleElements.ExecuteActionDef o = new IxbeLix.Repository.RuleElements.ExecuteActionDef();
      while (_reader.MoveToNextAttribute()) {
        if (!Read_RuleRepositoryDefBaseAttribute(o)) {
          if (!IsXmlnsAttribute(_reader.Name)) {
            UnknownNode((object)o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName");
          }
        }
      }

      if (!MoveToChildElements()) return o;
      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          if (!Read_RuleRepositoryDefBaseElement(o)) {
            if (!Read_Versions(o)) {
            if ((_reader.LocalName == @"Target") && (_reader.NamespaceURI == Ns)) {
              o.Target = Read_CalcDef(false, true);
            }
            else if ((_reader.LocalName == @"ParameterValues") && (_reader.NamespaceURI == Ns)) {
              // A nil ParameterValues element leaves the existing list untouched.
              if (!ReadNull()) {
              IxbeLix.Repository.RuleElements.ExecuteActionParamDefCollection parameterValues = o.ParameterValues;
              if (_reader.IsEmptyElement) {
                _reader.Skip();
              }
              else {
                _reader.ReadStartElement();
                _reader.MoveToContent();

                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                  if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if ((_reader.LocalName == @"ExecuteActionParamDef") && (_reader.NamespaceURI == Ns)) {
                      // Each ExecuteActionParamDef item is read with nil and xsi:type support and
                      // appended in document order.
                      parameterValues.Add(Read_ExecuteActionParamDef(true, true));
                    }
                    else {
                      UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ExecuteActionParamDef");
                    }
                  }
                  else {
                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ExecuteActionParamDef");
                  }
                  _reader.MoveToContent();
                }
                ReadEndElement();
              }
              } // end if (!ReadNull())
            }
            else {
              UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Target, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues");
            }
            }
          }
        }
        else {
          UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Target, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues");
        } _reader.MoveToContent();
      }
      ReadEndElement();
      return o;
    }

    /// <summary>
    /// Reads an ExecuteSqlQueryActionDef. It has three list-valued children (ColumnMappings,
    /// OutputParameterColumnMappings, ParameterValues), three plain text children and two boolean
    /// flags. All of them are optional and may come in any order.
    /// </summary>
    private IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionDef Read_ExecuteSqlQueryActionDef(bool isNullable, bool checkType) {
      if (CheckNull(@"ExecuteSqlQueryActionDef", isNullable, checkType)) return null;
      IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionDef o = new IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionDef();
      while (_reader.MoveToNextAttribute()) {
        if (!Read_RuleRepositoryDefBaseAttribute(o)) {
          if (!IsXmlnsAttribute(_reader.Name)) {
            UnknownNode((object)o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName");
          }
        }
      }

      if (!MoveToChildElements()) return o;
      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          if (!Read_RuleRepositoryDefBaseElement(o)) {
            if (!Read_Versions(o)) {
            // ColumnMappings and OutputParameterColumnMappings share the NameExpressionPairDef
            // item type, but each fills its own collection on the object.
            if ((_reader.LocalName == @"ColumnMappings") && (_reader.NamespaceURI == Ns)) {
              if (!ReadNull()) {
              // Appends to the object's existing collection, so two ColumnMappings elements merge
              // their items.
              IxbeLix.Repository.RuleElements.NameExpressionPairDefCollection columnMappings = o.ColumnMappings;
              if (_reader.IsEmptyElement) {
                _reader.Skip();
              }
              else {
                _reader.ReadStartElement();
                _reader.MoveToContent();

                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                  if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if ((_reader.LocalName == @"NameExpressionPairDef") && (_reader.NamespaceURI == Ns)) {
                      columnMappings.Add(Read_NameExpressionPairDef(true, true));
                    }
                    else {
                      UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:NameExpressionPairDef");
                    }
                  }
                  else {
                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:NameExpressionPairDef");
                  }
                  _reader.MoveToContent();
                }
                ReadEndElement();
              }
              } // end if (!ReadNull())
            }
            else if ((_reader.LocalName == @"OutputParameterColumnMappings") && (_reader.NamespaceURI == Ns)) {
              if (!ReadNull()) {
              // Built the same way as ColumnMappings, but it fills the
              // OutputParameterColumnMappings collection.
              IxbeLix.Repository.RuleElements.NameExpressionPairDefCollection outputParameterColumnMappings = o.OutputParameterColumnMappings;
              if (_reader.IsEmptyElement) {
                _reader.Skip();
              }
              else {
                _reader.ReadStartElement();
                _reader.MoveToContent();

                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                  if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if ((_reader.LocalName == @"NameExpressionPairDef") && (_reader.NamespaceURI == Ns)) {
                      outputParameterColumnMappings.Add(Read_NameExpressionPairDef(true, true));
                    }
                    else {
                      UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:NameExpressionPairDef");
                    }
                  }
                  else {
                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:NameExpressionPairDef");
                  }
                  _reader.MoveToContent();
                }
                ReadEndElement();
              }
              } // end if (!ReadNull())
            }
            else if ((_reader.LocalName == @"SqlQuery") && (_reader.NamespaceURI == Ns)) {
              // The query text is stored exactly as written. An empty element gives an empty
              // string, not null.
              o.SqlQuery =  _reader.ReadElementString();
            }
            else if ((_reader.LocalName == @"DefaultReturnValue") && (_reader.NamespaceURI == Ns)) {
              // Stored as raw text, with no conversion to any data type.
              o.DefaultReturnValue =  _reader.ReadElementString();
            }
            else if ((_reader.LocalName == @"QueryReturnAssignTo") && (_reader.NamespaceURI == Ns)) {
              // Stored as raw text, with no conversion.
              o.QueryReturnAssignTo =  _reader.ReadElementString();
            }
            else if ((_reader.LocalName == @"ParameterValues") && (_reader.NamespaceURI == Ns)) {
              if (!ReadNull()) {
              // Parameter items here use a type of their own,
              // ExecuteSqlQueryActionParameterValueDef, not the ExecuteActionParamDef items used
              // by ExecuteActionDef.
              IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionParameterValueDefCollection parameterValues = o.ParameterValues;
              if (_reader.IsEmptyElement) {
                _reader.Skip();
              }
              else {
                _reader.ReadStartElement();
                _reader.MoveToContent();

                while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
                  if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if ((_reader.LocalName == @"ExecuteSqlQueryActionParameterValueDef") && (_reader.NamespaceURI == Ns)) {
                      parameterValues.Add(Read_ExecuteSqlQueryActionParameterValueDef(true, true));
                    }
                    else {
                      UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ExecuteSqlQueryActionParameterValueDef");
                    }
                  }
                  else {
                    UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ExecuteSqlQueryActionParameterValueDef");
                  }
                  _reader.MoveToContent();
                }
                ReadEndElement();
              }
              } // end if (!ReadNull())
            }
            else if ((_reader.LocalName == @"AppendToTargetCollection") && (_reader.NamespaceURI == Ns)) {
              // XmlConvert.ToBoolean accepts "true", "false", "1" and "0", ignoring surrounding
              // whitespace. "True" or "yes" throws a FormatException, which aborts the whole read.
              o.AppendToTargetCollection = System.Xml.XmlConvert.ToBoolean( _reader.ReadElementString());
            }
            else if ((_reader.LocalName == @"ReturnFirstRow") && (_reader.NamespaceURI == Ns)) {
              // Parsed the same strict way. An absent element leaves the constructor's value.
              o.ReturnFirstRow = System.Xml.XmlConvert.ToBoolean( _reader.ReadElementString());
            }
            else {
              // The unknown-element list names all ten accepted element names besides the base
              // ones, so any rename must be made in both the branch above and this list.
              UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:ColumnMappings, http://www.ixbelix.com/XmlSchema/Schema:OutputParameterColumnMappings, http://www.ixbelix.com/XmlSchema/Schema:SqlQuery, http://www.ixbelix.com/XmlSchema/Schema:DefaultReturnValue, http://www.ixbelix.com/XmlSchema/Schema:QueryReturnAssignTo, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues, http://www.ixbelix.com/XmlSchema/Schema:AppendToTargetCollection, http://www.ixbelix.com/XmlSchema/Schema:ReturnFirstRow");
            }
            }
          }
        }
        else {
          UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:ColumnMappings, http://www.ixbelix.com/XmlSchema/Schema:OutputParameterColumnMappings, http://www.ixbelix.com/XmlSchema/Schema:SqlQuery, http://www.ixbelix.com/XmlSchema/Schema:DefaultReturnValue, http://www.ixbelix.com/XmlSchema/Schema:QueryReturnAssignTo, http://www.ixbelix.com/XmlSchema/Schema:ParameterValues, http://www.ixbelix.com/XmlSchema/Schema:AppendToTargetCollection, http://www.ixbelix.com/XmlSchema/Schema:ReturnFirstRow");
        } _reader.MoveToContent();
      }
      ReadEndElement();
      return o;
    }

    /// <summary>
    /// Reads one parameter of an SQL query action. Unlike the action readers, it does not call
    /// Read_Versions, so a Versions child here is reported as unknown.
    /// </summary>
    private IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionParameterValueDef Read_ExecuteSqlQueryActionParameterValueDef(bool isNullable, bool checkType) {
      if (CheckNull(@"ExecuteSqlQueryActionParameterValueDef", isNullable, checkType)) return null;
      IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionParameterValueDef o = new IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionParameterValueDef();
      while (_reader.MoveToNextAttribute()) {
        if (!Read_RuleRepositoryDefBaseAttribute(o)) {
          if (!IsXmlnsAttribute(_reader.Name)) {
            UnknownNode((object)o, @":Revision, :PublicRevision, :Guid, :Id, :IncludeInBusinessLanguage, :Name, :RepositoryAssemblyFileVersion, :IsActive, :AuthoringIsExpanded, :AuthoringUseNameForElementTreeName");
          }
        }
      }

      if (!MoveToChildElements()) return o;
      while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
        if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
          if (!Read_RuleRepositoryDefBaseElement(o)) {
            if ((_reader.LocalName == @"ArgName") && (_reader.NamespaceURI == Ns)) {
              // The argument name is stored as raw text.
              o.ArgName =  _reader.ReadElementString();
            }
            else if ((_reader.LocalName == @"ParamType") && (_reader.NamespaceURI == Ns)) {
              // Read_DataType converts the element's text to a data type value.
              o.ParamType = Read_DataType( _reader.ReadElementString());
            }
            else if ((_reader.LocalName == @"ParameterDirection") && (_reader.NamespaceURI == Ns)) {
              // The element's text is converted through Read_ParameterDirection.
              o.ParameterDirection = Read_ParameterDirection( _reader.ReadElementString());
            }
            else if ((_reader.LocalName == @"ArgValue") && (_reader.NamespaceURI == Ns)) {
              // Not nullable but type checked, the same as the other calculation-valued children
              // in this file.
              o.ArgValue = Read_CalcDef(false, true);
            }
            else {
              // Only the base element names and the four parameter fields are listed as
              // acceptable; Versions is not among them.
              UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:ArgName, http://www.ixbelix.com/XmlSchema/Schema:ParamType, http://www.ixbelix.com/XmlSchema/Schema:ParameterDirection, http://www.ixbelix.com/XmlSchema/Schema:ArgValue");
            }
          }
        }
        else {
          UnknownNode((object)o, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:ArgName, http://www.ixbelix.com/XmlSchema/Schema:ParamType, http://www.ixbelix.com/XmlSchema/Schema:ParameterDirection, http://www.ixbelix.com/XmlSchema/Schema:ArgValue");
        } _reader.MoveToContent();
      }
      // Closes the parameter element, so the enclosing ParameterValues loop resumes on the next
      // item.
      ReadEndElement();
      return o;
    }
    #endregion
  }
#pragma warning restore 1591
}
