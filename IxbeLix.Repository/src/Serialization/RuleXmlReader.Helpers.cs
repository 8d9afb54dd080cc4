/*
 * Turns XML read from a forward-only XmlReader into repository definition objects such as template
 * and impersonation definitions. Each concrete reader checks xsi:type and nil, reads attributes
 * through the shared base-attribute reader, enters the element, offers each child first to the
 * shared base-element reader and then to the template-element reader, handles its own fields, and
 * finally consumes the end tag. Abstract types are read by dispatching on xsi:type to a concrete
 * reader. Nodes nobody claims go through UnknownNode, which either raises the callbacks in _events
 * or skips them. All helpers share and advance the single _reader, so each must leave it just past
 * what it consumed.
 */
namespace IxbeLix.Repository.Serialization
{
  using System;
  using System.Collections;
  using System.Xml;
  using System.Xml.Serialization;
  using System.Security.Cryptography;
  using IxbeLix.Repository;
  using System.Collections.Generic;
  using System.ComponentModel;
  using IxbeLix.Repository.Vocabulary;
  using IxbeLix.Repository.Vocabulary.DefTemplates;
  using IxbeLix.Repository.Data;
  using IxbeLix.Common;
  using System.Security.Policy;


  internal sealed partial class RuleXmlReader
  {
    /// <summary>
    /// Created on first use only, when an unknown node has to be materialized with ReadNode; it
    /// shares the reader's NameTable so both resolve names against the same table.
    /// </summary>
    private XmlDocument Document => _xdoc ?? (_xdoc = new XmlDocument(_reader.NameTable));

    /// <summary>
    /// The reader position is the only parsing state; every helper below reads from it and moves it
    /// forward.
    /// </summary>
    public RuleXmlReader(XmlReader reader)
    {
      _reader = reader;
    }

    /// <summary>
    /// Thrown when an xsi:type names a type the current dispatch has no case for; CurrentTag adds
    /// the node the reader is on to the message.
    /// </summary>
    private Exception CreateUnknownTypeException(XmlQualifiedName type)
    {
      return new InvalidOperationException("Unknown XML type '" + type.Name + "': '" + CurrentTag() + "'.");
    }

    private Exception CreateAbstractTypeException(string name, string ns)
    {
      return new InvalidOperationException("Invalid XML abstract type '" + name + "' in namespace '" + ns + "': " + CurrentTag() + ".");
    }

    /// <summary>
    /// Static so the static enum readers below can throw it.
    /// </summary>
    private static Exception CreateUnknownConstantException(string value, Type enumType)
    {
      return new InvalidOperationException("Unknown XML constant '" + value + "' in " + enumType.Name + "'.");
    }

    /// <summary>
    /// Accepts exactly "xmlns" or names starting "xmlns:", so namespace declarations are not
    /// reported as unknown attributes; "xmlns:p" gives true, while "xmlnsX" has 'X' at index 5 and
    /// gives false.
    /// </summary>
    private bool IsXmlnsAttribute(string name)
    {
      if (!name.StartsWith("xmlns", StringComparison.Ordinal)) return false;
      return (name.Length == 5) || (name[5] == ':');
    }

    /// <summary>
    /// With no handler registered the attribute is dropped silently; the reader position is not
    /// changed here.
    /// </summary>
    private void UnknownAttribute(object o, XmlAttribute attr, string qnames)
    {
      if (_events.OnUnknownAttribute != null)
          _events.OnUnknownAttribute(this, null);
    }

    private void UnknownElement(object o, XmlElement elem, string qnames)
    {
      if (_events.OnUnknownElement != null)
          _events.OnUnknownElement(this, null);
    }

    /// <summary>
    /// Same handling without a list of expected names.
    /// </summary>
    private void UnknownNode(object o)
    {
      UnknownNode(o, null);
    }

    /// <summary>
    /// Consumes one unknown node so the caller's loop makes progress, choosing by node kind and by
    /// which callbacks are registered.
    /// </summary>
    private void UnknownNode(object o, string qnames)
    {
      // None or whitespace: a single Read is enough to move on, and no callback is raised.
      if (this._reader.NodeType == System.Xml.XmlNodeType.None || this._reader.NodeType == System.Xml.XmlNodeType.Whitespace)
      {
        this._reader.Read();return ;

      }
      // End tags are left in place because the caller's loop stops on EndElement and then consumes
      // it with ReadEndElement.
      if (this._reader.NodeType == System.Xml.XmlNodeType.EndElement)
        return ;

      // ReadNode consumes the whole node, including an element's subtree, so the reader ends up
      // past it before the callbacks run.
      if (this._events.OnUnknownNode != null)
        this.UnknownNode(this.Document.ReadNode(this._reader), o, qnames);
      else if (this._reader.NodeType == System.Xml.XmlNodeType.Attribute && this._events.OnUnknownAttribute == null)
      {
        return ;
      }
      else if (this._reader.NodeType == System.Xml.XmlNodeType.Element && this._events.OnUnknownElement == null)
      {
        // With no element handler, Skip discards the element and all its descendants without
        // building a node.
        this._reader.Skip();return ;
      }
      else
        this.UnknownNode(this.Document.ReadNode(this._reader), o, qnames);
    }


