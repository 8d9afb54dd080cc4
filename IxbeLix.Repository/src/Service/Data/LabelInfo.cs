/*
 * Serializable record of a label applied in the repository: who applied it, when, its text and
 * comment, and an internal Id.
 */
namespace IxbeLix.Repository.Service.Data {
  using System;
  using System.Runtime.Serialization;

  [DataContract(Namespace = Constants.Schema.XmlNamespace)]
  public class LabelInfo : IEquatable<LabelInfo> {
    
    [System.Reflection.Obfuscation(Exclude = true)]
    [DataMember]
    internal int Id;

    [DataMember]
    public string Username;

    [DataMember]
    public DateTime Date;

    [DataMember]
    public string Label;

    [DataMember]
    public string Comment;
    
    internal LabelInfo() {
    }

    /// <summary>
    /// Equality depends only on Id; a null argument throws NullReferenceException.
    /// </summary>
    public bool Equals(LabelInfo other) {
      return Id == other.Id;
    }
  }
}
