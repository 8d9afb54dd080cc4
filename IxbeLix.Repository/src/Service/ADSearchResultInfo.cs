namespace IxbeLix.Repository.Service
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// Contains ADAccount information.
    /// </summary>
    [DataContract(Namespace = Constants.DataContractNamespace)]
    public class ADSearchResultInfo
    {
        /// <summary>
        /// Gets or Sets the Name of the ADAccount.
        /// </summary>
        [DataMember(Name = "Name")]
        public string? Name { get; set; }

        /// <summary>
        /// Gets or Sets the ObjectClass of the ADAccount.
        /// </summary>
        [DataMember(Name = "ObjectClass")]
        public string ObjectClass { get; set; }

        /// <summary>
        /// Gets or Sets the Domain of the ADAccount.
        /// </summary>
        [DataMember(Name = "Domain")]
        public string Domain { get; set; }

        /// <summary>
        /// Gets or Sets the CommonName of the ADAccount.
        /// </summary>
        [DataMember(Name = "CommonName")]
        public string CommonName { get; set; }

        /// <summary>
        /// Gets or Sets the SAMAccountName of the ADAccount.
        /// </summary>
        [DataMember(Name = "SAMAccountName")]
        public string SAMAccountName { get; set; }
    }
}
