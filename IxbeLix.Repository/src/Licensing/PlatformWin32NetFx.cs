/*
 * Counts processor cores for .NET Framework builds on Windows. It tries
 * Computer.ProcessorInformation first and queries WMI if that throws. The first successful count
 * is cached and returned on later calls. A Win32 failure is only a warning, while a WMI failure is
 * logged as an error and rethrown.
 */
using System;
using System.Linq;
using System.Management;
using IxbeLix.Common.Logging;
using IxbeLix.Repository.Licensing.Diagnostics;
using IxbeLix.Annotations;
using IxbeLix.Repository.Logging;

namespace IxbeLix.Repository.Licensing
{
	/// <summary>
	/// Platform implementation for Windows-based NetFramework-compatible targets.
	/// </summary>
	internal class PlatformWin32NetFx : IPlatform
	{
		private CoreCountDetails _coreCount;

		private readonly EventHandler<WriteLogEntryEventArgs> _messageLogged;

		public PlatformWin32NetFx(EventHandler<WriteLogEntryEventArgs> messageLogged)
		{
			_messageLogged = messageLogged;
		}

		private void Log(string message, LogLevel logLevel, [CanBeNull] string details = null)
		{
			var log = new EventLogWriter();
			log.MessageLogged += (sender, args) => _messageLogged?.Invoke(this, args);
			log.WriteEntry(message, logLevel, details);
		}

		public ICoreCountDetails GetCoreCount()
		{
			if (_coreCount != null)
			{
				return _coreCount;
			}

			// Priority 1: Win32 API

			try
			{
				var source = CoreCountSource.Win32;
				var coreCount = Computer.ProcessorInformation.GetCoreCount();

				_coreCount = new CoreCountDetails(coreCount, source);

				Log($"Detected {coreCount} cores using {source} method", LogLevel.Info);

				return _coreCount;
			}
			catch (Exception e)
			{
				// Logged as a warning only, so control falls through to the WMI query.
				Log(Strings.CouldNotGetWin32CoreCountWarning, LogLevel.Warn, e.ToString());
			}

			// Priority 2: Last Resort Failsafe: WMI

			try
			{
				var source = CoreCountSource.Wmi;

				var searcher = new ManagementObjectSearcher(Strings.CoreCountWmiQuery);

				// Sums NumberOfCores over every object the query returns. Example: two results
				// with 8 cores each give 16.
				var coreCount = searcher.Get().Cast<ManagementBaseObject>().Sum(item => Convert.ToInt32(item["NumberOfCores"]));

				_coreCount = new CoreCountDetails(coreCount, source);

				Log($"Detected {coreCount} cores using {source} method", LogLevel.Info);
			}
			catch (ManagementException e)
			{
				// Collects the error code, message and source, each followed by a newline, and
				// adds the WMI description when present.
				var details = $"{e.ErrorCode}{Environment.NewLine}{e.Message}{Environment.NewLine}{e.Source}{Environment.NewLine}";

				if (e.ErrorInformation != null)
				{
					details += (e.ErrorInformation["Description"])?.ToString();
				}

				Log(Strings.CouldNotGetWmiCoreCountWarning, LogLevel.Error, details);
				// Nothing is cached, so the next call starts again with Win32.
				throw;
			}
			catch (Exception e)
			{
				Log(Strings.CouldNotGetWmiCoreCountWarning, LogLevel.Error, e.ToString());
				throw;
			}

			return _coreCount;
		}
	}
}
