using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Service.Data
{
    /// <summary>
    /// Identifies a checkout that was tracked in the repository.
    /// </summary>
    [DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [KnownType(typeof(Def))]
    [KnownType(typeof(DefInfo))]
    public class CheckoutInfo
    {
        [DataMember, Obfuscation]
        internal long Id;

        /// <summary>
        /// Gets the username of the user that performed the checkout.
        /// </summary>
        [DataMember]
        public string Username;

        /// <summary>
        /// Gets the date that the checkout was performed.
        /// </summary>
        [DataMember]
        public DateTime Date;

        /// <summary>
        /// Gets the comment.
        /// </summary>
        [DataMember]
        public string Comment;

        /// <summary>
        /// The rule application that was checked out in this checkout.
        /// </summary>
        [DataMember]
        public Def RuleApp;

        /// <summary>
        /// The defs that were checked out in as part of this checkout.
        /// </summary>
        [DataMember]
        public List<DefInfo> Defs;

        /// <summary>
        /// Defs starts empty so callers can add without a null check.
        /// </summary>
        internal CheckoutInfo()
        {
            Defs = new List<DefInfo>();
        }

        /// <summary>
        /// Collects the defs of every checkout for one rule application, keyed by def guid. A guid
        /// appearing twice throws from Dictionary.Add; a null RuleApp is not checked.
        /// </summary>
        public static IDictionary<Guid, DefInfo> GetDefMap(IEnumerable<CheckoutInfo> checkouts, Guid appGuid)
        {
            var map = new Dictionary<Guid, DefInfo>();
            foreach (var co in checkouts)
            {
                if (co.RuleApp.Guid == appGuid)
                {
                    foreach (var defInfo in co.Defs)
                    {
                        map.Add(defInfo.Key.Guid, defInfo);
                    }
                }
            }

            return map;
        }
    }
}
