/*
 * Read-only serializable reference to a rule application: its Guid, public revision, name, active
 * flag and labels, built through the internal Create factory.
 */
namespace IxbeLix.Repository.Service.Data {
  using System;
  using System.Collections.Generic;
  using System.Reflection;
  using System.Runtime.Serialization;

  [DataContract(Namespace = Constants.Schema.XmlNamespace)]
  public class RuleAppRef {

    [Obfuscation(Exclude=true)]
    [DataMember]
    private Guid _guid;
    [Obfuscation(Exclude=true)]
    [DataMember]
    private int _publicRevision;
    [Obfuscation(Exclude=true)]
    [DataMember]
    private string _name;
    [Obfuscation(Exclude=true)]
    [DataMember]
    private bool _isActive;
    [Obfuscation(Exclude=true)]
    [DataMember]
    private IList<string> _labels;

    [Obfuscation(Exclude = true)]
    internal static RuleAppRef Create(Guid guid, int publicRevision, string name, bool isActive, IList<string> labels){
      if (string.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      return new RuleAppRef() { 
        _guid = guid,
        _publicRevision = publicRevision,
        _name = name,
        _isActive = isActive,
        _labels = labels
      };
    }

    public Guid Guid {
      get { return _guid; }
    }

    public int PublicRevision {
      get { return _publicRevision; }
    }

    public string Name {
      get { return _name; }
    }

    public bool IsActive {
      get { return _isActive; }
    }

    public IList<string> Labels{
      get { return _labels; }
    }

    /// <summary>
    /// Private, so outside deserialization instances come only from Create.
    /// </summary>
    private RuleAppRef() { }
  }
}
