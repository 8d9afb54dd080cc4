using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace IxbeLix.Repository.Service.Requests
{
	/// <summary>
	/// Request to resolve the service user; the password travels only in encrypted form.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class GetServiceUserRequest : RepositoryWebRequest
	{
		/// <summary>
		/// Username
		/// </summary>
		[MessageBodyMember]
		public string Username;

	    /// <summary>
	    /// The password starts as an empty string rather than null, so encryption is never handed
	    /// null when no password has been set.
	    /// </summary>
	    private string _password = "";
			
		/// <summary>
		/// password
		/// </summary>
		[XmlIgnore]
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}

		/// <summary>
		/// This is the serialized form of the password; the getter encrypts and the setter
		/// decrypts, so Password holds plain text only in memory.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[MessageBodyMember]
		public string EncryptedPassword
		{
			get
			{
				return CryptoUtil.Encrypt(_password);
			}
			set
			{
				_password = CryptoUtil.Decrypt(value);
			}
		}

		/// <summary>
		/// Sent in the body alongside the credentials and selects integrated security for the
		/// repository connection.
		/// </summary>
		private bool _useIntegratedSecurity;

		/// <summary>
		/// whether or not to use integrated security for the repository connection
		/// </summary>
		[MessageBodyMember]
		public bool UseIntegratedSecurity
		{
			get
			{
				return _useIntegratedSecurity;
			}
			set
			{
				_useIntegratedSecurity = value;
			}
		}

		/// <summary>
		/// Default class constructor.
		/// </summary>
		public GetServiceUserRequest()
		{
		}
		
		/// <summary>
		/// Class constructor requiring the username and password
		/// </summary>
		public GetServiceUserRequest( string username, string password, bool useIntegratedSecurity )
		{
			Username = username;
			Password = password;
			UseIntegratedSecurity = useIntegratedSecurity;
		}
	}
}