    /// <summary>
    /// Raises the general unknown-node callback first, then the attribute or element callback by
    /// node type; text, comments and other node kinds stop after the general callback.
    /// </summary>
    private void UnknownNode(XmlNode unknownNode, object o, string qnames)
    {
      if (unknownNode == null)
        return ;

      if (unknownNode.NodeType != System.Xml.XmlNodeType.None && unknownNode.NodeType != System.Xml.XmlNodeType.Whitespace && this._events.OnUnknownNode != null)
        this._events.OnUnknownNode(this, null);

      if (unknownNode.NodeType == System.Xml.XmlNodeType.Attribute)
        this.UnknownAttribute(o, (System.Xml.XmlAttribute) unknownNode, qnames);
      else
      {
        if (unknownNode.NodeType != System.Xml.XmlNodeType.Element)
          return ;

        this.UnknownElement(o, (System.Xml.XmlElement) unknownNode, qnames);
      }
    }

    /// <summary>
    /// Used only to build error messages: elements show local name and namespace, text shows its
    /// value, and other kinds show a short marker.
    /// </summary>
    private string CurrentTag()
    {
      switch (_reader.NodeType)
      {
        case System.Xml.XmlNodeType.Element:
          return "<" + _reader.LocalName + " xmlns='" + _reader.NamespaceURI + "'>";
        case System.Xml.XmlNodeType.Text:
          return _reader.Value;
        case System.Xml.XmlNodeType.CDATA:
          return "CDATA";
        case System.Xml.XmlNodeType.ProcessingInstruction:
          return "<?";
        case System.Xml.XmlNodeType.Comment:
          return "<--";
        case System.Xml.XmlNodeType.EndElement:
          return ">";
        default:
          return "(unknown)";
      }
    }

    /// <summary>
    /// When the element carries a true nil or null attribute, consumes the element completely,
    /// including any content and its end tag, and returns true. Otherwise it returns false and
    /// leaves the reader where it was. For example, an empty element with xsi:nil="true" is simply
    /// skipped.
    /// </summary>
    private bool ReadNull()
    {
      if (!GetNullAttr()) return false;
      if (_reader.IsEmptyElement)
      {
        _reader.Skip();
        return true;
      }
      // Content inside a nil element is not data; each child node is handed to UnknownNode until
      // the end tag is reached.
      _reader.ReadStartElement();
      while (_reader.NodeType != XmlNodeType.EndElement)
        UnknownNode(null);
      ReadEndElement();
      return true;
    }

    private bool GetNullAttr()
    {
      // The first attribute found wins: "nil" in the instance namespace, then "null" in the same
      // namespace and in the two older instance namespaces.
      string s = _reader.GetAttribute("nil", InstanceNsId) ?? _reader.GetAttribute("null", InstanceNsId) ?? _reader.GetAttribute("null", InstanceNs2000Id) ?? _reader.GetAttribute("null", InstanceNs1999Id);
      // XmlConvert.ToBoolean accepts "true", "false", "1" and "0" and throws FormatException on
      // other text, so a malformed nil value stops the read.
      return s != null && XmlConvert.ToBoolean(s);
    }

    private void ReadEndElement()
    {
      // Whitespace between the last child and the end tag would make ReadEndElement fail, so it is
      // skipped first.
      while (_reader.NodeType == System.Xml.XmlNodeType.Whitespace)
        _reader.Skip();

      // When the reader reports no node, Skip is called instead of ReadEndElement, which would
      // throw there.
      if (_reader.NodeType == System.Xml.XmlNodeType.None)
        _reader.Skip();
      else
        _reader.ReadEndElement();
    }

    private IXmlSerializable ReadSerializable(IXmlSerializable serializable)
    {
      // Unwrapped form: ReadXml starts on the current element itself.
      return ReadSerializable(serializable, false);
    }

