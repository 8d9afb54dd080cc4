/*
 * Defines an endpoint that points at an XML document path. XmlPath doubles as the description and
 * raises a property-changed notification on each set. Like the send-mail server's address, it is
 * validated and compared for differences.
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
public class XmlDocumentPathDef : EndPointDef
{
    private string _xmlPath;

    public XmlDocumentPathDef() { }

    public XmlDocumentPathDef(string endPointName, string xmlPath) : base(endPointName)
    {
        this.XmlPath = xmlPath;
    }

    public override EndPointType EndPointType
    {
        get { return EndPointType.XmlDocument; }
    }

    public override bool SupportsOverrideString
    {
        get { return true; }
    }

    [ModelProperty]
    public string XmlPath
    {
        get 
        {
            // A null backing field becomes empty on read. Readers, the Trim in
            // CheckForValidationErrors and the difference check therefore never see null, even
            // after XmlPath is set to null.
            if (this._xmlPath == null)
                this._xmlPath = string.Empty; 

            return this._xmlPath; 
        }
        set
        {
            this._xmlPath = value;
            // Raised on every set, including when the new value equals the old one.
            OnPropertyChanged("XmlPath");
        }
    }

    [XmlIgnore]
    public override string EndPointDescription
    {
        get { return XmlPath; }
    }

    protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
    {
        bool wasChanged = false;

        XmlDocumentPathDef editedFileSystemPath = (XmlDocumentPathDef) editedDef;
        // Both sides go through the getter, so null and "" compare equal and report no change;
        // letter case still counts as a change.
        if (this.XmlPath != editedFileSystemPath.XmlPath)
        {
            wasChanged = true;
            this.AddStandardChangeMessage(messages, "XML Path", XmlPath, editedFileSystemPath.XmlPath);
        }

        return wasChanged;
    }

    [XmlIgnore]
    public override string AuthoringElementTypeName
    {
        get
        {
            return "XML Document Path";
        }
    }

    internal override void CheckForValidationErrors(List<CompileError> errors)
    {
        base.CheckForValidationErrors(errors);
        // Base errors come first. A whitespace-only path trims to empty and adds one "XmlPath is
        // required." error.
        if (this.XmlPath.Trim() == string.Empty) errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "XmlPath is required."));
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
