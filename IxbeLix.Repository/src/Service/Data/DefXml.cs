/*
 * Wraps one repository definition for transport: either its XML text or the compressed bytes of a
 * rule application, together with a version-neutral name of the definition's type. FromRuleApp and
 * FromDef build wrappers from definitions, and ToDef and ToDefInternal turn them back into a full
 * definition or into just its identity, running PreProcessXml on the XML of every type except
 * RuleApplicationDef. Equality goes through ComputeHash, which decompresses the bytes into _xml
 * the first time they are needed, so hashing and Equals can change the instance they read.
 * GetSchemaXml cuts the Entities element out of rule application XML into a void-typed wrapper,
 * which GetEntityDefsFromSchemaXml then splits into EntityDef objects.
 */
namespace IxbeLix.Repository.Service.Data {
  using IxbeLix.Common.Utilities;
  using IxbeLix.Repository;
  using IxbeLix.Repository.EndPoints;
  using IxbeLix.Repository.RuleElements;
  using IxbeLix.Repository.Vocabulary;
  using System.Xml;
  using System.Xml.XPath;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Reflection;
  using System.Runtime.Serialization;

  [DataContract(Namespace = Constants.Schema.XmlNamespace)]
  [KnownType(typeof(VersionNeutralTypeName))]
  public class DefXml : IEquatable<DefXml> {

    /// <summary>
    /// Records which constructor built the instance: Original for XML text, Compressed for rule
    /// application bytes.
    /// </summary>
    public enum DefXmlType {
      Original,
      Compressed
    }

    /// <summary>
    /// Null XML, no bytes and the void type; ComputeHash returns 0 for it and ToDef and
    /// ToDefInternal return null.
    /// </summary>
    public static readonly DefXml None = new DefXml((string)null, typeof(void));

    [Obfuscation(Exclude = true)]
    [DataMember]
    private DefXmlType _type;
    [Obfuscation(Exclude = true)]
    [DataMember]
    private string _xml;
    [Obfuscation(Exclude = true)]
    [DataMember]
    private byte[] _ruleApp;
    [Obfuscation(Exclude = true)]
    [DataMember]
    private VersionNeutralTypeName _typeName;

    public byte[] RuleApp
    {
        get
        {
            return _ruleApp;
        }
    }

    internal Type Type {
      get { return _typeName.Type; }
    }

    [Obfuscation(Exclude = true)]
    internal static DefXml GetSchemaXml(DefXml ruleappXml) {
      if (ruleappXml == null) {
        throw new ArgumentNullException("ruleappXml");
      }
      if (ruleappXml.Type != typeof(RuleApplicationDef)) {
        throw new ArgumentException("Must pass RuleApplicationDef xml to GetSchemaXml() method.");
      }

      var doc = new XmlDocument();
      doc.LoadXml(ruleappXml.Xml);

      // XPath does not match namespaced elements without a prefix, so the schema namespace is
      // bound to one here.
      var nsmgr = new XmlNamespaceManager(doc.NameTable);
      nsmgr.AddNamespace("ixbelix", Constants.Schema.XmlNamespace);

      return new DefXml(doc.CreateNavigator()
        .SelectSingleNode(@"//ixbelix:Entities", nsmgr).OuterXml);

    }

    [Obfuscation(Exclude = true)]
    internal static IEnumerable<EntityDef> GetEntityDefsFromSchemaXml(DefXml schemaXml) {
      if (schemaXml == null) {
        throw new ArgumentNullException("schemaXml");        
      }
      if (schemaXml.Type != typeof(void)) {
        throw new ArgumentException("'schemaXml' parameter is invalid.");
      }

      var doc = new XmlDocument();
      doc.LoadXml(schemaXml.Xml);

      // Name includes any prefix, so the root must be written exactly as Entities.
      if (doc.DocumentElement.Name != "Entities") {
        throw new InvalidOperationException("Invalid ruleapp schema xml.");
      }

      var nsmgr = new XmlNamespaceManager(doc.NameTable);
      nsmgr.AddNamespace("ixbelix", Constants.Schema.XmlNamespace);

      XmlNodeList entityDefs = doc.SelectNodes(
        @"//ixbelix:EntityDef", nsmgr);
      foreach (XmlNode entityDef in entityDefs) {
        yield return ToDef<EntityDef>(new DefXml(entityDef.OuterXml));
      }

    }

