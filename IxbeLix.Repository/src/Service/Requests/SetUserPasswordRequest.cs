/*
 * Request to set a user's password: Password holds the plain text in memory and is ignored by
 * XmlSerializer, while EncryptedPassword is the body member that goes on the wire.
 */
using System.ComponentModel;
using System.ServiceModel;
using System.Xml.Serialization;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class SetUserPasswordRequest : RepositoryWebRequest
    {
        [MessageBodyMember]
        public Identifier UserId;

        private string _password;

        [XmlIgnore]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [MessageBodyMember]
        public string EncryptedPassword
        {
            // Encrypts on every read, so serializing sends the encrypted form; setting it during
            // deserialization decrypts into the plain field that Password returns.
            get { return CryptoUtil.Encrypt(_password); }
            set { _password = CryptoUtil.Decrypt(value); }
        }

        public SetUserPasswordRequest()
        {

        }

        public SetUserPasswordRequest(Identifier userId, string password)
        {
            UserId = userId;
            Password = password;
        }
    }
}