    /// <summary>
    /// When wrappedAny is true, the reader is moved inside the wrapper element before ReadXml runs;
    /// an empty wrapper is only read past, so ReadXml does not take its next sibling. Afterwards the
    /// wrapper's end tag is consumed only if its name and namespace match the saved ones.
    /// </summary>
    private IXmlSerializable ReadSerializable(IXmlSerializable serializable, bool wrappedAny)
    {
      string elementName = null;
      string elementNs = null;

      if (wrappedAny)
      {
        if (_reader.IsEmptyElement)
        {
          _reader.Read();
          return serializable;
        }
        elementName = _reader.LocalName;
        elementNs = _reader.NamespaceURI;
        _reader.Read();
        _reader.MoveToContent();
      }

      // ReadXml decides how far it reads; this method does not check what it consumed.
      serializable.ReadXml(_reader);

      if (wrappedAny)
      {
        // Whitespace left after ReadXml is passed over so that the end-tag test sees the real next
        // node.
        while (_reader.NodeType == System.Xml.XmlNodeType.Whitespace)
          _reader.Skip();

        if (_reader.NodeType == System.Xml.XmlNodeType.None)
          _reader.Skip();

        // Any other node is left for the outer reader, so a ReadXml that stopped early or read
        // past the wrapper does not lose data here.
        if ((_reader.NodeType == XmlNodeType.EndElement) && (_reader.LocalName == elementName) && (_reader.NamespaceURI == elementNs))
          _reader.Read();


      }
      return serializable;
    }

    /// <summary>
    /// Looks up "type" in the current and two older instance namespaces, in that order, and returns
    /// null when none is present. A found value is resolved against the in-scope namespace
    /// declarations.
    /// </summary>
    private XmlQualifiedName GetXsiType()
    {
      string typeString = _reader.GetAttribute("type", InstanceNsId);
      if (typeString == null)
      {
        typeString = _reader.GetAttribute("type", InstanceNs2000Id);
        if (typeString == null)
        {
          typeString = _reader.GetAttribute("type", InstanceNs1999Id);
          if (typeString == null)
            return null;
        }
      }
      return ToXmlQualifiedName(typeString, false);
    }

    private XmlQualifiedName ToXmlQualifiedName(string value, bool decodeName)
    {
      // The split is at the last colon: "p:Foo" gives prefix "p" and name "Foo", and "Foo" gives
      // colon -1, which means no prefix.
      int colon = value?.LastIndexOf(':') ?? -1;
      string ns = (colon < 0) ? null : value.Substring(0, colon);
      string name = value.Substring(colon + 1);
      if (decodeName)
      {
        ns = XmlConvert.DecodeName(ns);
        name = XmlConvert.DecodeName(name);
      }
      if (string.IsNullOrEmpty(ns))
      {
        // An unprefixed name takes the default namespace in scope, which LookupNamespace returns
        // for the empty prefix.
        ns = _reader.LookupNamespace(string.Empty);
        return new XmlQualifiedName(_reader.NameTable.Add(value), ns);
      }
      else
      {
        // A prefixed name must be declared in scope; for example "p:Foo" with xmlns:p="urn:a"
        // gives Foo in urn:a, and an undeclared "q" throws.
        ns = _reader.LookupNamespace(ns) ?? throw new InvalidOperationException("Undefined XML alias '" + ns + "'.");
        return new XmlQualifiedName(_reader.NameTable.Add(name), ns);
      }
    }

    private static long ToEnum(string value, Hashtable h, string typeName)
    {
      // Validating form: any unknown non-empty token throws.
      return ToEnum(value, h, typeName, true);
    }

    private static long ToEnum(string val, Hashtable vals, string typeName, bool validate)
    {
      long input = 0;
      // Split(null) splits on whitespace, so the text is a list of flag names whose table values
      // are OR-ed together. With A=1 and B=4, "A B" gives 5.
      string[] values = val.Split(null);
      for (int i = 0; i < values.Length; ++i)
      {
        object temp = vals[values[i]];
        if (temp == null)
        {
          // Consecutive spaces produce empty tokens, which are skipped even when validating; an
          // empty input string therefore yields 0.
          if (validate && values[i].Length > 0) throw new InvalidOperationException("Unknown XML Constant '" + values[i] + "' in '" + typeName + "'.");
          continue;
        }
        // Table values must be boxed longs; any other boxed type makes this cast throw
        // InvalidCastException.
        input |= (long)temp;
      }
      return input;
    }

    private static DateTime ToDateTime(string value)
    {
      // RoundtripKind keeps the kind the text implies: a trailing Z gives Utc, an offset gives
      // Local, and no zone gives Unspecified.
      return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
    }

    private static AuthoringView Read_AuthoringView(string s)
    {
      // Matching is exact and case-sensitive; both spellings listed map to the same member, and
      // any other text throws.
      switch (s)
      {
        case "None": return AuthoringView.None;
        case "Syntax": return AuthoringView.Syntax;
        case "BusinessLangauge": return AuthoringView.BusinessLangauge;
        case "BusinessLanguage": return AuthoringView.BusinessLangauge;
        default: throw CreateUnknownConstantException(s, typeof(AuthoringView));
      }
    }

