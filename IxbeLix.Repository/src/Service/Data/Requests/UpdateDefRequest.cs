/*
 * Changes one property of a def: its shareable flag, its deprecated flag or its master rule app.
 * Each factory sets the def GUID, the one matching field and the private _updateType, and leaves
 * the other fields at their defaults. _updateType is serialized in the body, so the receiver can
 * tell which field to read. None of the factories sets AppDef, so it stays Def.None.
 */
using System;
// ReSharper disable CheckNamespace
namespace IxbeLix.Repository.Service.Data.Requests
// ReSharper restore CheckNamespace
{
    // ReSharper disable PartialTypeWithSinglePart
    // ReSharper disable RedundantNameQualifier
    // ReSharper disable RedundantInternalModifier
    // ReSharper disable UnusedMember.Global
    // ReSharper disable RedundantDefaultMemberInitializer


    [System.Xml.Serialization.XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    [System.ServiceModel.MessageContractAttribute(WrapperNamespace="http://www.ixbelix.com/XmlSchema/Schema", IsWrapped=true)]
    public class UpdateDefRequest : IxbeLix.Repository.Service.Requests.RepositoryWebRequest {
        [System.ServiceModel.MessageBodyMemberAttribute]
        public Def AppDef = Def.None;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public Guid DefGuid = Guid.Empty;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public bool Shareable;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public bool Deprecated;

        /// <summary>
        /// Defaults to Guid.Empty, not null; CreateForMasterRuleapp can set null, which is
        /// therefore a different value from the default.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute]
        public Guid? MasterAppGuid = Guid.Empty;
        
        public enum DefUpdateType
        {
            ShareableFlag = 1,
            DeprecatedFlag = 2,
            MasterRuleapp = 3
        }

        /// <summary>
        /// Private but still a message body member, so it travels with the request. A request built
        /// only with the public constructor keeps the enum default 0, which matches no named
        /// member.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute]
        [System.Reflection.Obfuscation]
        private DefUpdateType _updateType;

        public UpdateDefRequest()
        {
            
        }

        /// <summary>
        /// For example, CreateForShareableFlag(g, true) gives DefGuid g, Shareable true, Deprecated
        /// false and UpdateType ShareableFlag.
        /// </summary>
        public static UpdateDefRequest CreateForShareableFlag(Guid defGuid, bool shareable)
        {
            var request = new UpdateDefRequest();
            request.DefGuid = defGuid;
            request.Shareable = shareable;
            request._updateType = DefUpdateType.ShareableFlag;
            return request;
        }

        /// <summary>
        /// MasterAppGuid is copied as given, null included, and UpdateType becomes MasterRuleapp.
        /// </summary>
        public static UpdateDefRequest CreateForMasterRuleapp(Guid defGuid, Guid? masterAppGuid)
        {
            var request = new UpdateDefRequest();
            request.DefGuid = defGuid;
            request.MasterAppGuid = masterAppGuid;
            request._updateType = DefUpdateType.MasterRuleapp;
            return request;
        }

        public static UpdateDefRequest CreateForDeprecatedFlag(Guid defGuid, bool deprecated)
        {
            var request = new UpdateDefRequest();
            request.DefGuid = defGuid;
            request.Deprecated = deprecated;
            request._updateType = DefUpdateType.DeprecatedFlag;
            return request;
        }

        public DefUpdateType UpdateType
        {
            get
            {
                return _updateType;
            }
        }
    }
}
