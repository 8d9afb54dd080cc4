using System;

namespace IxbeLix.Common.Instrumentation
{
	/// <summary>
	/// A clock with a finer resolution than DateTime.UtcNow, for timing and trace timestamps.
	/// </summary>
	public interface IHighResolutionTimer
	{
		/// <summary>
		/// The current UTC time.
		/// </summary>
		DateTime UtcNow { get; }

		/// <summary>
		/// The time elapsed since the given UTC time taken from this timer.
		/// </summary>
		TimeSpan GetDuration(DateTime startUtc);
	}
}
