namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// A test of an item together with a second value (such as a depth or binding flags).
	/// </summary>
	public delegate bool Predicate<in T1, in T2>(T1 item, T2 arg);
}
