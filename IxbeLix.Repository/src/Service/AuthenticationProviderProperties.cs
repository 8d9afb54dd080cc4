namespace IxbeLix.Repository.Service
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines metadata properties that are specific to one or more implementations of the <see cref="AuthenticationProvider"/> class.
    /// </summary>
    [DataContract(Namespace=Constants.DataContractNamespace)]
    public class AuthenticationProviderProperties : IProviderProperties
    {
        /// <summary>
        /// Backing fields for the data members; the name defaults to empty, not null.
        /// </summary>
        private bool _supportsPasswordSetting;
        private bool _supportsIntergatedSecurity;
        private string _name = "";

        /// <summary>
        /// Creates an empty object to be populated with properties.
        /// </summary>
        public AuthenticationProviderProperties()
            : base() { }

        /// <summary>
        /// Initializes new provider properties instance.
        /// </summary>
        /// <param name="name">Name of the provider, ie SQL Server.</param>
        /// <param name="supportsPasswordSetting">Indicates whether a password can be created using the 'Set Password' operation.</param>
        /// <param name="supportsIntegratedSecurity">Indicates whether the provider supports integrated (Windows) security credentials.</param>
        public AuthenticationProviderProperties(string name, bool supportsPasswordSetting, bool supportsIntegratedSecurity)
        {
            _name = name;
            _supportsPasswordSetting = supportsPasswordSetting;
            _supportsIntergatedSecurity = supportsIntegratedSecurity;
        }

        /// <summary>
        /// Gets or sets a value indicating the provider name such as "SQL Server".
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the provider supports setting a password. If a provider does not support
        /// Set Password operations, this value will be false.
        /// </summary>
        [DataMember]
        public bool SupportsPasswordSetting
        {
            get { return _supportsPasswordSetting; }
            set { _supportsPasswordSetting = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the provider supports integrated (Windows) security credentials or not.
        /// </summary>
        [DataMember]
        public bool SupportIntegratedSecurity
        {
            get { return _supportsIntergatedSecurity; }
            set { _supportsIntergatedSecurity = value; }
        }        
    }
}
