/*
 * Abstracts the host machine: the core count with how it was found, machine name, current time,
 * license folder, OS version and time zone offset. It also has an event that raises log messages.
 * ICoreCountDetails pairs the count with its CoreCountSource.
 */
using System;
using IxbeLix.Annotations;
using IxbeLix.Repository.Logging;

namespace IxbeLix.Repository.Licensing
{
	public interface IComputer
	{
		[NotNull]
		ICoreCountDetails GetCoreCount();

		[NotNull]
		string MachineName { get; }
		
		DateTime CurrentDateTime { get; }

		[NotNull]
		string ConfigFileLicenseFolder { get; }

		string OsVersion { get; }

		int TimeZoneOffset { get; }

		event EventHandler<WriteLogEntryEventArgs>? MessageLogged;
	}

	public interface ICoreCountDetails
	{
		int CoreCount { get; }
		CoreCountSource CoreCountSource { get; }
	}
}
