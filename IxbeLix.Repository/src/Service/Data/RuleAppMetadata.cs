/*
 * Bundles what the service keeps about one rule application: its XML, its Def identity, a type
 * map, its schema and the Guids of generated assembly definitions, all built from the same
 * definition by Create. The internal update methods keep these parts in step when a definition is
 * renamed, given a new Guid or has its revisions reset, replacing AppXml with a new DefXml where
 * the XML changes. MapOldToNewGuids records re-guids and is not a data member, so it does not
 * survive serialization.
 */
namespace IxbeLix.Repository.Service.Data {
  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using System.Text;
  using System.Xml;
  using System.IO;
  using IxbeLix.Repository;
  using IxbeLix.Repository.EndPoints;
  using System.Reflection;

  [DataContract(Namespace = Constants.Schema.XmlNamespace)]
  public class RuleAppMetadata {

    /// <summary>
    /// Defaults to None and is set by Create.
    /// </summary>
    [DataMember]
    public DefXml AppXml = DefXml.None;

    [DataMember]
    public Def AppDef = Def.None;

    /// <summary>
    /// Null until the first UpdateGuidReferences call.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal Dictionary<Guid, Guid> MapOldToNewGuids;

    /// <summary>
    /// Guids of AssemblyDefs whose OriginDefIDsSpecified is true.
    /// </summary>
    [DataMember]
    public List<Guid> GeneratedAssemblyDefs = new List<Guid>();

    [DataMember]
    public TypeMap Mapping;

    [DataMember]
    public RuleAppSchema AppSchema;

    [Obfuscation(Exclude = true)]
    public static RuleAppMetadata Create(RuleApplicationDef ruleapp) {
      if (ruleapp == null) {
        throw new ArgumentNullException("ruleapp");
      }

      RuleAppMetadata metadata = new RuleAppMetadata();
      metadata.AppDef = Def.CreateForRuleApplication(ruleapp.Guid,
                                                     ruleapp.Revision);
      metadata.Mapping = TypeMap.Create(ruleapp);
      metadata.AppXml = DefXml.FromRuleApp(ruleapp);
      metadata.AppSchema = RuleAppSchema.Create(ruleapp);

      RuleAppMetadata.AddGeneratedAssemblyDefs(ruleapp, metadata);
      return metadata;
    }

    /// <summary>
    /// Visits every definition; the Contains check keeps each Guid from being listed twice.
    /// </summary>
    private static void AddGeneratedAssemblyDefs(RuleApplicationDef ruleapp, RuleAppMetadata metadata) {
      ruleapp.VisitDefs(delegate(RuleRepositoryDefBase def) {
        if (def is AssemblyDef && (def as AssemblyDef).OriginDefIDsSpecified && 
          !metadata.GeneratedAssemblyDefs.Contains(def.Guid)) {
          metadata.GeneratedAssemblyDefs.Add(def.Guid);
        }
      });
    }

    /// <summary>
    /// Private, so outside deserialization Create is the only way to get an instance.
    /// </summary>
    private RuleAppMetadata() {}

    [Obfuscation(Exclude = true)]
    internal void UpdateDefName(Guid defGuid, string oldName, string newName) {
      Mapping.UpdateName(oldName, newName);

      var xmldoc = new XmlDocument();
      xmldoc.LoadXml(AppXml.Xml);
      var node = xmldoc.SelectNodes(String.Format(@"//*[@Guid='{0}']", ServiceUtil.GuidToString(defGuid)))[0];
      node.Attributes["Name"].Value = newName;
      AppXml = new DefXml(xmldoc.OuterXml, typeof(RuleApplicationDef));
    }

