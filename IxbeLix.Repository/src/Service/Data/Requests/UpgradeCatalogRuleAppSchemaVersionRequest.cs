// ReSharper disable CheckNamespace
namespace IxbeLix.Repository.Service.Data.Requests
// ReSharper restore CheckNamespace
{
    // ReSharper disable PartialTypeWithSinglePart
    // ReSharper disable RedundantNameQualifier
    // ReSharper disable RedundantInternalModifier
    // ReSharper disable UnusedMember.Global
    // ReSharper disable RedundantDefaultMemberInitializer


    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [System.ServiceModel.MessageContractAttribute(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema", IsWrapped = true)]
    public class UpgradeCatalogRuleAppSchemaVersionRequest : IxbeLix.Repository.Service.Requests.RepositoryWebRequest
    {
        /// <summary>
        /// Carries no body members of its own; only what the base request class provides is sent.
        /// </summary>
        public UpgradeCatalogRuleAppSchemaVersionRequest() { }
    }
}
