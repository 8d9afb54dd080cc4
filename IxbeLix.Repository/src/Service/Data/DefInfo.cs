using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Service.Data
{
    /// <summary>
    /// Equality, hashing and ordering all go through Key only; the other fields are ignored.
    /// </summary>
    [DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [KnownType(typeof(Def))]
    [KnownType(typeof(VersionNeutralTypeName))]
    public class DefInfo : IEquatable<DefInfo>, IComparable<DefInfo>, IComparable
    {
        /// <summary>
        /// The latest public revision of this def. This may not be the same as
        /// the <see cref="PublicRevision"/> for this instance of DefInfo.
        /// </summary>
        [DataMember]
        public int LatestPublicRevision;

        [DataMember]
        public int PublicRevision;

        [DataMember]
        public Def Key;

        [DataMember]
        public string MasterRuleappName;

        [DataMember]
        public Guid? MasterRuleappGuid;

        [DataMember, Obfuscation]
        internal bool? IsEntityRuleset;

        /// <summary>
        /// Gets whether the def is shareable.
        /// </summary>
        [DataMember]
        public bool IsShareable;

        /// <summary>
        /// Gets the shared name of the def.
        /// </summary>
        [DataMember]
        public string Name;

        /// <summary>
        /// Gets whether the def is deprecated.
        /// </summary>
        [DataMember]
        public bool IsDeprecated;

        /// <summary>
        /// Gets who this def is checked out to.  Or <c>null</c> if this
        /// def is not checked out.
        /// </summary>
        [DataMember]
        public string CheckedOutTo;

        /// <summary>
        /// Gets whether or not this is the checked out revision.
        /// </summary>
        [DataMember]
        public bool IsCheckedOutRevision;

        [DataMember]
        public bool HasOtherAppCheckouts;

        internal DefInfo()
        {
        }

        /// <summary>
        /// Gets whether or not this def is the latest checked in revision of this def.
        /// </summary>
        public bool IsLatestCheckedInRevision
        {
            get
            {
                // A checked-out revision never counts as the latest checked-in one, even if
                // revision numbers match.
                return !IsCheckedOutRevision && PublicRevision == LatestPublicRevision;
            }
        }

        /// <summary>
        /// Gets whether or not this def is the latest revision.
        /// </summary>
        public bool IsLatest
        {
            get
            {
                return IsCheckedOutRevision || IsLatestCheckedInRevision;
            }
        }

        /// <summary>
        /// Gets whether or not not there is a current checkout in progress for this def.
        /// </summary>
        public bool IsCheckOutInProgress
        {
            get
            {
                // Empty string counts the same as null: no checkout in progress.
                return !String.IsNullOrEmpty(CheckedOutTo);
            }
        }

        /// <summary>
        /// Throws NullReferenceException when other is null.
        /// </summary>
        public bool Equals(DefInfo other)
        {
            return Key.Equals(other.Key);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        public int CompareTo(DefInfo other)
        {
            return Key.CompareTo(other.Key);
        }

        /// <summary>
        /// Null sorts after this instance here, the reverse of Def.CompareTo(object).
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            if (!(obj is DefInfo))
            {
                throw new ArgumentException("Argument must be of type DefInfo.");
            }
            DefInfo other = (DefInfo)obj;
            return Key.CompareTo(other.Key);
        }
    }
}
