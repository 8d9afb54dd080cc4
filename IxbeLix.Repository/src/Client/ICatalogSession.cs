namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// An internal interface.  This should not be used directly by the developer.
	/// </summary>
	public interface ICatalogSession
	{
		/// <summary>
		/// This is the controller this session works through. IsLoggedIn reports whether it has
		/// been authenticated.
		/// </summary>
		RuleCatalogController RuleCatalogController { get; }

		bool IsLoggedIn { get; }
	}
}