    private static FormulaParseFormat Read_FormulaParseFormat(string s)
    {
      // Case-sensitive exact match; unrecognized or empty text throws.
      switch (s)
      {
        case "Formula": return FormulaParseFormat.Formula;
        case "Token": return FormulaParseFormat.Token;
        case "Literal": return FormulaParseFormat.Literal;
        default: throw CreateUnknownConstantException(s, typeof(FormulaParseFormat));
      }
    }

    private static DataType Read_DataType(string s)
    {
      // Names must match exactly, including the lower-case ones, so "Table" or "string" throws.
      switch (s)
      {
        case "String": return DataType.String;
        case "Integer": return DataType.Integer;
        case "Date": return DataType.Date;
        case "DateTime": return DataType.DateTime;
        case "Number": return DataType.Number;
        case "Boolean": return DataType.Boolean;
        case "Entity": return DataType.Entity;
        case "EntityReference": return DataType.EntityReference;
        case "Complex": return DataType.Complex;
        case "None": return DataType.None;
        case "table": return DataType.table;
        case "List": return DataType.List;
        case "unknown": return DataType.unknown;
        case "collection": return DataType.collection;
        case "ruleValueError": return DataType.ruleValueError;
        case "ruleValueVersion": return DataType.ruleValueVersion;
        case "ruleValueLiteral": return DataType.ruleValueLiteral;
        case "sqlQuery": return DataType.sqlQuery;
        case "xmlDocument": return DataType.xmlDocument;
        case "functionLibrary": return DataType.functionLibrary;
        case "udfLibrary": return DataType.udfLibrary;
        case "valueList": return DataType.valueList;
        default: throw CreateUnknownConstantException(s, typeof(DataType));
      }
    }

    private bool CheckNull(string typeName, bool isNullable, bool checkType)
    {
      // xsi:type is read before ReadNull because ReadNull moves the reader past a nil element and
      // its attributes.
      XmlQualifiedName type = checkType ? GetXsiType() : null;
      bool isAbstract = false;
      // A true result means the element was nil and has already been consumed, so callers return
      // null without reading further.
      if (isNullable) isAbstract = ReadNull();
      if (checkType && type != null)
      {
        // Concrete readers accept only their own type name in Ns; any other xsi:type throws
        // instead of being read as this type.
        if (type.Name != typeName || type.Namespace != Ns)
          throw CreateUnknownTypeException(type);
      }
      return isAbstract;
    }

    private bool MoveToChildElements()
    {
      // Brings the reader back from the last attribute visited to the element itself.
      _reader.MoveToElement();
      if (_reader.IsEmptyElement)
      {
        // An empty element is consumed here, and false tells the caller to skip both its child
        // loop and ReadEndElement.
        _reader.Skip();
        return false;
      }
      // Leaves the reader on the first child content node, past any leading whitespace.
      _reader.ReadStartElement();
      _reader.MoveToContent();
      return true;
    }

    /// <summary>
    /// Called once per attribute while the reader sits on it; the attribute namespace is not
    /// checked, and false means the caller reports the name as unknown.
    /// </summary>
    private bool Read_RuleRepositoryDefBaseAttribute(RuleRepositoryDefBase def)
    {
      switch (_reader.LocalName)
      {
        case "Revision":
          // XmlConvert throws FormatException or OverflowException on bad text, for example
          // Revision="abc" or a value beyond Int32.
          def.Revision = System.Xml.XmlConvert.ToInt32(_reader.Value);
          return true;
        case "PublicRevision":
          def.PublicRevision = System.Xml.XmlConvert.ToInt32(_reader.Value);
          return true;
        case "Guid":
          def.Guid = System.Xml.XmlConvert.ToGuid(_reader.Value);
          return true;
        case "Id":
          def.Id = System.Xml.XmlConvert.ToInt32(_reader.Value);
          return true;
        case "IncludeInBusinessLanguage":
          def.IncludeInBusinessLanguage = System.Xml.XmlConvert.ToBoolean(_reader.Value);
          return true;
        case "Name":
          def.Name = _reader.Value;
          return true;
        case "RepositoryAssemblyFileVersion":
          def.RepositoryAssemblyFileVersion = _reader.Value;
          return true;
        case "IsActive":
          def.IsActive = System.Xml.XmlConvert.ToBoolean(_reader.Value);
          return true;
        case "AuthoringIsExpanded":
          def.AuthoringIsExpanded = System.Xml.XmlConvert.ToBoolean(_reader.Value);
          return true;
        case "AuthoringUseNameForElementTreeName":
          def.AuthoringUseNameForElementTreeName = System.Xml.XmlConvert.ToBoolean(_reader.Value);
          return true;
      }
      return false;
    }

