/*
 * Reports how an upgrade ended through flags and texts, readable by XmlSerializer and
 * DataContractSerializer; the class only holds values and checks no consistency between them.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Xml.Schema;
using System.Runtime.Serialization;


namespace IxbeLix.Repository.Client
{
	[XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
	[DataContract(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
	public sealed class UpgradeInfo
	{
		#region Properties

		[DataMember]
		public bool UpgradeInProgress { get; set; }

		[DataMember]
		public bool UpgradeSuccessful { get; set; }

		[DataMember]
		public bool CorruptionDetected { get; set; }

		[DataMember]
		public string UpgradeMessage { get; set; }

		/// <summary>
		/// Stays null unless set, so readers should not assume text exists.
		/// </summary>
		[DataMember]
		public string CorruptionDetailText { get; set; }

		#endregion Properties
	}
}
