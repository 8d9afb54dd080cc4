namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Converts an element into an element of another type.
	/// </summary>
	public delegate TOutput ElementConversion<TInput, TOutput>(TInput element);
}
