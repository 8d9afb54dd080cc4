namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// A callback without arguments or result.
	/// </summary>
	public delegate void Handler();
}