    private bool Read_RuleRepositoryDefBaseElement(RuleRepositoryDefBase def)
    {
      // Only children in the Ns namespace are handled here; any other child returns false so the
      // caller can try its own fields.
      if (!_reader.NamespaceURI.Equals(Ns, StringComparison.Ordinal)) return false;
      switch (_reader.LocalName)
      {
        case "Notes":
          // A nil Notes element leaves def.Notes unchanged; otherwise items are appended to
          // whatever the collection already holds.
          if (!ReadNull())
          {
            if (_reader.IsEmptyElement)
            {
              _reader.Skip();
              break;
            }
            _reader.ReadStartElement();
            _reader.MoveToContent();

            while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
            {
              if (_reader.NodeType == XmlNodeType.Element)
              {

                // Each DefNote is read as nullable and type-checked, so an item may be nil or
                // carry an xsi:type.
                if (_reader.LocalName.Equals("DefNote", StringComparison.Ordinal) && _reader.NamespaceURI == Ns)
                {


                  def.Notes.Add(Read_DefNote(true, true));

                }
                else
                {
                  UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:DefNote");
                }
              }
              else
              {
                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:DefNote");
              }
              // Skips whitespace and comments between items so the loop test sees the next element
              // or the end tag.
              _reader.MoveToContent();
            }
            ReadEndElement();
          }
          break;

        case "AssignedCategories":
          if (!ReadNull())
          {

            if (_reader.IsEmptyElement)
            {
              _reader.Skip();
              break;
            }
            _reader.ReadStartElement();

            _reader.MoveToContent();

            while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
            {
              if (_reader.NodeType == XmlNodeType.Element)
              {

                if (_reader.LocalName.Equals("string", StringComparison.Ordinal) && _reader.NamespaceURI == Ns)
                {


                  // A nil item adds a null entry, keeping item positions; ReadElementString throws
                  // XmlException if the item has child elements.
                  def.AssignedCategories.Add(ReadNull() ? null : _reader.ReadElementString());

                }
                else
                {
                  UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:string");
                }
              }
              else
              {
                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:string");
              }
              _reader.MoveToContent();
            }
            ReadEndElement();
          }
          break;

        // No nil check here, so a nil Comments element is read as its text, which is an empty
        // string.
        case "Comments": def.Comments = _reader.ReadElementString(); break;
        case "Attributes":
          // ReadXml starts on the Attributes start tag itself; the reader is not moved inside
          // first.
          def.Attributes = (RuleRepositoryDefBase.DefMetadataCollectionCollection)this.ReadSerializable(new RuleRepositoryDefBase.DefMetadataCollectionCollection());
          break;
        case "SecurityPermissions":
          if (!ReadNull())
          {

            if (_reader.IsEmptyElement)
            {
              _reader.Skip();
              break;
            }
            _reader.ReadStartElement();

            _reader.MoveToContent();

            while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
            {
              if (_reader.NodeType == XmlNodeType.Element)
              {

                if (_reader.LocalName.Equals("SecurityPermission", StringComparison.Ordinal) && _reader.NamespaceURI == Ns)
                {


                  // Items are nullable and type-checked like the other collection items.
                  def.SecurityPermissions.Add(Read_SecurityPermission(true, true));

                }
                else
                {
                  UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:SecurityPermission");
                }
              }
              else
              {
                UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:SecurityPermission");
              }
              _reader.MoveToContent();
            }
            ReadEndElement();
          }
          break;

        default: return false;
      }
      return true;
    }

