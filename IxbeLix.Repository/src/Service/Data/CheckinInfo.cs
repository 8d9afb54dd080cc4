using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Service.Data
{
    /// <summary>
    /// Identifies a checkin that was tracked in the repository.
    /// </summary>
    [DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class CheckinInfo
    {
        [DataMember, Obfuscation]
        internal long Id;

        /// <summary>
        /// Gets the username of the user that performed the check in.
        /// </summary>
        [DataMember]
        public string Username;

        /// <summary>
        /// Gets the date that the checkin was performed.
        /// </summary>
        [DataMember]
        public DateTime Date;

        /// <summary>
        /// Gets the comment.
        /// </summary>
        [DataMember]
        public string Comment;

        /// <summary>
        /// Internal constructor means instances come from this assembly or from deserialization.
        /// </summary>
        internal CheckinInfo()
        {
        }
    }
}