    /// <summary>
    /// Returns 0 for a None-shaped wrapper; otherwise it makes sure XML text exists and hashes it,
    /// together with the short type name, through ContentStringCodeGenerator.
    /// </summary>
    public static Int32 ComputeHash(DefXml defXml)
    {
        if (defXml == null)
        {
            throw new ArgumentNullException("defXml");
        }

        bool isXmlNull = String.IsNullOrEmpty(defXml._xml);
        Type type = defXml.Type;

        // Any wrapper with null or empty XML, no bytes and the void type hashes to 0, not only the
        // None instance.
        if (isXmlNull && defXml._ruleApp == null && type == typeof(void))
        {
            // DefXml.None
            return 0;
        }

        if (isXmlNull && defXml._ruleApp != null)
        {
            RuleApplicationDef ruleApp = ZipUtility.Decompress<RuleApplicationDef>(defXml._ruleApp);
            // The decompressed XML is cached on the argument, so Xml, HasSecurityPermissions and
            // ContainsRef see it afterwards.
            defXml._xml = ruleApp.GetXml();
        }

        ContentStringCodeGenerator generator = new ContentStringCodeGenerator(true);
        return generator.GetContentStringCodeFromXml(defXml._xml, defXml.Type.Name);
    }

    public static DefXml FromRuleApp(RuleApplicationDef ruleapp) {
      if (ruleapp == null) {
        throw new ArgumentNullException("ruleapp");
      }
      return new DefXml(ruleapp.GetXml(), typeof (RuleApplicationDef));
    }

    /// <summary>
    /// Stores the runtime type of def, so ToDef later reloads it as that concrete type.
    /// </summary>
    public static DefXml FromDef(RuleRepositoryDefBase def) {
      if (def == null) {
        throw new ArgumentNullException("def");
      }
      return new DefXml(RuleRepositoryDefBase.GetXml(def), def.GetType());
    }

    /// <summary>
    /// Order matters: bytes win first, then None gives null, rule application XML is loaded as is,
    /// and every other type is preprocessed and loaded by its stored type.
    /// </summary>
    public static RuleRepositoryDefBase ToDef(DefXml defXml) {
      if (defXml == null)
      {
          throw new ArgumentNullException("defXml");
      }

      if (defXml._ruleApp != null)
        return ZipUtility.Decompress<RuleApplicationDef>(new MemoryStream(defXml._ruleApp));

      // With bytes already ruled out, this is true for any wrapper whose XML is null or empty.
      if (defXml.Equals(None)) {
        return null;
      }
      if (defXml.Type == typeof(RuleApplicationDef))
        return RuleApplicationDef.LoadXml(defXml.Xml);

      return RuleRepositoryDefBase.LoadFromXml(PreProcessXml(defXml), defXml.Type);
    }

    [Obfuscation(Exclude = true)]
    internal static Def? ToDefInternal(DefXml defXml)
    {
      if (defXml == null)
      {
        throw new ArgumentNullException("defXml");
      }
      if (defXml.Type == typeof(RuleApplicationSchemaDef))
      {
        throw new InvalidOperationException("Cannot extract a Def from schema XML.");
      }

      if (defXml.Equals(None))
      {
        return null;
      }

      if (String.IsNullOrEmpty(defXml._xml) && defXml._ruleApp != null)
      {
        defXml._xml = ZipUtility.Decompress<RuleApplicationDef>(defXml._ruleApp).GetXml();
      }

      var xml = defXml.Xml;
      if (defXml.Type != typeof(RuleApplicationDef))
      {
        xml = PreProcessXml(defXml);
      }

      using (var sr = new StringReader(xml))
      using (var reader = XmlReader.Create(sr))
      {
        // Skips any declaration and whitespace so that GetAttribute reads the root element.
        reader.MoveToContent();
        var guid = new Guid(reader.GetAttribute(Constants.Attributes.Guid));
        int revision = int.Parse(reader.GetAttribute(Constants.Attributes.Revision));
        return Def.Create(guid, revision, defXml.Type);
      }
    }

