/*
 * Defines the request messages that a client sends to the repository web service. Each class
 * derives from RepositoryWebRequest, and its fields marked MessageBodyMember form the message body
 * inside the shared wrapper namespace. Every class has a public parameterless constructor, which
 * XmlSerializer-style deserialization needs. Parameterized constructors, many of them internal, or
 * static Create factories fill the fields for callers. The lookup requests also carry a private
 * request-type field that only their Create factories set; it tells the receiver which of the
 * optional guid, name, revision or label fields to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Xml.Serialization;
 using System.ComponentModel.DataAnnotations;
using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service.Requests;
namespace IxbeLix.Repository.Service.Data.Requests
{
    /// <summary>
    /// Names the rule application to label and the label text. Both fields start at Def.None and an
    /// empty string rather than being left unassigned, so an instance from the parameterless
    /// constructor already holds those values before any body is read.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ApplyLabelRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Def AppDef = Service.Data.Def.None;

        [MessageBodyMember]
        public string Label = string.Empty;

        public ApplyLabelRequest()
        {
        }

        /// <summary>
        /// Copies both arguments as given, with no checks, so a null label passes through
        /// unchanged.
        /// </summary>
        internal ApplyLabelRequest(Def appDef, string label)
        {
            AppDef = appDef;
            Label = label;
        }
    }

    /// <summary>
    /// Checks in a rule application with its metadata, a comment and a list of definitions.
    /// Metadata and Defs have no initializer, so they stay null unless the constructor or
    /// deserialization assigns them.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace =  "http://www.ixbelix.com/XmlSchema/Schema")]
    public class CheckinRuleAppRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Def AppDef = Def.None;

        [MessageBodyMember]
        public RuleAppMetadata Metadata;

        [MessageBodyMember]
        public string Comment = string.Empty;

        [MessageBodyMember]
        public List<Def> Defs;

        public CheckinRuleAppRequest()
        {
        }

        /// <summary>
        /// Stores the caller's list reference rather than a copy, so changes the caller makes to
        /// that list afterwards also appear in this request.
        /// </summary>
        internal CheckinRuleAppRequest(Def appDef, RuleAppMetadata metadata,
            string comment, List<Def> defs)
        {
            AppDef = appDef;
            Metadata = metadata;
            Comment = comment;
            Defs = defs;
        }
    }

    /// <summary>
    /// Asks to check out a set of definitions belonging to one rule application. The lock kind
    /// defaults to the zero value of CheckoutType unless the constructor or the message body sets
    /// it.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class CheckoutDefsRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Def AppDef = Def.None;

        [MessageBodyMember]
        public List<Def> Defs;

        [MessageBodyMember]
        public string Comment = string.Empty;

        [MessageBodyMember]
        public CheckoutType LockType;

        public CheckoutDefsRequest()
        {
        }

        /// <summary>
        /// The defs list is kept by reference, as in the check-in request, so the caller should not
        /// change it while the request is in use.
        /// </summary>
        internal CheckoutDefsRequest(Def appDef, List<Def> defs, string comment, 
            CheckoutType lockType)
        {
            AppDef = appDef;
            Defs = defs;
            Comment = comment;
            LockType = lockType;
        }
    }

    /// <summary>
    /// Declares no body members of its own, so whatever this message carries comes from
    /// RepositoryWebRequest.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class CloseSessionRequest : RepositoryWebRequest 
	{
        public CloseSessionRequest()
        {
        }
    }

    /// <summary>
    /// Creates a named label with a comment; both strings default to empty rather than null.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class CreateLabelRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public string Label = string.Empty;

        [MessageBodyMember]
        public string Comment = string.Empty;

        public CreateLabelRequest()
        {
        }

        /// <summary>
        /// Assigns label and comment as given, without validation.
        /// </summary>
        internal CreateLabelRequest(string label, string comment)
        {
            Label = label;
            Comment = comment;
        }
    }

    /// <summary>
    /// Creates a rule application identified by AppGuid. By default it checks the application in
    /// (Checkin true) and shares neither new nor existing definitions.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class CreateRuleAppRequest : RepositoryWebRequest
	{
        [MessageBodyMember]
        public Guid AppGuid = Guid.Empty;

        [MessageBodyMember]
        public string Comments = string.Empty;

        [MessageBodyMember]
        public bool NewDefsAreShareable = false;

        [MessageBodyMember]
        public RuleAppMetadata Metadata;

        [MessageBodyMember]
        public bool Checkin = true;

        [MessageBodyMember]
        public bool ShareExistingDefs = false;

        public CreateRuleAppRequest()
        {
        }

        /// <summary>
        /// Every default is overwritten here, including Checkin, so a caller that passes false gets
        /// a creation without check-in.
        /// </summary>
        internal CreateRuleAppRequest(Guid appGuid, string comments,
            bool newDefsAreShareable, RuleAppMetadata metadata, bool checkin, bool shareExistingDefs)
        {
            AppGuid = appGuid;
            Comments = comments;
            NewDefsAreShareable = newDefsAreShareable;
            Metadata = metadata;
            Checkin = checkin;
            ShareExistingDefs = shareExistingDefs;
        }
    }

    /// <summary>
    /// Deletes a rule application, or some of its revisions, identified by guid.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class DeleteRuleAppRequest : RepositoryWebRequest 
	{
        /// <summary>
        /// Members start at 1, so the default value 0 of a RequestType field matches none of these
        /// names.
        /// </summary>
        public enum DeleteRuleAppType
        {
            Latest = 1,
            All = 2,
            PreviousRevisions = 3,
        }

        [MessageBodyMember]
        public Guid AppGuid = Guid.Empty;
        [MessageBodyMember]
        public DeleteRuleAppType RequestType;
        /// <summary>
        /// Only the three-argument constructor assigns this, so the other paths leave it at 0.
        /// </summary>
        [MessageBodyMember]
        public int MaxRevisionToKeep = 0;

        /// <summary>
        /// Copies only the guid out of the Def; RequestType and MaxRevisionToKeep keep their field
        /// defaults.
        /// </summary>
        public static DeleteRuleAppRequest Create(Def def)
        {
            return new DeleteRuleAppRequest() { AppGuid = def.Guid };
        }

        public DeleteRuleAppRequest()
        {
        }

        /// <summary>
        /// Sets guid and delete kind and leaves MaxRevisionToKeep at 0.
        /// </summary>
        public DeleteRuleAppRequest(Guid appGuid, DeleteRuleAppType requestType)
        {
            AppGuid = appGuid;
            RequestType = requestType;
        }

        /// <summary>
        /// The parameter order (guid, count, kind) differs from the field order, so a call such as
        /// (g, 3, PreviousRevisions) sets MaxRevisionToKeep to 3 and the kind to PreviousRevisions.
        /// </summary>
        public DeleteRuleAppRequest(Guid appGuid, int maxRevisionToKeep, DeleteRuleAppType requestType)
        {
            AppGuid = appGuid;
            RequestType = requestType;
            MaxRevisionToKeep = maxRevisionToKeep;
        }
    }

    /// <summary>
    /// Removes the workspace that a given user id holds for a given rule application; both keys
    /// default to Guid.Empty and 0.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class DeleteWorkspaceRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Guid AppGuid = Guid.Empty;
        [MessageBodyMember]
        public int UserId = 0;

        public DeleteWorkspaceRequest()
        {
        }

        public DeleteWorkspaceRequest(Guid appGuid, int userId)
        {
            AppGuid = appGuid;
            UserId = userId;
        }
    }

    /// <summary>
    /// Asks whether a rule application exists, located by guid or by name, optionally narrowed by
    /// revision or label. Each Create overload sets just the fields its case uses and records the
    /// case in the discriminator. For example, Create("Rates", 3) leaves AppGuid at Guid.Empty and
    /// Label null, sets PublicRevision to 3 and marks ByNameAndRevision.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class DoesRuleAppExistRequest : RepositoryWebRequest 
	{
        /// <summary>
        /// Values 1 to 6 pair each locator (guid or name) with no qualifier, a revision or a label.
        /// </summary>
        public enum GetRefType
        {
            ByGuid = 1, 
            ByGuidAndRevision = 2,
            ByGuidAndLabel = 3,
            ByName = 4,
            ByNameAndRevision = 5,
            ByNameAndLabel = 6
        }

        /// <summary>
        /// Although private, this field is a body member, so it travels in the message; outside
        /// code can only read it through RequestType.
        /// </summary>
        [Obfuscation]
        [MessageBodyMember]
        private GetRefType _requestType;

        /// <summary>
        /// Nullable, so an absent revision is told apart from every real int value.
        /// </summary>
        [MessageBodyMember]
        public Nullable<int> PublicRevision;
        [MessageBodyMember]
        public string Label;
        [MessageBodyMember]
        public string RuleappName;
        [MessageBodyMember]
        public Guid AppGuid = Guid.Empty;

        public DoesRuleAppExistRequest()
        {
        }

        /// <summary>
        /// Guid-only lookup: PublicRevision, Label and RuleappName stay null.
        /// </summary>
        public static DoesRuleAppExistRequest Create(Guid appGuid)
        {
            return new DoesRuleAppExistRequest()
                {AppGuid = appGuid, _requestType = GetRefType.ByGuid};
        }

        /// <summary>
        /// The int argument becomes a nullable with a value, while Label stays null.
        /// </summary>
        public static DoesRuleAppExistRequest Create(Guid appGuid, int publicRevision)
        {
            return new DoesRuleAppExistRequest()
                {
                    AppGuid = appGuid,
                    PublicRevision = publicRevision, 
                    _requestType = GetRefType.ByGuidAndRevision
                };
        }

        /// <summary>
        /// Label is stored as passed; a null label is not rejected here.
        /// </summary>
        public static DoesRuleAppExistRequest Create(Guid appGuid, string label)
        {
            return new DoesRuleAppExistRequest()
                {
                    AppGuid = appGuid,
                    Label = label, 
                    _requestType = GetRefType.ByGuidAndLabel
                };
        }

        /// <summary>
        /// Name-only lookup; AppGuid keeps Guid.Empty.
        /// </summary>
        public static DoesRuleAppExistRequest Create(string name)
        {
            return new DoesRuleAppExistRequest()
                {
                    RuleappName = name, 
                    _requestType = GetRefType.ByName
                };
        }

        /// <summary>
        /// Combines the name with a revision; Label stays null.
        /// </summary>
        public static DoesRuleAppExistRequest Create(string name, int publicRevision)
        {
            return new DoesRuleAppExistRequest()
                {
                    RuleappName = name,
                    PublicRevision = publicRevision,
                    _requestType = GetRefType.ByNameAndRevision
                };
        }

        /// <summary>
        /// Combines the name with a label; PublicRevision stays null.
        /// </summary>
        public static DoesRuleAppExistRequest Create(string name, string label)
        {
            return new DoesRuleAppExistRequest()
                {
                    RuleappName = name,
                    Label = label,
                    _requestType = GetRefType.ByNameAndLabel
                };
        }

        /// <summary>
        /// Read-only view of the discriminator that the Create overloads chose.
        /// </summary>
        public GetRefType RequestType
        {
            get { return _requestType; }
        }
    }

    /// <summary>
    /// Declares no body members, so it carries only what the base request holds.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetAllLabelsRequest : RepositoryWebRequest 
	{
        public GetAllLabelsRequest()
        {
        }
    }

    /// <summary>
    /// Declares no body members, so it carries only what the base request holds.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetAllRuleappsRequest : RepositoryWebRequest 
	{
        public GetAllRuleappsRequest()
        {
        }
    }

    /// <summary>
    /// ForAllUsers defaults to false, which limits the query unless the caller opts in.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetCheckedOutDefsRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public bool ForAllUsers = false;

        public GetCheckedOutDefsRequest()
        {
        }

        internal GetCheckedOutDefsRequest(bool forAllUsers)
        {
            ForAllUsers = forAllUsers;
        }
    }

    /// <summary>
    /// Identifies the definition whose check-in history is wanted; it defaults to Guid.Empty.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetCheckinHistoryRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Guid DefGuid = Guid.Empty;

        public GetCheckinHistoryRequest()
        {
        }

        internal GetCheckinHistoryRequest(Guid defGuid)
        {
            DefGuid = defGuid;
        }
    }

    /// <summary>
    /// Carries the definitions to look up; the list is null from the parameterless constructor.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetDefInfosRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public List<Def> Defs;

        public GetDefInfosRequest()
        {
        }

        /// <summary>
        /// Keeps the caller's list reference instead of copying it.
        /// </summary>
        internal GetDefInfosRequest(List<Def> defs)
        {
            Defs = defs;
        }
    }

    /// <summary>
    /// Fetches definitions in one of several ways, chosen by the private discriminator that the
    /// Create overloads set.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetDefRequest : RepositoryWebRequest 
	{
        public enum GetDefType
        {
            Latest = 1, 
            Exact = 2,
            ByExternalRevision = 3,
            ByName = 4,
        }

        /// <summary>
        /// Stays null for Create(Def) and the parameterless constructor; the other factories fill
        /// it.
        /// </summary>
        [MessageBodyMember]
        public List<Guid> DefGuids;

        [Obfuscation]
        [MessageBodyMember]
        private GetDefType _requestType;

        [MessageBodyMember]
        public Def AppDef = Service.Data.Def.None;
        [MessageBodyMember]
        public Def Def = Service.Data.Def.None;
        /// <summary>
        /// The default is int.MinValue; only Create(Guid, int) replaces it, so every other path
        /// sends that value.
        /// </summary>
        [MessageBodyMember]
        public int PublicRevision = -2147483648;
        public GetDefRequest()
        {
        }

        /// <summary>
        /// Exact lookup by a full Def; DefGuids stays null and AppDef stays Def.None.
        /// </summary>
        public static GetDefRequest Create(Def def)
        {
            return new GetDefRequest() {Def = def, _requestType = GetDefType.Exact};
        }

        /// <summary>
        /// new List copies the elements, so later changes to the caller's collection do not reach
        /// the request; a null collection makes the List constructor throw ArgumentNullException.
        /// </summary>
        public static GetDefRequest Create(ICollection<Guid> defGuids)
        {
            return new GetDefRequest()
                {
                    DefGuids = new List<Guid>(defGuids), 
                    _requestType = GetDefType.Latest
                };
        }

        /// <summary>
        /// Same as the Latest overload, but it also names the owning rule application in AppDef.
        /// </summary>
        internal static GetDefRequest Create(ICollection<Guid> defGuids, Def app)
        {
            return new GetDefRequest()
                {
                    DefGuids = new List<Guid>(defGuids),
                    _requestType = GetDefType.Latest,
                    AppDef = app
                };
        }

        /// <summary>
        /// Wraps the single guid in a one-element list, so the receiver reads DefGuids in this case
        /// too, together with PublicRevision.
        /// </summary>
        public static GetDefRequest Create(Guid defGuid, int publicRevision)
        {
            GetDefRequest req = new GetDefRequest();

            req.DefGuids = new List<Guid>(
                new Guid[] {defGuid});
            req.PublicRevision = publicRevision;
            req._requestType = GetDefType.ByExternalRevision;
            return req;
        }

        /// <summary>
        /// Exposes the chosen lookup kind read-only.
        /// </summary>
        public GetDefType RequestType
        {
            get { return _requestType; }
        }
    }

    /// <summary>
    /// Lists definitions carrying one label; the label defaults to empty.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetDefsForLabelRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public string Label = string.Empty;

        public GetDefsForLabelRequest()
        {
        }

        internal GetDefsForLabelRequest(string label)
        {
            Label = label;
        }
    }

    /// <summary>
    /// Lists definitions belonging to one rule application, given as a Def.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetDefsForRuleAppRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Def AppDef = Def.None;

        public GetDefsForRuleAppRequest()
        {
        }

        internal GetDefsForRuleAppRequest(Def appDef)
        {
            AppDef = appDef;
        }
    }

    /// <summary>
    /// Lists definitions tied to a schema Def; unlike most constructors here, its one-argument
    /// constructor is public.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetDefsForSchemaRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Def Schema = Def.None;

        public GetDefsForSchemaRequest()
        {
        }

        public GetDefsForSchemaRequest(Def schema)
        {
            Schema = schema;
        }
    }

    /// <summary>
    /// Lists the labels applied to one definition guid.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetLabelsForDefRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Guid DefGuid = Guid.Empty;

        public GetLabelsForDefRequest()
        {
        }

        internal GetLabelsForDefRequest(Guid defGuid)
        {
            DefGuid = defGuid;
        }
    }

    /// <summary>
    /// Has no parameterized constructor, so callers assign AppDef and AllClientDefs directly;
    /// AllClientDefs stays null until then.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetRefreshedDefsForRuleAppRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Def AppDef = Def.None;

        [MessageBodyMember]
        public List<Def> AllClientDefs;

        public GetRefreshedDefsForRuleAppRequest()
        {
        }
    }

    /// <summary>
    /// Resolves a reference to a rule application by guid or name, optionally qualified by revision
    /// or label, using the same six-case pattern as the existence check.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetRuleAppRefRequest : RepositoryWebRequest 
	{
        public enum GetRefType
        {
            ByGuid = 1,
            ByGuidAndRevision = 2,
            ByGuidAndLabel = 3,
            ByName = 4,
            ByNameAndRevision = 5,
            ByNameAndLabel = 6,
        }

        /// <summary>
        /// A private body member: it is serialized, can be read through RequestType, and is set in
        /// code only by Create.
        /// </summary>
        [Obfuscation]
        [MessageBodyMember]
        private GetRefType _requestType;

        [MessageBodyMember]
        public Guid AppGuid = Guid.Empty;
        [MessageBodyMember]
        public Nullable<int> PublicRevision;
        [MessageBodyMember]
        public string Label;
        [MessageBodyMember]
        public string RuleappName;

        public GetRuleAppRefRequest()
        {
        }

        /// <summary>
        /// Chooses a guid overload from which arguments are present: with no label and no revision
        /// it picks ByGuid; with no label but a revision, ByGuidAndRevision; with any non-null
        /// label, ByGuidAndLabel. In that last case a revision is dropped, so (g, "Prod", 5) yields
        /// PublicRevision null. An empty-string label counts as present.
        /// </summary>
        public static GetRuleAppRefRequest Create(Guid appGuid, string label,
            Nullable<int> publicRevision)
        {
            GetRuleAppRefRequest req;

            if (label == null && !publicRevision.HasValue)
                req = GetRuleAppRefRequest.Create(appGuid);
            else if (label == null)
                req = GetRuleAppRefRequest.Create(appGuid, publicRevision.Value);
            else
                req = GetRuleAppRefRequest.Create(appGuid, label);

            return req;
        }

        /// <summary>
        /// Guid-only reference; every optional field stays null.
        /// </summary>
        public static GetRuleAppRefRequest Create(Guid appGuid)
        {
            return new GetRuleAppRefRequest() { AppGuid = appGuid, 
                _requestType = GetRefType.ByGuid }; 
        }

        /// <summary>
        /// Stores the revision as a nullable with a value.
        /// </summary>
        public static GetRuleAppRefRequest Create(Guid appGuid, int publicRevision)
        {
            return new GetRuleAppRefRequest()
                {
                    AppGuid = appGuid, 
                    PublicRevision = publicRevision, 
                    _requestType = GetRefType.ByGuidAndRevision
                }; 
        }

        /// <summary>
        /// Stores the label as given; PublicRevision stays null.
        /// </summary>
        public static GetRuleAppRefRequest Create(Guid appGuid, string label)
        {
            return new GetRuleAppRefRequest()
                {
                    AppGuid = appGuid, 
                    Label = label, 
                    _requestType = GetRefType.ByGuidAndLabel
                }; 
        }

        /// <summary>
        /// Name-only reference; AppGuid stays Guid.Empty.
        /// </summary>
        public static GetRuleAppRefRequest Create(string name)
        {
            return new GetRuleAppRefRequest()
                {
                    RuleappName = name, 
                    _requestType = GetRefType.ByName
                }; 
        }

        /// <summary>
        /// Name plus revision; Label stays null.
        /// </summary>
        public static GetRuleAppRefRequest Create(string name, int publicRevision)
        {
            return new GetRuleAppRefRequest()
            {
                RuleappName = name,
                PublicRevision = publicRevision,
                _requestType = GetRefType.ByNameAndRevision
            };
        }

        /// <summary>
        /// Name plus label; PublicRevision stays null.
        /// </summary>
        public static GetRuleAppRefRequest Create(string name, string label)
        {
            return new GetRuleAppRefRequest()
            {
                RuleappName = name,
                Label = label,
                _requestType = GetRefType.ByNameAndLabel
            };
        }

        /// <summary>
        /// Read-only access to the reference kind chosen by Create.
        /// </summary>
        public GetRefType RequestType
        {
            get { return _requestType; }
        }
    }

    /// <summary>
    /// Compares the client's copy of a rule application, its schema Def and all client definitions
    /// against the repository. AllUsers widens the scope beyond the caller.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetRuleAppRefreshInfoRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Def AppDef = Def.None;

        [MessageBodyMember]
        public Def AppSchemaDef = Def.None;

        [MessageBodyMember]
        public bool AllUsers;

        [MessageBodyMember]
        public List<Def> AllClientDefs;

        public GetRuleAppRefreshInfoRequest()
        {
        }

        /// <summary>
        /// Assigns all four values as given and keeps the defs list by reference.
        /// </summary>
        internal GetRuleAppRefreshInfoRequest(Def appDef, Def appSchemaDef, 
            bool allUsers, List<Def> allClientDefs)
        {
            AppDef = appDef;
            AppSchemaDef = appSchemaDef;
            AllUsers = allUsers;
            AllClientDefs = allClientDefs;
        }
    }

    /// <summary>
    /// Retrieves a rule application in one of five ways; each Create overload sets exactly one
    /// kind. Unlike the reference request, its string fields default to empty rather than null.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetRuleAppRequest : RepositoryWebRequest 
	{
        public enum GetRuleAppType
        {
            LatestByGuid = 1,
            LatestByName = 2,
            Exact = 3, 
            ByExternalRevision = 4,
            ByLabel = 5,
        }

        [Obfuscation]
        [MessageBodyMember]
        private GetRuleAppType _requestType;

        [MessageBodyMember]
        public Def AppDef = Def.None;
        [MessageBodyMember]
        public Guid AppGuid = Guid.Empty;
        /// <summary>
        /// Defaults to int.MinValue; only the ByExternalRevision factory sets a real value.
        /// </summary>
        [MessageBodyMember]
        public int PublicRevision = -2147483648;
        [MessageBodyMember]
        public string Label = string.Empty;
        [MessageBodyMember]
        public string RuleappName = string.Empty;

        public GetRuleAppRequest()
        {
        }

        /// <summary>
        /// Exact retrieval by the full Def; AppGuid stays Guid.Empty.
        /// </summary>
        public static GetRuleAppRequest Create(Def appDef)
        {
            return new GetRuleAppRequest()
                {AppDef = appDef, _requestType = GetRuleAppType.Exact};
        }

        /// <summary>
        /// Guid plus revision; Label and RuleappName keep their empty-string defaults.
        /// </summary>
        public static GetRuleAppRequest Create(Guid appGuid, int publicRevision)
        {
            return new GetRuleAppRequest()
            {
                AppGuid = appGuid,
                PublicRevision = publicRevision,
                _requestType = GetRuleAppType.ByExternalRevision
            };
        }

        /// <summary>
        /// Guid plus label; PublicRevision keeps int.MinValue.
        /// </summary>
        public static GetRuleAppRequest Create(Guid appGuid, string label)
        {
            return new GetRuleAppRequest()
                {AppGuid = appGuid, Label = label, _requestType = GetRuleAppType.ByLabel};
        }

        /// <summary>
        /// Latest revision by guid only.
        /// </summary>
        public static GetRuleAppRequest Create(Guid appGuid)
        {
            return new GetRuleAppRequest()
                {AppGuid = appGuid, _requestType = GetRuleAppType.LatestByGuid};
        }

        /// <summary>
        /// Latest revision by name only; AppGuid stays Guid.Empty.
        /// </summary>
        public static GetRuleAppRequest Create(string ruleappName)
        {
            return new GetRuleAppRequest()
                {RuleappName = ruleappName, _requestType = GetRuleAppType.LatestByName};
        }

        /// <summary>
        /// Read-only view of the retrieval kind.
        /// </summary>
        public GetRuleAppType RequestType
        {
            get { return _requestType; }
        }
    }

    /// <summary>
    /// Requests the rule application summary; checkouts by other users are left out unless the flag
    /// is true.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetRuleAppSummaryRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public bool IncludeCheckoutsForAllUsers = false;

        public GetRuleAppSummaryRequest()
        {
        }

        internal GetRuleAppSummaryRequest(bool includeCheckoutsForAllUsers)
        {
            IncludeCheckoutsForAllUsers = includeCheckoutsForAllUsers;
        }
    }

    /// <summary>
    /// Asks how a schema Def is shared; Schema defaults to Def.None.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetSchemaSharingInfoRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Def Schema = Def.None;

        public GetSchemaSharingInfoRequest()
        {
        }

        internal GetSchemaSharingInfoRequest(Def schema)
        {
            Schema = schema;
        }
    }

    /// <summary>
    /// Declares no body members; the request's identity alone selects the operation.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetShareableDefsRequest : RepositoryWebRequest 
	{
        public GetShareableDefsRequest()
        {
        }
    }

    /// <summary>
    /// Checks which candidate definitions are stale for a rule application.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetStaleDefsForRuleAppRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Def AppDef = Def.None;

        [MessageBodyMember]
        public RuleAppMetadata Metadata;

        [MessageBodyMember]
        public List<Def> CandidateDefs;

        public GetStaleDefsForRuleAppRequest()
        {
        }

        /// <summary>
        /// Sets AppDef and CandidateDefs only; Metadata is not among the parameters.
        /// </summary>
        internal GetStaleDefsForRuleAppRequest(Def appDef, List<Def> candidateDefs)
        {
            AppDef = appDef;
            CandidateDefs = candidateDefs;
        }
    }

    /// <summary>
    /// Declares no body members of its own.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class GetUpgradeStatusRequest : RepositoryWebRequest 
	{
        public GetUpgradeStatusRequest()
        {
        }
    }

    /// <summary>
    /// Overwrites the rule application that TargetAppGuid names, optionally checking it in with a
    /// comment and metadata.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class OverwriteRuleAppRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Guid TargetAppGuid = Guid.Empty;

        [MessageBodyMember]
        public bool Checkin;

        [MessageBodyMember]
        public string Comment;

        [MessageBodyMember]
        public RuleAppMetadata Metadata;

        public OverwriteRuleAppRequest()
        {
        }

        /// <summary>
        /// Assigns the target, check-in flag, comment and metadata as given; Comment has no
        /// default, so it can stay null.
        /// </summary>
        internal OverwriteRuleAppRequest(Guid targetAppGuid, bool checkin,
            string comment, RuleAppMetadata metadata)
        {
            TargetAppGuid = targetAppGuid;
            Checkin = checkin;
            Comment = comment;
            Metadata = metadata;
        }
    }

    /// <summary>
    /// Promotes a rule application with a description, a comment and metadata; only AppDef has a
    /// non-null default.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class PromoteRuleAppRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Def AppDef = Service.Data.Def.None;

        [MessageBodyMember]
        public string Description;

        [MessageBodyMember]
        public string Comment;

        [MessageBodyMember]
        public RuleAppMetadata Metadata;

        public PromoteRuleAppRequest()
        {
        }

        internal PromoteRuleAppRequest(Def appDef, string description, string comment, 
            RuleAppMetadata metadata)
        {
            AppDef = appDef;
            Description = description;
            Comment = comment;
            Metadata = metadata;
        }
    }

    /// <summary>
    /// Removes a label from a rule application, with an optional revision that defaults to 0.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class RemoveLabelRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public Guid AppDefGuid = Guid.Empty;

        [MessageBodyMember]
        public int Revision = 0;

        [MessageBodyMember]
        public string Label = string.Empty;

        /// <summary>
        /// Chains to the three-argument constructor with revision 0, so it matches an instance
        /// whose revision was never set.
        /// </summary>
        internal RemoveLabelRequest(Guid appDefGuid, string label)
            : this(appDefGuid, 0, label)
        {
        }

        /// <summary>
        /// The parameter order (guid, revision, label) differs from the order in which the fields
        /// are assigned; only the values matter.
        /// </summary>
        internal RemoveLabelRequest(Guid appDefGuid, int revision, string label)
        {
            AppDefGuid = appDefGuid;
            Label = label;
            Revision = revision;
        }

        public RemoveLabelRequest()
        {
        }
    }

    /// <summary>
    /// Renames a label from OldLabel to NewLabel; both default to empty.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class RenameLabelRequest : RepositoryWebRequest 
	{
        [MessageBodyMember]
        public string OldLabel = string.Empty;

        [MessageBodyMember]
        public string NewLabel = string.Empty;

        public RenameLabelRequest()
        {
        }

        /// <summary>
        /// Assigns both names as given; the old and new names may even be equal.
        /// </summary>
        internal RenameLabelRequest(string oldLabel, string newLabel)
        {
            OldLabel = oldLabel;
            NewLabel = newLabel;
        }
    }

    /// <summary>
    /// Declares no body members; the request type alone asks for a catalog repair.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class RepairCatalogRequest : RepositoryWebRequest 
	{
        public RepairCatalogRequest()
        {
        }
    }

    /// <summary>
    /// Declares no body members; the request type alone asks for diagnostics to run.
    /// </summary>
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class RunDiagnosticsRequest : RepositoryWebRequest 
	{
        public RunDiagnosticsRequest()
        {
        }
    }
}
