namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Two values of the same type that belong together, such as a value before and after a
	/// change.
	/// </summary>
	public class Pair<T>
	{
		public Pair(T first, T second)
		{
			First = first;
			Second = second;
		}

		public T First { get; }

		public T Second { get; }
	}
}
