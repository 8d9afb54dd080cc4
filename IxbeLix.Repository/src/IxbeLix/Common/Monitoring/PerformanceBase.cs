using System.Diagnostics;
using System.Globalization;

namespace IxbeLix.Common.Monitoring
{
	/// <summary>
	/// Measures an operation as a series of segments. A segment runs from the creation (or the
	/// end of the previous segment) to the next EndSegment call.
	/// </summary>
	public abstract class PerformanceBase
	{
		private readonly Stopwatch _segmentWatch = Stopwatch.StartNew();
		private long _segmentsTime;

		/// <summary>
		/// The total of all ended segments, in milliseconds.
		/// </summary>
		public virtual long TotalTime
		{
			get { return _segmentsTime; }
		}

		/// <summary>
		/// Ends the current segment and starts the next; returns the length of the ended segment
		/// in milliseconds.
		/// </summary>
		public long EndSegment()
		{
			long elapsed = _segmentWatch.ElapsedMilliseconds;
			_segmentWatch.Restart();
			_segmentsTime += elapsed;
			return elapsed;
		}

		/// <summary>
		/// Clears the measured times and starts a new segment.
		/// </summary>
		public virtual void Clean()
		{
			_segmentsTime = 0;
			_segmentWatch.Restart();
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}: total {1} msecs.", GetType().Name, TotalTime);
		}
	}
}
