using System.Xml.Serialization;
using System.ServiceModel;
using System.ComponentModel;

namespace IxbeLix.Repository.Service.Requests
{
	using IxbeLix.Security;

	/// <summary>
	/// The request for adding a new user to the database
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class AddUserRequest : RepositoryWebRequest
	{
		/// <summary>
		/// Username
		/// </summary>
		[MessageBodyMember]
		public string Username;

		/// <summary>
		/// Plain-text password held only in memory; it is never serialized directly.
		/// </summary>
		private string _password;

		/// <summary>
		/// Password
		/// </summary>
		[XmlIgnore]
		public string Password
		{
			get
			{
				return this._password;
			}
			set
			{
				this._password = value;
			}
		}

		/// <summary>
		/// Only the encrypted form goes on the wire: the serializer reads this getter when sending
		/// and calls the setter when receiving, so the plain value is rebuilt on the server side.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[MessageBodyMember]
		public string EncryptedPassword
		{
			get
			{
				// Encryption runs on every read, so each serialization encrypts the current
				// password again.
				return CryptoUtil.Encrypt( _password );
			}
			set
			{
				_password = CryptoUtil.Decrypt( value );
			}
		}

		/// <summary>
		/// Default class constructor.
		/// </summary>
		public AddUserRequest()
		{
		}

		/// <summary>
		/// Class constructor requiring the username and password
		/// </summary>
		public AddUserRequest(string username, string password)
		{
			Username = username;
			// Assigning through Password keeps the single backing field as the source for
			// EncryptedPassword.
			Password = password;
		}
	}
}
