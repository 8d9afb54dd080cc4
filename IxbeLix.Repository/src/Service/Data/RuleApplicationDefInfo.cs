/*
 * Holds the DefInfo entries of a rule application and finds the one that matches a given
 * definition.
 */
namespace IxbeLix.Repository.Service.Data {
    using IxbeLix.Repository;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
  using System.Runtime.Serialization;

    [DataContract(Namespace = Constants.Schema.XmlNamespace)]
    [KnownType(typeof(DefInfo))]
    public class RuleApplicationDefInfo {

      /// <summary>
      /// Not a data member, so after deserialization Guid stays Guid.Empty until it is set
      /// internally.
      /// </summary>
      private Guid _guid;

        [Obfuscation(Exclude = true)]
        [DataMember]
        private List<DefInfo> _defs;

        public Guid Guid
        {
            get { return _guid; }
            [Obfuscation(Exclude = true)]
            internal set
            {
                _guid = value;
            }
        }

        /// <summary>
        /// Copies the sequence into a new list, so later changes to the source do not affect this
        /// object.
        /// </summary>
        internal RuleApplicationDefInfo(IEnumerable<DefInfo> defs) {
          _defs = new List<DefInfo>(defs);
        }

        public IEnumerable<DefInfo> Defs {
          get { return _defs; }
        }

        /// <summary>
        /// Converts def into a Def key through Def.FromDefBase and returns the first DefInfo whose
        /// Key equals it, or null when none matches.
        /// </summary>
        public DefInfo this[RuleRepositoryDefBase def] {
            get {
                if (def == null) {
                  throw new ArgumentNullException("def");
                }
                Def target = Data.Def.FromDefBase(def);
                return _defs.Find(
                  delegate(DefInfo dci) {
                    if (dci.Key.Equals(target))
                        return true;
                    return false;
                  });
            }
        }
    }
}
