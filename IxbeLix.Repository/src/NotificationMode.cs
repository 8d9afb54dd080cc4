namespace IxbeLix.Repository
{
	/// <summary>
	/// Single is 0 and so the default.
	/// </summary>
	public enum NotificationMode
	{
		/// <summary>
		/// A single notification allowed.
		/// </summary>
		Single,

		/// <summary>
		/// More than one notification is allowed.
		/// </summary>
		Multiple
	}
}
