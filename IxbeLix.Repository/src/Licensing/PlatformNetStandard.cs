/*
 * Counts processor cores for .NET Standard builds, with one IPlatform for Windows and one for
 * Linux. Each caches the first successful CoreCountDetails in a field and returns it on later
 * calls. Failures are logged and rethrown without caching, so the next call tries again. The
 * Windows version asks Computer.ProcessorInformation and logs through an EventLogWriter, and it
 * forwards those entries to the handler passed to the constructor. The Linux version parses
 * /proc/cpuinfo, writes to the console and raises the same handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IxbeLix.Annotations;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Logging;
using IxbeLix.Repository.Licensing.Diagnostics;
using IxbeLix.Repository.Logging;

namespace IxbeLix.Repository.Licensing
{
	/// <summary>
	/// Platform implementation for Windows-based .NET Standard-compatible targets.
	/// </summary>
	internal sealed class PlatformWin32NetStandard : IPlatform
	{
		/// <summary>
		/// Null until a count succeeds; after that it is returned as is.
		/// </summary>
		private CoreCountDetails _coreCount;

		private readonly EventHandler<WriteLogEntryEventArgs> _messageLogged;

		public PlatformWin32NetStandard(EventHandler<WriteLogEntryEventArgs> messageLogged)
		{
			_messageLogged = messageLogged;
		}

		private void Log(string message, LogLevel logLevel, [CanBeNull] string details = null)
		{
			var log = new EventLogWriter();
			// A new writer is made per message. The subscription re-raises its entries with this
			// platform as the sender.
			log.MessageLogged += (sender, args) => _messageLogged?.Invoke(this, args);
			log.WriteEntry(message, logLevel, details);
		}

		public ICoreCountDetails GetCoreCount()
		{
			if (_coreCount != null)
			{
				return _coreCount;
			}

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
				Log(Strings.CouldNotGetWin32CoreCountWarning, LogLevel.Error, e.ToString());
				// Nothing is cached on failure, so the next call queries again.
				throw;
			}
		}
	}

	/// <summary>
	/// Platform implementation for Linux-based .NET Standard-compatible targets.
	/// </summary>
	internal sealed class PlatformLinuxNetStandard : IPlatform
	{
		private const string ProcCpuInfoPath = "/proc/cpuinfo";

		private CoreCountDetails _coreCount;
		private readonly EventHandler<WriteLogEntryEventArgs> _messageLogged;

		public PlatformLinuxNetStandard(EventHandler<WriteLogEntryEventArgs> messageLogged)
		{
			_messageLogged = messageLogged;
		}

		private void Log(string message, LogLevel logLevel, [CanBeNull] string details = null)
		{
			// Example: message "X" with details "Y" prints as "X: Y"; whitespace-only details
			// print just "X".
			var output = string.IsNullOrWhiteSpace(details) ? message : $"{message}: {details}";

			// .NET Core doesn't have Event Log so better to log to console so it's visible to k8s logs.
			if (logLevel == LogLevel.Fatal || logLevel == LogLevel.Error)
			{
				Console.Error.WriteLine($"[{logLevel}]: {output}");
			}
			else
			{
				Console.Out.WriteLine($"[{logLevel}]: {output}");
			}

			// The handler receives the message and details separately, without the console
			// formatting.
			_messageLogged?.Invoke(this, new WriteLogEntryEventArgs(this, message, details, logLevel));
		}

		public ICoreCountDetails GetCoreCount()
		{
			if (_coreCount != null)
			{
				return _coreCount;
			}

			try
			{
				if (File.Exists(ProcCpuInfoPath))
				{
					var cpuinfo = File.ReadAllText(ProcCpuInfoPath);

					var highestPhysicalId = -1;
					int totalCores = 0;

					var physicalIdRe = new Regex(@"physical\sid\s+:\s(\d+)");
					var cpuCoresRe = new Regex(@"cpu\scores\s+:\s(\d+)");

					// Processor blocks are separated by blank lines. The split uses
					// Environment.NewLine, which is "\n" on Linux.
					foreach (var processor in cpuinfo.Split(new[] { Environment.NewLine + Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
					{
						var physicalIdMatch = physicalIdRe.Match(processor);
						// Despite its name, highestPhysicalId holds the id of the most recent
						// counted block, so cores are added only when the id changes. Example:
						// blocks with ids 0,0,1,1 and "cpu cores : 4" give 4 + 4 = 8.
						if (physicalIdMatch.Success &&
							Int32.TryParse(physicalIdMatch.Groups[1].Value, out var physicalId) &&
							physicalId != highestPhysicalId)
						{
							var cpuCoresMatch = cpuCoresRe.Match(processor);
							if (cpuCoresMatch.Success && Int32.TryParse(cpuCoresMatch.Groups[1].Value, out var numCores))
							{
								totalCores += numCores;
							}

							highestPhysicalId = physicalId;
						}
					}

					// If no block matches, the count is 0, and that 0 is cached.
					_coreCount = new CoreCountDetails(totalCores, CoreCountSource.LinuxProcCpuInfo);
				}
				else
				{
					Log(Strings.CouldNotGetLinuxProcCpuInfo, LogLevel.Error, $"{ProcCpuInfoPath} not found.");
					// Thrown inside the try block, so the catch below logs the same failure again
					// with the exception text before rethrowing.
					throw new RuleException("Unable to determine core count from /proc/cpuinfo.");
				}
			}
			catch (Exception e)
			{
				Log(Strings.CouldNotGetLinuxProcCpuInfo, LogLevel.Error, e.ToString());
				throw;
			}

			// Reached only after a successful parse.
			Log($"Detected {_coreCount.CoreCount} cores using {_coreCount.CoreCountSource} method", LogLevel.Info);

			return _coreCount;
		}
	}
}
