/*
 * Describes a catalog service to a client as a data contract in the schema namespace. It carries
 * the service address and name, authentication and logging settings, schema versions, build
 * versions and any warnings to show before an upgrade. ServerRuleAppSchemaUpgradeRequired is the
 * only computed member and is not a data member, so a receiver recomputes it from the two schema
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Client
{
    [DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public sealed class CatalogInfo
    {
        [DataMember]
        public string Uri { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string AuthenticationProvider { get; set; }

        [DataMember]
        public bool SupportsIntegratedSecurity { get; set; }

        [DataMember]
        public string LoggingLevel { get; set; }

        /// <summary>
        /// Sent as a string rather than a bool, so its text is whatever the sender put there.
        /// </summary>
        [DataMember]
        public string IsRunningUnderSysAcc { get; set; }

        [DataMember]
        public int DbSchemaVersion { get; set; }

        [DataMember]
        public int RuleAppSchemaVersion { get; set; }

        [DataMember]
        public int ServiceRuleAppSchemaVersion { get; set; }

        [DataMember]
        public int DefRevisionRecordsToUpgrade { get; set; }

        [DataMember]
        public string RepositoryAssemblyVersion { get; set; }

        [DataMember]
        public string RepositoryFileVersion { get; set; }

        public bool ServerRuleAppSchemaUpgradeRequired
        {
            get
            {
                // Any difference counts in either direction: 5 against 6 gives true, and so does 6
                // against 5.
                return RuleAppSchemaVersion != ServiceRuleAppSchemaVersion;
            }
        }

        /// <summary>
        /// Maps each string key to a warning kind; the enum below has a single member,
        /// WebServiceUpgrade.
        /// </summary>
        [DataMember]
        public Dictionary<string, PreUpgradeWarningTypes> PreUpgradeWarningMessages { get; set; }

        public enum PreUpgradeWarningTypes
        {
            WebServiceUpgrade,
        }
    }
}
