/*
 * Supplies the license XML on Linux. It reads environment variables first, and otherwise the first
 * file that exists among the application base, the bin folder, ~/.ixbelix, /etc/ixbelix and the
 * configured license folder. Every probed path is recorded in AttemptedFilenames, and the file
 * actually read is remembered. Saving always writes the home-directory file and creates it,
 * writable by everyone, when it is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace IxbeLix.Repository.Licensing
{
	internal sealed class LicenseFileProviderLinux : ILicenseFileProvider
	{
		private const string LicenseFileName = "IxbeLixLicense.xml";

		private static readonly string MachineEtcFilename;
		private static readonly string AppBaseFilename;
		private static readonly string BinDirFilename;
		private static readonly string HomeDirFilename;

		private readonly IComputer _computer;
		private readonly IFileSystem _filesystem;
		private readonly ILicenseEnvironmentVariableProvider _environmentVariableProvider;
		/// <summary>
		/// This list grows with every search on the instance and is never cleared, so calling
		/// GetXmlString twice lists the same paths twice.
		/// </summary>
		private readonly List<string> _attemptedFilenames = new List<string>();
		private string _foundFilename;

		public LicenseFileProviderLinux(IComputer computer, IFileSystem filesystem, ILicenseEnvironmentVariableProvider environmentVariableProvider)
		{
			_computer = computer;
			_filesystem = filesystem;
			_environmentVariableProvider = environmentVariableProvider;
		}

		/// <summary>
		/// The paths are computed once per process. When RelativeSearchPath is blank, the bin path
		/// equals the base path and the search skips it.
		/// </summary>
		static LicenseFileProviderLinux()
		{
			MachineEtcFilename = Path.Combine("/etc/ixbelix", LicenseFileName);
			HomeDirFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ixbelix", LicenseFileName);
			AppBaseFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LicenseFileName);
			BinDirFilename = string.IsNullOrWhiteSpace(AppDomain.CurrentDomain.RelativeSearchPath)
				? AppBaseFilename
				: Path.Combine(AppDomain.CurrentDomain.RelativeSearchPath, LicenseFileName);
		}

		private string GetFilenameIfAvailable()
		{
			_attemptedFilenames.Add(AppBaseFilename);
			if (_filesystem.FileExists(AppBaseFilename))
			{
				return AppBaseFilename;
			}

			if (BinDirFilename != AppBaseFilename)
			{
				_attemptedFilenames.Add(BinDirFilename);
				if (_filesystem.FileExists(BinDirFilename))
				{
					return BinDirFilename;
				}
			}

			_attemptedFilenames.Add(HomeDirFilename);
			if (_filesystem.FileExists(HomeDirFilename))
			{
				return HomeDirFilename;
			}

			_attemptedFilenames.Add(MachineEtcFilename);
			if (_filesystem.FileExists(MachineEtcFilename))
			{
				return MachineEtcFilename;
			}

			// The folder is read on each search; a blank or whitespace-only value is skipped and
			// not recorded.
			var configLicenseFolder = _computer.ConfigFileLicenseFolder;
			if (!string.IsNullOrWhiteSpace(configLicenseFolder))
			{
				var configLicenseFilename = Path.Combine(configLicenseFolder, LicenseFileName);
				_attemptedFilenames.Add(configLicenseFilename);
				if (_filesystem.FileExists(configLicenseFilename))
				{
					return configLicenseFilename;
				}
			}
			return null;
		}

		public string GetFoundFilename()
		{
			return _foundFilename;
		}

		public IReadOnlyList<string> AttemptedFilenames => _attemptedFilenames;

		public string GetXmlString()
		{
			// An environment variable wins over every file; then no path is probed or recorded and
			// GetFoundFilename stays null.
			var foundData = _environmentVariableProvider.GetLicenseXmlFromEnvironmentVariable();
			if (!string.IsNullOrWhiteSpace(foundData))
			{
				return foundData;
			}

			var filename = GetFilenameIfAvailable();
			if (filename != null)
			{
				foundData = _filesystem.ReadAllText(filename);
				_foundFilename = filename;
			}
			return foundData;
		}

		public void SaveXmlString(string xml)
		{			
			// This ignores the file the license was read from. A newly created file gets its
			// directory and Everyone write access before the XML is written.
			if (!_filesystem.FileExists(HomeDirFilename))
			{
				_filesystem.CreateFile(HomeDirFilename);
				_filesystem.EnsureFileIsWritableByEveryone(HomeDirFilename);
			}
			_filesystem.WriteAllText(HomeDirFilename, xml);
		}
	}
}
