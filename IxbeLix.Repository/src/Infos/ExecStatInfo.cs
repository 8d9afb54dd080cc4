using System;
using System.Diagnostics;
using System.Xml;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Running timing statistics for one kind of operation: the number of samples, their total
	/// duration and the longest single sample.
	/// </summary>
	public class ExecStatInfo
	{
		private const string SampleCountName = "sampleCount";
		private const string RunningTotalName = "runningTotal";
		private const string MaxName = "max";

		private readonly object _syncRoot = new object();
		private int _sampleCount;
		private TimeSpan _runningTotal;
		private TimeSpan _max;

		/// <summary>
		/// Gets the number of samples recorded.
		/// </summary>
		public int SampleCount
		{
			get { return _sampleCount; }
		}

		/// <summary>
		/// Gets the total duration of all samples recorded.
		/// </summary>
		public TimeSpan RunningTotal
		{
			get { return _runningTotal; }
		}

		/// <summary>
		/// Gets the longest single sample recorded.
		/// </summary>
		public TimeSpan Max
		{
			get { return _max; }
		}

		/// <summary>
		/// Adds one sample of the given duration.
		/// </summary>
		public void AddSample(TimeSpan duration)
		{
			lock (_syncRoot)
			{
				_sampleCount++;
				_runningTotal += duration;
				if (duration > _max)
					_max = duration;
			}
		}

		/// <summary>
		/// Adds the samples, total and maximum of another statistic to this one.
		/// </summary>
		public void Merge(ExecStatInfo other)
		{
			if (other == null || ReferenceEquals(other, this))
				return;

			int sampleCount;
			TimeSpan runningTotal;
			TimeSpan max;
			lock (other._syncRoot)
			{
				sampleCount = other._sampleCount;
				runningTotal = other._runningTotal;
				max = other._max;
			}

			lock (_syncRoot)
			{
				_sampleCount += sampleCount;
				_runningTotal += runningTotal;
				if (max > _max)
					_max = max;
			}
		}

		/// <summary>
		/// Starts timing; disposing the returned object records the time since then as one sample.
		/// </summary>
		public IDisposable RecordDuration()
		{
			return new DurationRecorder(this);
		}

		private sealed class DurationRecorder : IDisposable
		{
			private readonly ExecStatInfo _stat;
			private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
			private bool _recorded;

			public DurationRecorder(ExecStatInfo stat)
			{
				_stat = stat;
			}

			public void Dispose()
			{
				if (_recorded)
					return;
				_recorded = true;
				_stopwatch.Stop();
				_stat.AddSample(_stopwatch.Elapsed);
			}
		}

		/// <summary>
		/// Runs the action and records its duration as one sample.
		/// </summary>
		public void RecordDuration(Action action)
		{
			RecordDuration(action, null, true);
		}

		/// <summary>
		/// Runs the action and records its duration as one sample here and, when given, in
		/// <paramref name="alsoRecordTo" />. When the action throws, the duration is recorded only
		/// if <paramref name="recordOnException" /> is set; the exception is rethrown either way.
		/// </summary>
		public void RecordDuration(Action action, ExecStatInfo alsoRecordTo, bool recordOnException = true)
		{
			RecordDuration<object>(() =>
			{
				action();
				return null;
			}, alsoRecordTo, recordOnException);
		}

		/// <summary>
		/// Runs the function, records its duration as one sample here and, when given, in
		/// <paramref name="alsoRecordTo" />, and returns the function's result. When the function
		/// throws, the duration is recorded only if <paramref name="recordOnException" /> is set;
		/// the exception is rethrown either way.
		/// </summary>
		public T RecordDuration<T>(Func<T> function, ExecStatInfo alsoRecordTo = null, bool recordOnException = true)
		{
			var stopwatch = Stopwatch.StartNew();
			try
			{
				T result = function();
				stopwatch.Stop();
				Record(stopwatch.Elapsed, alsoRecordTo);
				return result;
			}
			catch
			{
				stopwatch.Stop();
				if (recordOnException)
					Record(stopwatch.Elapsed, alsoRecordTo);
				throw;
			}
		}

		private void Record(TimeSpan duration, ExecStatInfo alsoRecordTo)
		{
			AddSample(duration);
			if (alsoRecordTo != null && !ReferenceEquals(alsoRecordTo, this))
				alsoRecordTo.AddSample(duration);
		}

		/// <summary>
		/// Writes the statistic as attributes of the element the writer is in.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			lock (_syncRoot)
			{
				writer.WriteAttributeString(SampleCountName, XmlConvert.ToString(_sampleCount));
				writer.WriteAttributeString(RunningTotalName, XmlConvert.ToString(_runningTotal));
				writer.WriteAttributeString(MaxName, XmlConvert.ToString(_max));
			}
		}

		/// <summary>
		/// Writes the statistic as an element of the given name and namespace.
		/// </summary>
		public void WriteXml(XmlWriter writer, string localName, string ns)
		{
			writer.WriteStartElement(localName, ns);
			WriteXml(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the statistic from the attributes of the element at the reader's position, which
		/// replace the current values, and moves the reader past that element.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			reader.MoveToContent();
			string sampleCount = reader.GetAttribute(SampleCountName);
			string runningTotal = reader.GetAttribute(RunningTotalName);
			string max = reader.GetAttribute(MaxName);

			lock (_syncRoot)
			{
				_sampleCount = string.IsNullOrEmpty(sampleCount) ? 0 : XmlConvert.ToInt32(sampleCount);
				_runningTotal = string.IsNullOrEmpty(runningTotal) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(runningTotal);
				_max = string.IsNullOrEmpty(max) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(max);
			}

			reader.Skip();
		}
	}
}
