/*
 * Snapshots upgrade progress as a pass counter and a step counter, each with its own maximum, for
 * XML or data-contract serialization.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Xml.Schema;
using System.Runtime.Serialization;


namespace IxbeLix.Repository.Client
{
	[XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    [DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public sealed class UpgradeStatus
	{
		#region Properties

		[DataMember]
        public bool UpgradeInProgress { get; set; }

		[DataMember]
        public int UpgradePassMax { get; set; }

		/// <summary>
		/// Nothing bounds this by UpgradePassMax; all four counters stay zero until set.
		/// </summary>
		[DataMember]
        public int UpgradePass { get; set; }

		[DataMember]
        public int UpgradeStepMax { get; set; }

		[DataMember]
        public int UpgradeStep { get; set; }

		#endregion Properties
	}
}
