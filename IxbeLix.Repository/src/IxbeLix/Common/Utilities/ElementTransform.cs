namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Turns an element into another element of the same type, e.g. text into escaped text.
	/// </summary>
	public delegate T ElementTransform<T>(T element);
}
