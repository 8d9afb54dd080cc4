/*
 * Carries caller credentials and an impersonation flag as a message contract whose protection
 * level requires encryption and signing. Identity is the current field and Username its obsolete
 * twin.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Net.Security;

namespace IxbeLix.Repository.Service.Headers
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema", ProtectionLevel = ProtectionLevel.EncryptAndSign)]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [Serializable]
    public class RepositorySecurityHeader
    { 
        [MessageBodyMember]
        [XmlElement(IsNullable = true)]
        [OptionalField]
        public string Identity;

        [MessageBodyMember]
        [XmlElement(IsNullable = true)]
        [Obsolete("Use Identity Instead")]
        public string Username;

        [MessageBodyMember]
        [XmlElement]
        public string Password;

        [MessageBodyMember]
        [XmlElement]
        public bool Impersonate;


        /// <summary>
        /// Leaves every field at its default; serializers use it before filling the fields.
        /// </summary>
        public RepositorySecurityHeader()
        { }

        /// <summary>
        /// Fills both Identity and Username with the same value, so receivers reading either field
        /// see the caller.
        /// </summary>
        public RepositorySecurityHeader(string identity, string password, bool impersonate)
        {
            Identity = identity;
            Username = identity;
            Password = password;
            Impersonate = impersonate;
        }
    }
}
