namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Names shared by the info model.
	/// </summary>
	internal static class Constants
	{
		/// <summary>
		/// Starts the names of the system members the build adds, such as "_parentContainer", so they
		/// stay apart from authored names.
		/// </summary>
		public const string SystemMemberPrefix = "_";
	}
}
