/*
 * Implements IFileSystem with direct System.IO calls; only CreateFile, HideDirectory and
 * EnsureFileIsWritableByEveryone do more than one step.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace IxbeLix.Repository.Licensing
{
	internal class FileSystem : IFileSystem
	{
		public bool FileExists(string path)
		{
			return File.Exists(path);
		}

		/// <summary>
		/// Creates a missing parent directory first and then writes empty text, which also
		/// truncates a file that already exists.
		/// </summary>
		public void CreateFile(string path)
		{
			var directoryPath = Path.GetDirectoryName(path);
			if (!DirectoryExists(directoryPath))
			{
				CreateDirectory(directoryPath);
			}
			WriteAllText(path, "");
		}

		public string ReadAllText(string path)
		{
			return File.ReadAllText(path);
		}

		public void WriteAllBytes(string path, byte[] bytes)
		{
			File.WriteAllBytes(path, bytes);
		}

		public void WriteAllText(string path, string contents)
		{
			File.WriteAllText(path, contents);
		}

		public void CreateDirectory(string path)
		{
			Directory.CreateDirectory(path);
		}

		public bool DirectoryExists(string path)
		{
			return Directory.Exists(path);
		}
	
		public System.DateTime GetFileCreationTime(string path)
		{
			return System.IO.File.GetCreationTime(path);
		}

		public void HideDirectory(string path)
		{
			// Reads the current attributes and ORs in Hidden, so flags such as ReadOnly or System
			// are kept.
			DirectoryInfo info = new DirectoryInfo(path);
			FileAttributes attributes = info.Attributes;
			attributes |= FileAttributes.Hidden;
			info.Attributes = attributes;
		}

		/// <summary>
		/// Reads the file's ACL, adds an Allow rule that grants Write to the World SID (Everyone),
		/// and writes the ACL back, so the existing rules remain.
		/// </summary>
		public void EnsureFileIsWritableByEveryone(string path)
		{
			var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
			var fileSecurity = System.IO.File.GetAccessControl(path);
			fileSecurity.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.Write, AccessControlType.Allow));
			System.IO.File.SetAccessControl(path, fileSecurity);
		}
	}
}
