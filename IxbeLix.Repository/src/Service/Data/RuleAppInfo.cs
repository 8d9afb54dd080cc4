/*
 * Serializable summary of a rule application for service callers: identity, description and flags,
 * last modification and check-in, current check-out, latest label, and revision counts.
 */
namespace IxbeLix.Repository.Service.Data {
  using System;
  using System.Runtime.Serialization;

  [DataContract(Namespace = Constants.Schema.XmlNamespace)]
  public class RuleAppInfo {

    [DataMember]
    public Guid AppGuid;

    [DataMember]
    public int? LastCheckedInPublicRevision;

    [DataMember]
    public String Name;

    [DataMember]
    public String Description;

    [DataMember]
    public bool NewDefsShareable;

    [DataMember]
    public bool IsDeprecated;

    [DataMember]
    public bool IsActive;

    [DataMember]
    public String LastModifiedBy;

    [DataMember]
    public DateTime LastModified;

    [DataMember]
    public String LastCheckedInBy;

    [DataMember]
    public DateTime? LastCheckedIn;

    [DataMember]
    public String CheckedOutBy;

    [DataMember]
    public DateTime? CheckedOut;

    [DataMember]
    public String LastLabelName;

    [DataMember]
    public int? LastLabelAppRevision;

    [DataMember]
    public int? LastLabelDefPublicRevision;

    [DataMember]
    public int LabelCount;

    [DataMember]
    public int WorkspaceRevisionId;

    [DataMember]
    public Int32 Revisions;

    /// <summary>
    /// Internal, so only this assembly creates instances; the data contract serializer fills the
    /// fields without calling a constructor.
    /// </summary>
    internal RuleAppInfo() {
    }
  }
}
