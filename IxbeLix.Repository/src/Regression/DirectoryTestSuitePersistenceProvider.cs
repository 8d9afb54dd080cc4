/*
 * Stores a test suite as XML files under one root directory, where each item path from the base
 * class is joined to the root and the nested helper does the file work. Reads of missing files
 * return null instead of throwing, writes first create any missing parent directories, and deletes
 * of missing files do nothing. CreateNewTestSuite empties the store by removing the whole root
 * tree, which the next write recreates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using IxbeLix.Common.Exceptions;
using System.Reflection;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
	/// <summary>
	/// Persists a test suite to a directory using individual XML files.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal sealed class DirectoryTestSuitePersistenceProvider : XmlTestSuitePersistenceProvider
	{
		private readonly DirectoryInfo _rootDirectory;
		private String GetFullPath(String relativePath) => Path.Combine(_rootDirectory.FullName, relativePath);

		/// <summary>
		/// Removes the root and everything under it; nothing is recreated here, so the directory
		/// only comes back when a later write creates it.
		/// </summary>
		public override void CreateNewTestSuite() => DirectoryHelper.DeleteDirectory(_rootDirectory);
		public override String StorageLocation => _rootDirectory.FullName;

		[Obfuscation(Exclude = true)]
		internal override XmlDocument ReadItem(String itemPath)
			=> DirectoryHelper.ReadFile(GetFullPath(itemPath));
		[Obfuscation(Exclude = true)]
		internal override DefBase ReadItem(String itemPath, DefBase.DepersistDelegate depersistor)
			=> DirectoryHelper.ReadFile(GetFullPath(itemPath), depersistor);

		[Obfuscation(Exclude = true)]
		internal override DefBase[] ReadFolderContents(String folderPath, DefBase.DepersistDelegate depersistor)
		{
			List<DefBase> folderContents = new List<DefBase>();
			// A missing folder gives an empty array; only files ending in .xml directly in the
			// folder are read, and subfolders are not searched.
			DirectoryInfo dirInfo = new DirectoryInfo(GetFullPath(folderPath));
			if (dirInfo.Exists)
				foreach (FileInfo fileInfo in dirInfo.GetFiles("*.xml"))
					folderContents.Add(DirectoryHelper.ReadFile(fileInfo.FullName, depersistor));

			return folderContents.ToArray();
		}

		[Obfuscation(Exclude = true)]
		internal override void WriteItem(String itemPath, DefBase item)
			=> DirectoryHelper.WriteFile(GetFullPath(itemPath), item);
		[Obfuscation(Exclude = true)]
		internal override void DeleteItem(String itemPath)
			=> DirectoryHelper.DeleteFile(GetFullPath(itemPath));

		#region Constructors
		public DirectoryTestSuitePersistenceProvider(String rootDirectory)
		{
			_rootDirectory = new DirectoryInfo(rootDirectory);
		}
		#endregion
		private static class DirectoryHelper
		{
			/// <summary>
			/// Recurses up to the first ancestor that exists, then creates each level on the way
			/// back down; Create on a directory that already exists does nothing.
			/// </summary>
			private static void EnsureDirectoryExists(String directoryPath)
			{
				DirectoryInfo dirInfo = new DirectoryInfo(directoryPath);
				if (!dirInfo.Exists && dirInfo.Parent != null)
					EnsureDirectoryExists(dirInfo.Parent.FullName);
				dirInfo.Create();
			}

			public static void DeleteFile(string fullPath)
			{
				FileInfo fileInfo = new FileInfo(fullPath);
				if (fileInfo.Exists)
					fileInfo.Delete();
			}
			public static void DeleteDirectory(DirectoryInfo dirInfo)
			{
				if (!dirInfo.Exists)
					return;

				// Files and child directories are removed first because a non-recursive Delete
				// throws on a directory that is not empty.
				foreach (FileInfo file in dirInfo.GetFiles())
					file.Delete();
				foreach (DirectoryInfo childDirInfo in dirInfo.GetDirectories())
					DeleteDirectory(childDirInfo);
				dirInfo.Delete();
			}

			public static XmlDocument ReadFile(String fullPath)
			{
				if (!new FileInfo(fullPath).Exists)
					return null;

				XmlDocument xmlDoc = new XmlDocument();
				using (Stream stream = System.IO.File.OpenRead(fullPath))
					xmlDoc.Load(stream);
				return xmlDoc;
			}

			public static DefBase ReadFile(String fullPath, DefBase.DepersistDelegate depersistor)
			{
				if (!new FileInfo(fullPath).Exists)
					return null;

				// FileShare.Read lets other readers open the file while the depersistor reads it
				// as UTF-8.
				using (Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
					return depersistor(new StreamReader(stream, Encoding.UTF8));
			}

			public static void WriteFile(String fullPath, DefBase item)
			{
				FileInfo fileInfo = new FileInfo(fullPath);
				// A path with no parent directory, such as a drive root, is skipped silently and
				// nothing is written.
				if (fileInfo.Directory == null)
					return;

				EnsureDirectoryExists(fileInfo.Directory.FullName);

				// FileMode.Create truncates an existing file, and FileShare.None blocks any other
				// access while Persist writes.
				using (Stream stream = new FileStream(fileInfo.FullName, FileMode.Create, FileAccess.Write, FileShare.None))
					item.Persist(stream);
			}
		}
	}
}