    private TemplateDef Read_TemplateDef(bool isNullable, bool checkType)
    {
      // Resolves the abstract TemplateDef to a concrete reader by xsi:type.
      XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
      bool isAbstract = false;
      if (isNullable) isAbstract = ReadNull();

      // A missing xsi:type, or one naming TemplateDef itself, skips the dispatch and falls through
      // to the nil check.
      if (checkType && xsiType != null && xsiType.Name != @"TemplateDef")
      {
        if (xsiType.Namespace != Ns) throw CreateUnknownTypeException(xsiType);
        switch (xsiType.Name)
        {
          // Concrete readers get checkType false because the type has already been resolved here.
          case @"DefTemplateBaseDef": return Read_DefTemplateBaseDef(isNullable, false);
          case @"ExecuteWebServiceTemplateDef": return Read_ExecuteWebServiceTemplateDef(isNullable, false);
          case @"RemoveCollectionMemberTemplateDef": return Read_RemoveCollectionMemberTemplateDef(isNullable, false);
          case @"ActivateCategoryTemplateDefBase": return Read_ActivateCategoryTemplateDefBase(isNullable, false);
          case @"DeactivateCategoryTemplateDef": return Read_DeactivateCategoryTemplateDef(isNullable, false);
          case @"ActivateCategoryTemplateDef": return Read_ActivateCategoryTemplateDef(isNullable, false);
          case @"ActivateRuleSetTemplateDefBase": return Read_ActivateRuleSetTemplateDefBase(isNullable, false);
          case @"DeactivateRuleSetTemplateDef": return Read_DeactivateRuleSetTemplateDef(isNullable, false);
          case @"ActivateRuleSetTemplateDef": return Read_ActivateRuleSetTemplateDef(isNullable, false);
          case @"SortCollectionTemplateDef": return Read_SortCollectionTemplateDef(isNullable, false);
          case @"ExecuteSqlQueryTemplateDef": return Read_ExecuteSqlQueryTemplateDef(isNullable, false);
          case @"ClearCollectionTemplateDef": return Read_ClearCollectionTemplateDef(isNullable, false);
          case @"ExecuteMethodTemplateDef": return Read_ExecuteMethodTemplateDef(isNullable, false);
          case @"ExecuteRestServiceTemplateDef": return Read_ExecuteRestServiceTemplateDef(isNullable, false);
          // Unlike the other cases, this one also hands CreateExecuteDecisionTemplateDef to the
          // notification reader.
          case @"NotificationTemplateDef": return Read_NotificationTemplateDef(isNullable, false, CreateExecuteDecisionTemplateDef);
          case @"AddCollectionMemberTemplateDef": return Read_AddCollectionMemberTemplateDef(isNullable, false);
          case @"ExecuteRulesetTemplateDef": return Read_ExecuteRulesetTemplateDef(isNullable, false);
          case @"ExecuteMemberRulesetTemplateDef": return Read_ExecuteMemberRulesetTemplateDef(isNullable, false);
          case @"AssignmentTemplateDef": return Read_AssignmentTemplateDef(isNullable, false);
          case @"ExpressionTemplateDef": return Read_ExpressionTemplateDef(isNullable, false);
          default: throw CreateUnknownTypeException(xsiType);
        }
      }
      // TemplateDef itself is never built: an element with no subtype and no nil, such as a bare
      // TemplateDef element, throws.
      if (!isAbstract) throw CreateAbstractTypeException(@"TemplateDef", Ns);
      return null;
    }

    private RemoveCollectionMemberTemplateDef Read_RemoveCollectionMemberTemplateDef(bool isNullable, bool checkType)
    {
      if (CheckNull(@"RemoveCollectionMemberTemplateDef", isNullable, checkType)) return null;
      RemoveCollectionMemberTemplateDef o = new RemoveCollectionMemberTemplateDef();
      // When this loop ends, the reader is on the last attribute; MoveToChildElements moves it
      // back to the element.
      while (_reader.MoveToNextAttribute())
      {
        if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name))
          UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
      }

