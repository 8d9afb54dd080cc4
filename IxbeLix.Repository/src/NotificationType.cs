namespace IxbeLix.Repository
{
	/// <summary>
	/// Notification type.
	/// </summary>
	public enum NotificationType
	{
		/// <summary>
		/// Informational alert.
		/// </summary>
		Informational,

		/// <summary>
		/// Warning alert.
		/// </summary>
		Warning,

		/// <summary>
		/// Error alert.
		/// </summary>
		Error
	}
}
