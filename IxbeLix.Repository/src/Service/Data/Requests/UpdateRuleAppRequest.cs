/*
 * Changes one setting of a rule app: whether new defs are shareable, its description or its active
 * flag. Each factory sets AppGuid, the one matching field and the private _updateType, which is
 * serialized in the body so the receiver knows which field applies. UpdateType exposes that
 * choice, and the fields a factory does not set keep their defaults.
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
    public class UpdateRuleAppRequest : IxbeLix.Repository.Service.Requests.RepositoryWebRequest {

        [System.ServiceModel.MessageBodyMemberAttribute]
        public Guid AppGuid = Guid.Empty;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public bool NewDefsAreShareable;

        /// <summary>
        /// Defaults to an empty string, but Create copies the given description as is, null
        /// included.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute]
        public string Description = string.Empty;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public bool IsActive;

        public enum RuleAppUpdateType
        {
            NewDefsShareableFlag = 1,
            Description = 2,
            IsActiveFlag = 3
        }

        /// <summary>
        /// Travels in the message body despite being private. A request made only with the public
        /// constructor carries 0, which is none of the three named update types.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute]
        [System.Reflection.Obfuscation]
        private RuleAppUpdateType _updateType;

        public UpdateRuleAppRequest()
        {
            
        }
        public static UpdateRuleAppRequest CreateForShareableFlag(Guid appGuid, bool newDefsShareable)
        {
            var request = new UpdateRuleAppRequest();
            request.AppGuid = appGuid;
            request.NewDefsAreShareable = newDefsShareable;
            request._updateType = RuleAppUpdateType.NewDefsShareableFlag;
            return request;
        }

        public static UpdateRuleAppRequest CreateForIsActiveFlag(Guid appGuid, bool isActive)
        {
            var request = new UpdateRuleAppRequest();
            request.AppGuid = appGuid;
            request.IsActive = isActive;
            request._updateType = RuleAppUpdateType.IsActiveFlag;
            return request;
        }

        /// <summary>
        /// Sets the Description update type; for example, Create(g, "Pricing") gives AppGuid g,
        /// Description "Pricing", and both flags false.
        /// </summary>
        public static UpdateRuleAppRequest Create(Guid appGuid, string description)
        {
            var request = new UpdateRuleAppRequest();
            request.AppGuid = appGuid;
            request.Description = description;
            request._updateType = RuleAppUpdateType.Description;
            return request;
        }

        public RuleAppUpdateType UpdateType
        {
            get
            {
                return _updateType;
            }
        }
    }
}
