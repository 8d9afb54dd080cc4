/*
 * Carries a rule app def, its metadata, a list of stale defs and a saved data session token to the
 * service. The public constructor leaves the token at Int64.MinValue, AppDef at Def.None and the
 * rest null. The internal constructor sets all four.
 */
using System;
using System.Collections.Generic;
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
    public class UpdateStaleDefsRequest : IxbeLix.Repository.Service.Requests.RepositoryWebRequest {

        [System.ServiceModel.MessageBodyMemberAttribute]
        public Def AppDef = Def.None;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public RuleAppMetadata Metadata;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public List<Def> StaleDefs;

        /// <summary>
        /// Stays Int64.MinValue unless the internal constructor supplies a token.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute]
        public long SavedDataSessionToken = Int64.MinValue;

        public UpdateStaleDefsRequest(){}

        /// <summary>
        /// The stale def list is stored by reference and not copied, so changes the caller makes to
        /// it before sending are carried with the request.
        /// </summary>
        internal UpdateStaleDefsRequest(Def appDef, RuleAppMetadata metadata, List<Def> stateDefs, long savedDataSessionToken) {
            this.AppDef = appDef;
            this.Metadata = metadata;
            this.StaleDefs = stateDefs;
            this.SavedDataSessionToken = savedDataSessionToken;
        }
    }
}
