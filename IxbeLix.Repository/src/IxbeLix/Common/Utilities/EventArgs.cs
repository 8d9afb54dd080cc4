using System;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Event data that is a single value.
	/// </summary>
	public class EventArgs<T> : EventArgs
	{
		public EventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; }
	}
}
