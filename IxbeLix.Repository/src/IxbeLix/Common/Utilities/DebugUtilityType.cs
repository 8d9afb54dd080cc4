namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// The area a debugging utility method serves.
	/// </summary>
	public enum DebugUtilityType
	{
		Service
	}
}