    /// <summary>
    /// Picks a fixup by definition type and passes it to the general rewrite. For EntityDef, each
    /// FieldDef that has a MappedSourceFieldName child gets xsi:type set to FieldDefInfo. For
    /// AssemblyDef, XmlTypeName, XmlNamespace and XmlElementName elements under ClassInfos are
    /// removed. Other types get only the general steps.
    /// </summary>
    private static string PreProcessXml(DefXml defXml) {
      Type defType = defXml.Type;
      string xml = defXml.Xml;

      Action<XmlDocument> process = null;
      if (defType == typeof (EntityDef)) {
        process = (xmldoc) => {
          var nsmgr = new XmlNamespaceManager(xmldoc.NameTable);
          nsmgr.AddNamespace("ir", Constants.Schema.XmlNamespace);
          nsmgr.AddNamespace("xsi",
                             "http://www.w3.org/2001/XMLSchema-instance");
          foreach (
            XmlNode fielddefNode in
              xmldoc.SelectNodes(
                @"//ir:FieldDef[ir:MappedSourceFieldName]", nsmgr)) {
            // An existing xsi:type is overwritten; otherwise a new attribute in the XML Schema
            // instance namespace is appended.
            var xsiTypeAttr = fielddefNode.Attributes.GetNamedItem("xsi:type");
            if (xsiTypeAttr != null) {
              xsiTypeAttr.Value = "FieldDefInfo";
            }
            else {
              var attr = xmldoc.CreateAttribute("xsi", "type",
                                                "http://www.w3.org/2001/XMLSchema-instance");
              attr.Value = "FieldDefInfo";
              fielddefNode.Attributes.Append(attr);
            }

          }
        };
      }
      else if (defType == typeof(AssemblyDef)) {
        process = (xmldoc) => {
          var nsmgr = new XmlNamespaceManager(xmldoc.NameTable);
          nsmgr.AddNamespace("ir", Constants.Schema.XmlNamespace);
          foreach (XmlNode node in xmldoc.SelectNodes(
                 @"//ir:ClassInfos//ir:XmlTypeName", nsmgr)) {
            node.ParentNode.RemoveChild(node);
          }

          foreach (
                    XmlNode node in
                        xmldoc.SelectNodes(
                          @"//ir:ClassInfos//ir:XmlNamespace",
                          nsmgr)) {
            node.ParentNode.RemoveChild(node);
          }

          foreach (
                    XmlNode node in
                        xmldoc.SelectNodes(
                          @"//ir:ClassInfos//ir:XmlElementName",
                          nsmgr)) {
            node.ParentNode.RemoveChild(node);
          }
        };
      }

      return PreProcessXml(xml, process);
    }

    /// <summary>
    /// Unwraps a Def root, renames the root after its xsi:type, declares the xsi and xs prefixes,
    /// gives each direct child element the schema namespace as xmlns, and then runs process. For
    /// example, a Def root holding an element whose xsi:type is EntityDef comes out as an EntityDef
    /// root carrying the same attributes and children, minus xsi:type.
    /// </summary>
    private static string PreProcessXml(string xml, Action<XmlDocument> process) {
      var xmldoc = new XmlDocument();
      xmldoc.LoadXml(xml);

      // Strip out the 'Def' element.
      if (xmldoc.DocumentElement.Name == "Def") {
        // The recursion returns before process runs, so the fixup is applied once, to the
        // unwrapped document.
        return PreProcessXml(xmldoc.DocumentElement.FirstChild.OuterXml,
          process);
      }

      // Transfer over the xsi:type and remove that attribute from the doc element.
      if (xmldoc.DocumentElement.HasAttribute("xsi:type")) {
        var transferredType =
          xmldoc.DocumentElement.Attributes["xsi:type"].Value;
        // Each Append moves the first attribute off the old root, so the loop ends once none
        // remain; the child loop below moves nodes the same way.
        var newDoc = xmldoc.CreateElement(transferredType);
        while (xmldoc.DocumentElement.HasAttributes) {
          newDoc.Attributes.Append(xmldoc.DocumentElement.Attributes[0]);
        }
        newDoc.RemoveAttribute("xsi:type");
        while (xmldoc.DocumentElement.HasChildNodes) {
          newDoc.AppendChild(xmldoc.DocumentElement.ChildNodes[0]);
        }
        // A document holds only one element, so the old root is removed before the new one is
        // added.
        xmldoc.RemoveChild(xmldoc.DocumentElement);
        xmldoc.AppendChild(newDoc);
      }


      // Add namespaces to document element
      if (!xmldoc.DocumentElement.HasAttribute("xmlns:xsi")) {
        var xsiNsAttr = xmldoc.CreateAttribute("xmlns", "xsi", Constants.Urls.XmlNsAttrNamespace);
        xsiNsAttr.Value = "http://www.w3.org/2001/XMLSchema-instance";
        xmldoc.DocumentElement.Attributes.Append(xsiNsAttr);
      }

      if (!xmldoc.DocumentElement.HasAttribute("xmlns:xs")) {
        var xsNsAttr = xmldoc.CreateAttribute("xmlns", "xs", Constants.Urls.XmlNsAttrNamespace);
        xsNsAttr.Value = "http://www.w3.org/2001/XMLSchema";
        xmldoc.DocumentElement.Attributes.Append(xsNsAttr);
      }

      // Only add the xmlns attribute if it isn't already there.
      foreach (XmlNode childNode in xmldoc.DocumentElement.ChildNodes) {
        if (childNode.NodeType != XmlNodeType.Element) {
          continue;
        }
        var element = childNode as XmlElement;
        // Only direct child elements get the xmlns attribute; deeper descendants are left as they
        // are.
        if (!element.HasAttribute(Constants.Attributes.XmlNs, String.Empty)) {
          var xmlnsAttr = xmldoc.CreateAttribute(Constants.Attributes.XmlNs);
          xmlnsAttr.Value = Constants.Schema.XmlNamespace;
          element.Attributes.Append(xmlnsAttr);
        }
      }

      if (process != null) {
        process(xmldoc);
      }


      // Return the preprocessed xml
      return xmldoc.OuterXml;
    }

