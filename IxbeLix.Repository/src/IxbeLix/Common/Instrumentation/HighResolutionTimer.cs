using System;
using System.Diagnostics;

namespace IxbeLix.Common.Instrumentation
{
	/// <summary>
	/// Timer that reads the UTC time once when created and then advances it with a Stopwatch,
	/// so successive readings have the Stopwatch's resolution.
	/// </summary>
	public class HighResolutionTimer : IHighResolutionTimer
	{
		private static readonly HighResolutionTimer s_instance = new HighResolutionTimer();

		private readonly DateTime _startUtc;
		private readonly Stopwatch _stopwatch;

		public HighResolutionTimer()
		{
			_startUtc = DateTime.UtcNow;
			_stopwatch = Stopwatch.StartNew();
		}

		/// <summary>
		/// A timer shared by callers that need no timer of their own.
		/// </summary>
		public static HighResolutionTimer Instance
		{
			get { return s_instance; }
		}

		public DateTime UtcNow
		{
			get { return _startUtc + _stopwatch.Elapsed; }
		}

		public TimeSpan GetDuration(DateTime startUtc)
		{
			return UtcNow - startUtc;
		}
	}
}