    [Obfuscation(Exclude = true)]
    internal void UpdateGuidReferences(Guid oldGuid, Guid newGuid) {
      if (AppDef.Guid == oldGuid) {
        throw new InvalidOperationException("Cannot re-guid ruleapp.");
      }
      AppSchema.UpdateGuidReferences(oldGuid, newGuid);
      Mapping.UpdateGuidReferences(oldGuid, newGuid);
      AppXml.FixGuidReferences(oldGuid, newGuid);
      if (GeneratedAssemblyDefs.Contains(oldGuid)) {
        GeneratedAssemblyDefs.Remove(oldGuid);
        GeneratedAssemblyDefs.Add(newGuid);
      }
      if (MapOldToNewGuids == null) {
        MapOldToNewGuids = new Dictionary<Guid, Guid>();
      }
      MapOldToNewGuids.Add(oldGuid, newGuid);
    }

    [Obfuscation(Exclude = true)]
    internal void ResetDefRevisions(List<Guid> defGuids) {
      defGuids.ForEach(
          delegate(Guid guid) {
            AppSchema.UpdateRevision(guid, 1);
          });

      // Fragment conformance lets the writer accept XML without requiring a single-root document.
      var writerSettings = new XmlWriterSettings() {
          Encoding = Encoding.Unicode,
          ConformanceLevel = ConformanceLevel.Fragment,
          Indent = true
      };

      // Comments and processing instructions are dropped from the rewritten XML; whitespace is
      // kept.
      var readerSettings = new XmlReaderSettings() {
        IgnoreWhitespace = false,
        IgnoreComments = true,
        IgnoreProcessingInstructions = true,
        ConformanceLevel = ConformanceLevel.Fragment
      };

      using (StringWriter sw = new StringWriter()) {
        using (XmlWriter xw = XmlWriter.Create(sw, writerSettings)) {
          using (StringReader sr = new StringReader(AppXml.Xml)) {
            using (XmlReader r = XmlReader.Create(sr, readerSettings)) {
              while (r.Read()) {
                switch (r.NodeType) {
                    case XmlNodeType.Element:
                      // Elements without a Guid attribute, or whose Guid is not listed, take the
                      // plain copy below.
                      string defGuid = r.GetAttribute(Constants.Attributes.Guid);

                      if (!string.IsNullOrEmpty(defGuid))
                      {
                          // A malformed Guid attribute makes this throw FormatException.
                          Guid guid = new Guid(defGuid);

                          if (defGuids.Contains(guid))
                          {
                              xw.WriteStartElement(r.Prefix, r.LocalName,
                                                  r.NamespaceURI);
                              while (r.MoveToNextAttribute()) {
                                  if (r.Name == Constants.Attributes.Revision) {
                                      xw.WriteAttributeString(Constants.Attributes.Revision, "1");
                                  } else if (r.Name == Constants.Attributes.SchemaRevision && guid == AppDef.Guid) {
                                    xw.WriteAttributeString(Constants.Attributes.SchemaRevision, "1");
                                }
                                else {
                                    xw.WriteAttributeString(r.Prefix, r.LocalName, r.NamespaceURI, r.Value);
                                }
                              }
                              // Returns the reader from its last attribute to the element so that
                              // IsEmptyElement is read from the element. An empty element is
                              // closed at once because no EndElement node follows it.
                              r.MoveToElement();
                              if (r.IsEmptyElement) {
                                  xw.WriteEndElement();
                              }
                              // Skips the plain copy, since this element was already written.
                              break;
                          }
                      }

                      xw.WriteStartElement(r.Prefix, r.LocalName,
                                          r.NamespaceURI);
                      xw.WriteAttributes(r, true);
                      if (r.IsEmptyElement) {
                        xw.WriteEndElement();
                      }
                      break;

                    // Node types without a case here, such as CDATA sections, are not written to
                    // the output.
                    case XmlNodeType.Text:
                    case XmlNodeType.Whitespace:
                      xw.WriteString(r.Value);
                      break;

                    case XmlNodeType.EndElement:
                      xw.WriteEndElement();
                      break;
                }
              }

              xw.Flush();
              // Flush comes first so that buffered output reaches the StringWriter before it is
              // read.
              AppXml = new DefXml(sw.ToString(), typeof(RuleApplicationDef));
            }
          }
        }
      }
    }
  }
}
