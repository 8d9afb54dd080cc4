/*
 * Kinds of endpoint, implicitly numbered; None is 0 and so the default value.
 */
namespace IxbeLix.Repository.EndPoints
{
    public enum EndPointType
    {
        None,
        DatabaseConnection,
        Assembly,
        SendMailServer,
        XmlSchema,
        WebService,
        XmlDocument,
        Workflow,
        RestService,
        SalesforceCrm
    }
}
