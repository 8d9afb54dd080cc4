/*
 * Defines a send-mail server endpoint identified by a server address, which also serves as its
 * description. The address is checked in two places: ValidateProperty for per-property validation
 * and CheckForValidationErrors for build errors. FindModifiedDifferences reports an address
 * change.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.EndPoints
{
[Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
public class SendMailServerDef : EndPointDef
{
    /// <summary>
    /// Starts empty rather than null, so Trim in CheckForValidationErrors works on a freshly
    /// created instance.
    /// </summary>
    private string _serverAddress = string.Empty;

    public SendMailServerDef() { }

    public SendMailServerDef(string endPointName, string serverAddress) : base(endPointName)
    {
        this.ServerAddress = serverAddress;
    }

    public override EndPointType EndPointType
    {
        get { return EndPointType.SendMailServer; }
    }

    protected override string ValidateProperty(string name)
    {
        string errorMessage = null;

        // Only the ServerAddress name is handled here; every other name goes to the base.
        // IsNullOrEmpty lets a whitespace-only address such as "  " pass here, but
        // CheckForValidationErrors trims it and reports an error.
        if (name == "ServerAddress")
        {
            if (string.IsNullOrEmpty(this.ServerAddress))
            {
                errorMessage = "Server address must be specified.";
            }
        }
        else
        {
            errorMessage = base.ValidateProperty(name);
        }

        return errorMessage;
    }

    public override bool SupportsOverrideString
    {
        get { return true; }
    }

    [ModelProperty]
    public string ServerAddress
    {
        get { return this._serverAddress; }
        set { this._serverAddress = value; }
    }

    [XmlIgnore]
    public override string EndPointDescription
    {
        get { return this._serverAddress; }
    }

    protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
    {
        bool wasChanged = false;

        // editedDef must be a SendMailServerDef. Only the address is compared, with ordinal,
        // case-sensitive ==, so "Mail" against "mail" reports a change.
        SendMailServerDef editedSMTPEndPoint = (SendMailServerDef) editedDef;
        if (this.ServerAddress != editedSMTPEndPoint.ServerAddress)
        {
            wasChanged = true;
            AddStandardChangeMessage(messages, "server address", this.ServerAddress, editedSMTPEndPoint.ServerAddress);
        }

        return wasChanged;
    }

    [XmlIgnore]
    public override string AuthoringElementTypeName
    {
        get
        {
            return "Send Mail Server";
        }
    }

    internal override void CheckForValidationErrors(List<CompileError> errors)
    {
        base.CheckForValidationErrors(errors);
        // Base errors are collected first, then at most one address error is appended; "  " trims
        // to empty and adds "ServerAddress is required."
        if (this.ServerAddress.Trim() == string.Empty) errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "ServerAddress is required."));
    }

    /// <summary>
    /// Only IxbeLix and None are accepted; the error always names JavaScript as the unsupported
    /// platform.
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