      if (MoveToChildElements())
      {
        while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
        {
          if (_reader.NodeType == XmlNodeType.Element)
          {
            // Handlers are tried in order, base fields first, then template fields, then this
            // type's own; the first one that consumes the element wins.
            if (!Read_RuleRepositoryDefBaseElement(o) && !Read_TemplateDefElement(o))
            {
              if (_reader.LocalName == @"TargetCollectionPrototype" && _reader.NamespaceURI == Ns)
                o.TargetCollectionPrototype = _reader.ReadElementString();
              else if (_reader.LocalName == @"TargetCollectionMemberIndexPrototype" && _reader.NamespaceURI == Ns)
                o.TargetCollectionMemberIndexPrototype = _reader.ReadElementString();
              else UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", " + UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionPrototype, http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionMemberIndexPrototype");
            }
          }
          else
          {
            UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", " + UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionPrototype, http://www.ixbelix.com/XmlSchema/Schema:TargetCollectionMemberIndexPrototype");
          }
          _reader.MoveToContent();
        }
        // Consumes the end tag matched by the ReadStartElement in MoveToChildElements.
        ReadEndElement();
      }
      return o;
    }

    private ActivateCategoryTemplateDefBase Read_ActivateCategoryTemplateDefBase(bool isNullable, bool checkType)
    {
      // Same dispatch pattern as the TemplateDef reader, limited to the two category subtypes.
      XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
      bool isAbstract = false;
      if (isNullable) isAbstract = ReadNull();

      if (checkType && xsiType != null && xsiType.Name != @"ActivateCategoryTemplateDefBase")
      {
        if (!xsiType.Namespace.Equals(Ns, StringComparison.Ordinal)) throw CreateUnknownTypeException(xsiType);
        switch (xsiType.Name)
        {
          case @"DeactivateCategoryTemplateDef": return Read_DeactivateCategoryTemplateDef(isNullable, false);
          case @"ActivateCategoryTemplateDef": return Read_ActivateCategoryTemplateDef(isNullable, false);
          default: throw CreateUnknownTypeException(xsiType);
        }
      }
      // Without a subtype in xsi:type only a nil element is accepted, and it yields null.
      if (!isAbstract) throw CreateAbstractTypeException(@"ActivateCategoryTemplateDefBase", Ns);
      return null;
    }


    private bool Read_TemplateDefElement(TemplateDef templateDef)
    {
      // Text fields are read with ReadElementString, which also moves past the element;
      // TemplateScope text is converted by Read_TemplateScope.
      if (_reader.NamespaceURI.Equals(Ns, StringComparison.Ordinal))
        switch (_reader.LocalName)
        {
          case "DisplayName": templateDef.DisplayName = _reader.ReadElementString(); return true;
          case "MenuGroup": templateDef.MenuGroup = _reader.ReadElementString(); return true;
          case "BusinessLanguagePrototype": templateDef.BusinessLanguagePrototype = _reader.ReadElementString(); return true;
          case "Placeholders":
            Read_TemplateDefPlaceholders(templateDef);
            return true;
          case "TemplateScope":
            templateDef.TemplateScope = Read_TemplateScope(_reader.ReadElementString());
            return true;
        }
      return false;
    }

    private void Read_TemplateDefPlaceholders(IxbeLix.Repository.Vocabulary.TemplateDef templateDef) 
    {
      if (!ReadNull())
      {
        // The collection is created even for an empty element, so a present but empty Placeholders
        // gives an empty collection, while a nil one leaves the property as it was.
        if (templateDef.Placeholders == null)
          templateDef.Placeholders = new TemplatePlaceholderDefCollection();
        if (_reader.IsEmptyElement)
        {
          _reader.Skip();
        }
        else
        {
          _reader.ReadStartElement();
          _reader.MoveToContent();
          while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
          {
            if (_reader.NodeType == XmlNodeType.Element)
            {
              // Items are named RuleRepositoryDefBase and are read as placeholder definitions,
              // nullable and type-checked.
              if (_reader.LocalName == "RuleRepositoryDefBase" && _reader.NamespaceURI == Ns)
              {
                templateDef.Placeholders.Add(Read_TemplatePlaceholderDef(true, true));
              }
              else
              {
                UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:RuleRepositoryDefBase");
              }
            }
            else
            {
              UnknownNode(null, "http://www.ixbelix.com/XmlSchema/Schema:RuleRepositoryDefBase");
            }
            _reader.MoveToContent();
          }
          ReadEndElement();
        }
      }       
    }

    private ExpressionTemplateDef Read_ExpressionTemplateDef(bool isNullable, bool checkType)
    {
      // Same read order as the other concrete readers; Impersonates is handled inline with the
      // same collection pattern as Placeholders.
      if (CheckNull(@"ExpressionTemplateDef", isNullable, checkType)) return null;
      ExpressionTemplateDef o = new ExpressionTemplateDef();
      while (_reader.MoveToNextAttribute())
      {
        if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name))
          UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
      }

      if (MoveToChildElements())
      {
        while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
        {
          if (_reader.NodeType == XmlNodeType.Element)
          {
            if (!Read_RuleRepositoryDefBaseElement(o) && !Read_TemplateDefElement(o))
            {
              if (_reader.LocalName == @"Description" && _reader.NamespaceURI == Ns)
                o.Description = _reader.ReadElementString();
              else if (_reader.LocalName == @"ExpressionPrototype" && _reader.NamespaceURI == Ns)
                o.ExpressionPrototype = _reader.ReadElementString();
              else if (_reader.LocalName == @"FunctionName" && _reader.NamespaceURI == Ns)
                o.FunctionName = _reader.ReadElementString();
              else if (_reader.LocalName == @"SelectionMode" && _reader.NamespaceURI == Ns)
                o.SelectionMode = Read_TemplateSelectionMode(_reader.ReadElementString());
              else if (_reader.LocalName == @"Impersonates" && _reader.NamespaceURI == Ns)
              {
                if (!ReadNull())
                {
                  // Created before the empty-element check, so an empty Impersonates gives an
                  // empty collection and a nil one leaves the property unchanged.
                  if (o.Impersonates == null)
                    o.Impersonates = new ImpersonationDefCollection();
                  if (_reader.IsEmptyElement)
                  {
                    _reader.Skip();
                  }
                  else
                  {
                    _reader.ReadStartElement();
                    _reader.MoveToContent();
                    while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
                    {
                      if (_reader.NodeType == XmlNodeType.Element)
                      {
                        if (_reader.LocalName == @"ImpersonationDef" && _reader.NamespaceURI == Ns)
                        {
                          // Each item goes through the ImpersonationDef dispatch, so it needs an
                          // xsi:type naming a concrete kind unless it is nil.
                          o.Impersonates.Add(Read_ImpersonationDef(true, true));
                        }
                        else
                        {
                          UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ImpersonationDef");
                        }
                      }
                      else
                      {
                        UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ImpersonationDef");
                      }
                      _reader.MoveToContent();
                    }
                    ReadEndElement();
                  }
                }
              }
              else UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", " + UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Description, http://www.ixbelix.com/XmlSchema/Schema:ExpressionPrototype, http://www.ixbelix.com/XmlSchema/Schema:FunctionName, http://www.ixbelix.com/XmlSchema/Schema:SelectionMode, http://www.ixbelix.com/XmlSchema/Schema:Impersonates");
            }
          }
          else
          {
            UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", " + UnknownTemplateDefElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:Description, http://www.ixbelix.com/XmlSchema/Schema:ExpressionPrototype, http://www.ixbelix.com/XmlSchema/Schema:FunctionName, http://www.ixbelix.com/XmlSchema/Schema:SelectionMode, http://www.ixbelix.com/XmlSchema/Schema:Impersonates");
          }
          _reader.MoveToContent();
        }
        ReadEndElement();
      }
      return o;
    }

    private ImpersonationDef Read_ImpersonationDef(bool isNullable, bool checkType)
    {
      // Dispatches on xsi:type to one of the three concrete impersonation readers.
      XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
      bool isAbstract = false;
      if (isNullable) isAbstract = ReadNull();

      if (checkType && xsiType != null && xsiType.Name != @"ImpersonationDef")
      {
        if (xsiType.Namespace != Ns) throw CreateUnknownTypeException(xsiType);
        switch (xsiType.Name)
        {
          case @"CategoryImpersonationDef": return Read_CategoryImpersonationDef(isNullable, false);
          case @"EntityImpersonationDef": return Read_EntityImpersonationDef(isNullable, false);
          case @"DataTypeImpersonationDef": return Read_DataTypeImpersonationDef(isNullable, false);
          default: throw CreateUnknownTypeException(xsiType);
        }
      }
      // An item with no subtype and no nil throws, because the base kind is never built.
      if (!isAbstract) throw CreateAbstractTypeException(@"ImpersonationDef", Ns);
      return null;
    }

    private DataTypeImpersonationDef Read_DataTypeImpersonationDef(bool isNullable, bool checkType)
    {
      // Only the base-definition elements and DataType are accepted; template elements are not
      // checked here.
      if (CheckNull(@"DataTypeImpersonationDef", isNullable, checkType)) return null;
      DataTypeImpersonationDef o = new DataTypeImpersonationDef();
      while (_reader.MoveToNextAttribute())
      {
        if (!Read_RuleRepositoryDefBaseAttribute(o) && !IsXmlnsAttribute(_reader.Name))
          UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
      }

      if (MoveToChildElements())
      {
        while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
        {
          if (_reader.NodeType == XmlNodeType.Element)
          {
            if (!Read_RuleRepositoryDefBaseElement(o))
            {
              if (_reader.LocalName == @"DataType" && _reader.NamespaceURI == Ns)
                o.DataType = Read_DataType(_reader.ReadElementString());
              else UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:DataType");
            }
          }
          else
          {
            UnknownNode(o, UnknownRuleRepositoryDefBaseElementNames + ", http://www.ixbelix.com/XmlSchema/Schema:DataType");
          }
          _reader.MoveToContent();
        }
        ReadEndElement();
      }
      return o;
    }

    /// <summary>
    /// Offers the current child to the three context-version fields of any object implementing the
    /// interface; it returns false for anything else so the caller keeps looking.
    /// </summary>
    private bool Read_ContextVersionSettings(IContainsContextVersionSettings o)
    {
      if (_reader.NamespaceURI.Equals(Ns, StringComparison.Ordinal))
        switch (_reader.LocalName)
        {
          // XmlConvert.ToBoolean throws FormatException on text other than true, false, 1 or 0.
          case "HasContextVersionSettings": o.HasContextVersionSettings = XmlConvert.ToBoolean(_reader.ReadElementString()); return true;
          case "VersionEffectiveDateFieldName": o.VersionEffectiveDateFieldName = _reader.ReadElementString(); return true;
          case "VersionCreatedDateFieldName": o.VersionCreatedDateFieldName = _reader.ReadElementString(); return true;
        }
      return false;
    }

  }
}
