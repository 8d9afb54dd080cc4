/*
 * Supplies the license XML on Windows. It reads environment variables first, and otherwise the
 * first file that exists among the application base folder, the bin folder, a shared folder under
 * CommonApplicationData and the configured license folder. The candidate paths are static: the
 * static constructor sets them, and OverrideCurrentDomainSingletonForUnitTests can replace them
 * for every instance. GetXmlString records the probed paths and the file it read, and
 * SaveXmlString writes back to that file, or to the shared path when no file was read.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace IxbeLix.Repository.Licensing
{
	internal class LicenseFileProviderWindows : ILicenseFileProvider
	{
		private const string LicenseFileName = "IxbeLixLicense.xml";
		
		private readonly IComputer _computer;
		private readonly IFileSystem _filesystem;
		private readonly ILicenseEnvironmentVariableProvider _environmentVariableProvider;
		private string _foundFilename;

		/// <summary>
		/// These three paths are shared by all instances and are assigned only in SetFilenamePaths.
		/// </summary>
		private static string _baseFilename;
		private static string _binFilename;
		private static string _appDataFilename;

		#region Safe Filename Read - Used for Config Caching

		private readonly List<string> _attemptedFilenames = new List<string>();

		#endregion


		public LicenseFileProviderWindows(IComputer computer, IFileSystem filesystem, ILicenseEnvironmentVariableProvider environmentVariableProvider)
		{
			_computer = computer;
			_filesystem = filesystem;
			_environmentVariableProvider = environmentVariableProvider;
		}

		static LicenseFileProviderWindows()
		{
			SetFilenamePaths(AppDomain.CurrentDomain);
		}

		private void SetFoundFilename(string value)
		{
			_foundFilename = value;
		}

		public string GetFoundFilename()
		{
			return _foundFilename;
		}

		public static string GetBinFilename()
		{
			return _binFilename;
		}

		public static string GetBaseFilename()
		{
			return _baseFilename;
		}

		public static string GetAppDataFilename()
		{
			return _appDataFilename;
		}

		public static string GetLicenseFileName()
		{
			return LicenseFileName;
		}

		/// <summary>
		/// Recomputes all three static paths from the given domain; existing instances use the new
		/// values on their next search or save.
		/// </summary>
		internal static void OverrideCurrentDomainSingletonForUnitTests(AppDomain currentDomain) => SetFilenamePaths(currentDomain);

		/// <summary>
		/// The shared path is under the common application data folder, in IxbeLix\SharedLicenses.
		/// </summary>
		private static void SetFilenamePaths(AppDomain appDomain)
		{
			if (appDomain == null)
			{
				throw new ArgumentNullException(nameof(appDomain));
			}

			_appDataFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IxbeLix", "SharedLicenses", LicenseFileName);

			_baseFilename = Path.Combine(appDomain.BaseDirectory, LicenseFileName);

			// Without a RelativeSearchPath the bin path equals the base path, and
			// GetFilenameIfAvailable then skips the duplicate probe.
			_binFilename = !string.IsNullOrWhiteSpace(appDomain.RelativeSearchPath) ? Path.Combine(appDomain.RelativeSearchPath, LicenseFileName) : _baseFilename;
		}

		#region SafeRead

		public IReadOnlyList<string> AttemptedFilenames => _attemptedFilenames;

		#endregion

		public void SaveXmlString(string xml )
		{
			// The target depends on an earlier GetXmlString on this instance: a file it read is
			// rewritten. If the data came from an environment variable or nothing was found, the
			// shared file is used.
			var updateFile = GetFoundFilename() ?? GetAppDataFilename();

			if (!_filesystem.FileExists(updateFile))
			{
				_filesystem.CreateFile(updateFile);
				// Only a newly created file gets Everyone write access; an existing file keeps its
				// ACL.
				_filesystem.EnsureFileIsWritableByEveryone(updateFile);
			}
			_filesystem.WriteAllText(updateFile, xml);
		}

		public string GetXmlString()
		{
			var foundData = _environmentVariableProvider.GetLicenseXmlFromEnvironmentVariable();
			if (!string.IsNullOrWhiteSpace( foundData ))
			{
				return foundData;
			}
			
			var filename = GetFilenameIfAvailable();
			if (filename != null)
			{
				foundData = _filesystem.ReadAllText(filename);
				SetFoundFilename(filename);
			}
			return foundData;
		}

		/// <summary>
		/// Probes the paths in order and returns the first one that exists, or null. Each probed
		/// path is appended to the attempted list, which is never cleared between calls.
		/// </summary>
		private string GetFilenameIfAvailable()
		{
			_attemptedFilenames.Add( GetBaseFilename() );
			if (_filesystem.FileExists(GetBaseFilename()))
			{
				return GetBaseFilename();
			}

			if (GetBinFilename() != GetBaseFilename())
			{
				_attemptedFilenames.Add( GetBinFilename() );

				if (_filesystem.FileExists(GetBinFilename()))
				{
					return GetBinFilename();
				}
			}

			_attemptedFilenames.Add(GetAppDataFilename());

			if (_filesystem.FileExists(GetAppDataFilename()))
			{
				return GetAppDataFilename();
			}

			var configLicenseFolder = _computer.ConfigFileLicenseFolder;
			// This uses IsNullOrEmpty, where the Linux provider uses IsNullOrWhiteSpace, so a
			// whitespace-only folder is still combined and probed here.
			if (!string.IsNullOrEmpty(configLicenseFolder))
			{
				var configLicenseFileName = Path.Combine(configLicenseFolder, GetLicenseFileName());
				_attemptedFilenames.Add(configLicenseFileName);
				if (_filesystem.FileExists(configLicenseFileName))
				{
					return configLicenseFileName;
				}
			}
			return null;
		}
	}
}
