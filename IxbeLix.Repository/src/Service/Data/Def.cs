/*
 * Identifies one revision of a repository item by guid, internal revision, public revision and a
 * version-neutral type name, as a value type that travels as a data contract and is read-only
 * outside its assembly. Factories build instances from repository defs, rule application schemas
 * or raw numbers, all through the private constructor, while FromXml and ToXml convert to a small
 * fixed XML shape. The UpdateRevisionsIxbeLixApp overloads go the other way, writing revisions
 * from Def values back onto a rule application's schema and items. Equality and ordering compare
 * all four fields, so Defs differing only in public revision are distinct keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Service.Data
{
    [DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [KnownType(typeof(VersionNeutralTypeName))]
    public struct Def : IEquatable<Def>, IComparable<Def>, IComparable
    {
        [DataMember, Obfuscation]
        Guid _guid;
        [DataMember, Obfuscation]
        int _revision;
        [DataMember, Obfuscation]
        int _publicRevision;
        [DataMember, Obfuscation]
        VersionNeutralTypeName _type;

        /// <summary>
        /// Sets the internal and public revision to the same number, so InternalRevision and
        /// Revision agree afterwards.
        /// </summary>
        internal void UpdateRevision(int revision)
        {
            _revision = revision;
            _publicRevision = revision;
        }

        /// <summary>
        /// Marks a revision with no value; None uses it.
        /// </summary>
        [Obfuscation]
        internal const int UnspecifiedRevision = Int32.MinValue;

        [Obfuscation]
        internal const int FirstRevision = 1;

        /// <summary>
        /// Empty value: empty guid, unspecified revision and the void type. Equals checks every
        /// field, so only a Def built the same way equals None.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static readonly Def None = new Def(Guid.Empty, UnspecifiedRevision, false, typeof(void));

        /// <summary>
        /// Expects a root element followed by Guid, Revision and Type children in that order, since
        /// each ReadElementContentAs call consumes the current element and moves on to the next. A
        /// null or empty string throws ArgumentNullException; reordered elements or a non-numeric
        /// revision make the reader throw.
        /// </summary>
        public static Def FromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentNullException("xml");
            }

            var def = new Def();

            using (var sr = new StringReader(xml))
            {
                using (var xr = XmlReader.Create(sr))
                {
                    xr.Read();  // Move to first element.
                    xr.Read();  // Move past first element.
                    def._guid = new Guid(xr.ReadElementContentAsString());
                    def._revision = xr.ReadElementContentAsInt();
                    def._type = VersionNeutralTypeName.Create(xr.ReadElementContentAsString());
                }
            }
            return def;
        }

        /// <summary>
        /// Writes the internal revision, not the public one, the guid through
        /// ServiceUtil.GuidToString and the type name through its ToString.
        /// </summary>
        public static string ToXml(Def def)
        {
            return
                string.Format("<Def><Guid>{0}</Guid><Revision>{1}</Revision><Type>{2}</Type></Def>",
                              ServiceUtil.GuidToString(def._guid), def._revision, def._type);
        }

        /// <summary>
        /// Takes the def's PublicRevision, which the constructor stores in both revision fields; a
        /// null def throws ArgumentNullException.
        /// </summary>
        public static Def FromDefBase(RuleRepositoryDefBase def)
        {
            if (def == null)
            {
                throw new ArgumentNullException("def");
            }

            return new Def(def.Guid, def.PublicRevision, false, def.GetType());
        }

        /// <summary>
        /// Uses the schema guid and schema revision of the rule application and always tags the
        /// type as RuleApplicationSchemaDef.
        /// </summary>
        public static Def FromRuleAppSchema(RuleApplicationDef ruleapp)
        {
            if (ruleapp == null)
            {
                throw new ArgumentNullException("ruleapp");
            }

            return new Def(ruleapp.SchemaGuid, ruleapp.SchemaRevision, false, typeof(RuleApplicationSchemaDef));
        }

        [Obfuscation]
        internal static Def Create(Guid guid, int internalRevision, Type defType)
        {
            return new Def(guid, internalRevision, false, defType);
        }

        /// <summary>
        /// Like Create, but the number passed is a public revision.
        /// </summary>
        [Obfuscation]
        internal static Def CreateFromPublicRevision(Guid guid, int publicRevision, Type defType)
        {
            return new Def(guid, publicRevision, true, defType);
        }

        [Obfuscation]
        internal static Def CreateForRuleApplication(Guid guid, int internalRevision)
        {
            return Create(guid, internalRevision, typeof(RuleApplicationDef));
        }

        [Obfuscation]
        internal static Def CreateForRuleApplicationSchema(Guid guid, int internalRevision)
        {
            return Create(guid, internalRevision, typeof(RuleApplicationSchemaDef));
        }


        /// <summary>
        /// A Def whose guid matches SchemaGuid updates the schema revision; every other Def updates
        /// the item with that guid. With resetPublicRevisions, public revisions return to
        /// FirstRevision (1). Items change as the list is walked, so an unknown guid throws
        /// InvalidOperationException after earlier entries were already written.
        /// </summary>
        public static void UpdateRevisionsIxbeLixApp(RuleApplicationDef ruleapp, List<Def> updatedDefs, bool resetPublicRevisions)
        {
            if (ruleapp == null)
            {
                throw new ArgumentNullException("ruleapp");
            }
            if (updatedDefs == null)
            {
                throw new ArgumentNullException("updatedDefs");
            }

            updatedDefs.ForEach(
              def =>
                  {
                      if (def.Guid == ruleapp.SchemaGuid)
                      {
                          ruleapp.SchemaRevision = def.InternalRevision;
                          if (resetPublicRevisions)
                          {
                              ruleapp.SchemaPublicRevision = FirstRevision;
                          }
                      }
                      else
                      {
                          RuleRepositoryDefBase item = ruleapp.LookupItemReturnNull(def.Guid);
                          if (item == null)
                          {
                              throw new InvalidOperationException(string.Format("Unable to find def with this guid ixbelix application: '{0}'.", ServiceUtil.GuidToString(def.Guid)));
                          }
                          else
                          {
                              item.Revision = def.InternalRevision;
                              if (resetPublicRevisions)
                              {
                                  item.PublicRevision = FirstRevision;
                              }
                          }
                      }
                  });
        }

        /// <summary>
        /// Same matching as the list overload, but each key's internal revision and its dictionary
        /// value, taken as the public revision, are written together. Example: a key with revision
        /// 7 mapped to 3 sets Revision 7 and PublicRevision 3.
        /// </summary>
        public static void UpdateRevisionsIxbeLixApp(RuleApplicationDef ruleapp, Dictionary<Def, int> updatedDefs)
        {
            if (ruleapp == null)
            {
                throw new ArgumentNullException("ruleapp");
            }
            if (updatedDefs == null)
            {
                throw new ArgumentNullException("updatedDefs");
            }

            foreach (Def def in updatedDefs.Keys)
            {
                if (def.Guid == ruleapp.SchemaGuid)
                {
                    ruleapp.SchemaRevision = def.InternalRevision;
                    ruleapp.SchemaPublicRevision = updatedDefs[def];
                }
                else
                {
                    RuleRepositoryDefBase item = ruleapp.LookupItemReturnNull(def.Guid);
                    if (item == null)
                    {
                        throw new InvalidOperationException(string.Format("Unable to find def with this guid ixbelix application: '{0}'.", ServiceUtil.GuidToString(def.Guid)));
                    }
                    else
                    {
                        item.Revision = def.InternalRevision;
                        item.PublicRevision = updatedDefs[def];
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the input order; a null element makes FromDefBase throw ArgumentNullException.
        /// </summary>
        public static List<Def> FromDefList(List<RuleRepositoryDefBase> defs)
        {
            if (defs == null)
            {
                throw new ArgumentNullException("defs");
            }

            List<Def> ret = new List<Def>();
            foreach (RuleRepositoryDefBase def in defs)
            {
                ret.Add(FromDefBase(def));
            }
            return ret;
        }

        /// <summary>
        /// Every factory ends here; a null type throws before any field is set, and the Type is
        /// stored as a VersionNeutralTypeName.
        /// </summary>
        private Def(Guid guid, int revision, bool isPublicRevision, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            _guid = guid;
            if (isPublicRevision)
            {
                _revision = revision;
                _publicRevision = revision;
            }
            else
            {
                _revision = revision;
                _publicRevision = revision;
            }

            _type = VersionNeutralTypeName.Create(type);
        }

        public bool Equals(Def other)
        {
            return _guid == other._guid && _revision == other._revision && _publicRevision == other._publicRevision && _type.Equals(other._type);
        }

        /// <summary>
        /// Returns false for different guids; for the same guid the result is decided by the types,
        /// true when either is or derives from the other.
        /// </summary>
        public bool IsTransformOf(Def other)
        {
            if (_guid == other._guid)
            {
                if (_revision == other._revision ||
                  Math.Abs(_revision - other._revision) > 0)
                {
                    return ReflectionUtils.IsOrIsSubclassOf(other._type.Type, _type.Type) ||
                      ReflectionUtils.IsOrIsSubclassOf(_type.Type, other._type.Type);
                }
            }
            return false;
        }

        /// <summary>
        /// Uses only guid and internal revision, both of which Equals checks, so equal Defs hash
        /// alike. Example: guid hash 100 and revision 3 give 33; revision 0 uses the guid hash
        /// alone to avoid dividing by zero.
        /// </summary>
        public override int GetHashCode()
        {
            if (_revision == 0)
            {
                return _guid.GetHashCode();
            }
            return Convert.ToInt32(_guid.GetHashCode() / _revision);
        }

        public Guid Guid
        {
            get { return _guid; }
        }

        /// <summary>
        /// Shows the internal revision, not the public one.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - Guid = {1} Revision = {2}", DefType.Name, ServiceUtil.GuidToString(_guid), _revision);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int InternalRevision
        {
            get { return _revision; }
        }

        public int Revision
        {
            get { return _publicRevision; }
        }

        public Type DefType
        {
            get { return _type.Type; }
        }

        /// <summary>
        /// A null argument sorts before this Def and a non-Def throws ArgumentException; otherwise
        /// fields compare as guid, internal revision, public revision, type, stopping at the first
        /// difference.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            if (!(obj is Def))
            {
                throw new ArgumentException("Argument must be of type Def.");
            }
            Def other = (Def)obj;

            int ret;

            ret = _guid.CompareTo(other._guid);
            if (ret != 0)
            {
                return ret;
            }

            ret = _revision.CompareTo(other._revision);
            if (ret != 0)
            {
                return ret;
            }

            ret = _publicRevision.CompareTo(other._publicRevision);
            if (ret != 0)
            {
                return ret;
            }

            return _type.CompareTo(other._type);
        }

        /// <summary>
        /// Same order as the object overload, but the guid result is clamped to -1 or 1; later
        /// fields return their CompareTo result unchanged.
        /// </summary>
        public int CompareTo(Def other)
        {
            int ret;

            ret = _guid.CompareTo(other._guid);
            if (ret <= -1)
            {
                return -1;
            }
            if (ret >= 1)
            {
                return 1;
            }

            ret = _revision.CompareTo(other._revision);
            if (ret != 0)
            {
                return (ret);
            }

            ret = _publicRevision.CompareTo(other._publicRevision);
            if (ret != 0)
            {
                return ret;
            }

            return _type.CompareTo(other._type);
        }
    }
}
