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
    public class SaveRuleAppRequest : IxbeLix.Repository.Service.Requests.RepositoryWebRequest {

        [System.ServiceModel.MessageBodyMemberAttribute]
        public bool ForceOverwrite;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public RuleAppMetadata Metadata;

        /// <summary>
        /// Neither constructor sets the rule app bytes, so they stay null until the caller assigns
        /// them.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute]
        public byte[] RuleApp;

        /// <summary>
        /// Defaults to Def.None, so a request that never sets an app def sends that value rather
        /// than null.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute]
        public Def AppDef = Def.None;
        
        /// <summary>
        /// Leaves every member at its default: ForceOverwrite false, Metadata and RuleApp null,
        /// AppDef Def.None.
        /// </summary>
        public SaveRuleAppRequest(){}
        
        /// <summary>
        /// Sets three of the four body members; RuleApp is still assigned separately.
        /// </summary>
        internal SaveRuleAppRequest(Def appDef, bool forceOverwrite, RuleAppMetadata metadata) {
            this.AppDef = appDef;
            this.ForceOverwrite = forceOverwrite;
            this.Metadata = metadata;
        }
    }
}
