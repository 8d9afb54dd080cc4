/*
 * Describes a REST service endpoint: a root URL, an authentication type with its credentials, and
 * certificate settings, each stored as an XML attribute. FindModifiedDifferences compares each
 * setting with an edited copy and adds one change message per differing field. SupportsPlatform
 * limits the platforms on which the endpoint is accepted.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.EndPoints
{
[Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema"), EditorBrowsable(EditorBrowsableState.Never)]
public sealed class RestServiceDef : EndPointDef, IRestServiceDef
{
    [XmlAttribute]
    public string RootUrl { get; set; }

    [XmlAttribute]
    public RestServiceAuthenticationType AuthenticationType { get; set; }

    [XmlAttribute]
    public string Username { get; set; }

    [XmlAttribute]
    public string Password { get; set; }

    [XmlAttribute]
    public string Domain { get; set; }

    [XmlAttribute]
    public string X509Certificate { get; set; }

    [XmlAttribute]
    public string X509CertificatePassword { get; set; }

    [XmlAttribute]
    public bool AllowUntrustedCertificates { get; set; }

    public RestServiceDef() { }

    public RestServiceDef(string name) : base(name) { }

    public override EndPointType EndPointType { get { return EndPointType.RestService; } }

    /// <summary>
    /// The description is just the endpoint name, unlike the mail and XML document endpoints, which
    /// describe themselves by address or path.
    /// </summary>
    public override string EndPointDescription { get { return Name; } }

    public override bool SupportsOverrideString { get { return true; } }

    protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
    {
        // The cast is unchecked, so editedDef must be a RestServiceDef or InvalidCastException is
        // thrown. No check returns early, so one call can add up to eight messages; changing the
        // URL and the username gives two messages and true.
        RestServiceDef editedEndPointDef = (RestServiceDef) editedDef;

        // AllowUntrustedCertificates is compared as well, so changing only that flag reports a
        // difference.
        bool modified = false;

        // String settings compare with ==, which is ordinal and case-sensitive, and null differs
        // from empty. A null RootUrl edited to "" therefore counts as a change.
        if (editedEndPointDef.RootUrl != this.RootUrl)
        {
            this.AddStandardChangeMessage(messages, "root url", this.RootUrl, editedEndPointDef.RootUrl);
            modified = true;
        }

        if (editedEndPointDef.AuthenticationType != this.AuthenticationType)
        {
            // Enum and bool values enter the message as their ToString text, such as the enum
            // member name or "True".
            this.AddStandardChangeMessage(messages, "authentication type", this.AuthenticationType.ToString(), editedEndPointDef.AuthenticationType.ToString());
            modified = true;
        }

        if (editedEndPointDef.Username != this.Username)
        {
            this.AddStandardChangeMessage(messages, "username", this.Username, editedEndPointDef.Username);
            modified = true;
        }

        if (editedEndPointDef.Password != this.Password)
        {
            this.AddStandardChangeMessage(messages, "password", this.Password, editedEndPointDef.Password);
            modified = true;
        }

        if (editedEndPointDef.Domain != this.Domain)
        {
            this.AddStandardChangeMessage(messages, "domain", this.Domain, editedEndPointDef.Domain);
            modified = true;
        }

        if (editedEndPointDef.X509Certificate != this.X509Certificate)
        {
            this.AddStandardChangeMessage(messages, "certificate", this.X509Certificate, editedEndPointDef.X509Certificate);
            modified = true;
        }

        if (editedEndPointDef.X509CertificatePassword != this.X509CertificatePassword)
        {
            this.AddStandardChangeMessage(messages, "certificate password", this.X509CertificatePassword, editedEndPointDef.X509CertificatePassword);
            modified = true;
        }

        if (editedEndPointDef.AllowUntrustedCertificates != this.AllowUntrustedCertificates)
        {
            this.AddStandardChangeMessage(messages, "allow untrusted certificates", this.AllowUntrustedCertificates.ToString(), editedEndPointDef.AllowUntrustedCertificates.ToString());
            modified = true;
        }

        return modified;
    }

    /// <summary>
    /// Only IxbeLix and None are accepted; every other platform is rejected with an error that names
    /// JavaScript as the platform, whichever was asked for.
    /// </summary>
    internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
    {
        if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None)
        {
            error = null;
            return true;
        }
        error = IxbeLix.Repository.Infos.AuthoringErrorMessages.Factory.PlatformNotSupportedEndPoint(this.Name, PlatformValidation.JavaScript.ToString());
        return false;
    }
}
}
