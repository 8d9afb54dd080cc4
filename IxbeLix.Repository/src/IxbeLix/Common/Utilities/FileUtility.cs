using System;
using System.IO;
using System.Linq;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// File system helpers.
	/// </summary>
	public static class FileUtility
	{
		/// <summary>
		/// Deletes the file or directory (with its content) if it exists. Returns false instead of
		/// throwing when it cannot be deleted, e.g. because it is in use.
		/// </summary>
		public static bool TryDeleteFileSystemInfo(this FileSystemInfo fileSystemInfo)
		{
			if (fileSystemInfo == null)
				return false;

			try
			{
				fileSystemInfo.Refresh();
				if (!fileSystemInfo.Exists)
					return true;

				var directory = fileSystemInfo as DirectoryInfo;
				if (directory != null)
					directory.Delete(true);
				else
					fileSystemInfo.Delete();
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>
		/// The text with every character that may not appear in a file name replaced by '-' (e.g. "http://host/path/" gives "http---host-path-").
		/// </summary>
		public static string EnsureFileSystemSafePath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return path;

			char[] invalid = Path.GetInvalidFileNameChars();
			return new string(path.Select(c => invalid.Contains(c) ? '-' : c).ToArray());
		}
	}
}
