namespace IxbeLix.Repository.RuleElements
{
    /// <summary>
    /// Chooses a web service endpoint and operation by name.
    /// </summary>
    public interface IExecuteWebServiceOperationActionDef
    {

		/// <summary>
		/// Gets or sets the name of the web service end point.
		/// </summary>
		/// <value>The name of the web service end point.</value>
        string WebServiceEndPointName { get; set; }

		/// <summary>
		/// Gets or sets the name of the operation.
		/// </summary>
		/// <value>The name of the operation.</value>
        string OperationName { get; set; }
    }
}