    /// <summary>
    /// The as cast yields null rather than throwing when the loaded definition is not a T.
    /// </summary>
    public static T ToDef<T>(DefXml defXml) where T : RuleRepositoryDefBase
    {
        return ToDef(defXml) as T;
    }

    /// <summary>
    /// Untyped XML, as used for schema and entity fragments.
    /// </summary>
    public DefXml(string xml) : this(xml, typeof(void)) {}


    /// <summary>
    /// _xml stays null until ComputeHash or ToDefInternal decompresses the bytes into it.
    /// </summary>
    public DefXml(byte[] ruleApp, Type type)
    {
        this._ruleApp = ruleApp;
        this._typeName = VersionNeutralTypeName.Create(type);
        this._type = DefXmlType.Compressed;
    }

    public DefXml(string xml, Type type) {
      this._xml = xml;
      this._typeName = VersionNeutralTypeName.Create(type);
      this._type = DefXmlType.Original;
    }

    public string Xml {
      get { return _xml; }
    }

    /// <summary>
    /// A plain substring search over the raw XML, so the text can match anywhere. Returns false
    /// while the XML is null or empty, which includes compressed instances not yet decompressed.
    /// </summary>
    public bool HasSecurityPermissions{
      get{ 
        if(string.IsNullOrEmpty(_xml))
          return false;
        else
          return _xml.Contains("SecurityPermissions");
      }
    }

    /// <summary>
    /// Throws on null instead of returning false. The None branch is taken only for the exact None
    /// instance, since == is a reference comparison here. Otherwise equal hashes count as equal,
    /// and hashing may decompress and cache the XML on either side.
    /// </summary>
    public bool Equals(DefXml other) {
      if (other == null) {
        throw new ArgumentNullException("other");
      }
      if (other == None) {
        return String.IsNullOrEmpty(_xml) && _ruleApp == null;
      }
      return ComputeHash(this) == ComputeHash(other);
    }

    /// <summary>
    /// Compares against a hash obtained earlier from ComputeHash.
    /// </summary>
    public bool Equals(int otherHash) {
      return ComputeHash(this) == otherHash;
    }

    /// <summary>
    /// Replaces every occurrence in the XML text, formatted by ServiceUtil.GuidToString; the
    /// _ruleApp bytes are not changed.
    /// </summary>
    public void FixGuidReferences(Guid priorGuid, Guid newGuid) {
      _xml = _xml.Replace(ServiceUtil.GuidToString(priorGuid), ServiceUtil.GuidToString(newGuid));
    }

    /// <summary>
    /// Searches for the Guid in its default ToString format.
    /// </summary>
    public bool ContainsRef(Guid defRef) {
      return _xml.Contains(defRef.ToString());
    }
  }
}
