namespace IxbeLix.Repository
{
	/// <summary>
	/// Specifies whether a RuleSessionState variable should be stored as an
	/// Entity field or a in memory object.  The Entity fields are serialized
	/// and de-serialized with the Entity itself, where as the in-memory objects
	/// will not be serialized or de-serialized.
	/// </summary>
	public enum StateLocation
	{
		/// <summary>
		/// The value is stored within one or more fields on the Entity.
		/// </summary>
		EntityState,

		/// <summary>
		/// The value is stored in memory and not serailized with the Entity.
		/// </summary>
		TemporaryState
	}
}
