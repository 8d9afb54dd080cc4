namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// An enumeration that defines the context in which a Rule Catalog Controller is being used.
	/// </summary>
	public enum RuleCatalogControllerMode
	{
		/// <summary>
		/// Specifies that the Rule Catalog Controller is being used exclusive from the IxbeLix Catalog Manager tool.
		/// </summary>
		irAuthor = 0,

		/// <summary>
		/// Specifies that the Rule Catalog Controller is being used in the IxbeLix Catalog Manager tool.
		/// </summary>
		CatalogManager = 1	
	}
}
