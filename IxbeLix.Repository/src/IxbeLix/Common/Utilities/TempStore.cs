using System;
using System.IO;
using System.Threading;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Temporary file locations of IxbeLix. Each category has its own folder below an IxbeLix
	/// folder in the user's temp path; a folder is created on first use.
	/// </summary>
	public static class TempStore
	{
		private const string RootFolderName = "IxbeLix";

		/// <summary>
		/// The kinds of temporary files, each kept in its own folder.
		/// </summary>
		public enum TempFileCategory
		{
			Temporary,
			Compilation,
			RuleLangCompile,
			ExecutionTrace,
			ExternalTrace,
			RestTrace,
			RuleAppDefCapture,
			WsdlProxy,
			/// <summary>
			/// A folder of its own for each thread, so that files written by one thread never
			/// clash with those of another.
			/// </summary>
			ThreadLifetimeScoped
		}

		/// <summary>
		/// The folder for the category, created if it does not exist yet.
		/// </summary>
		public static string GetTempPath(TempFileCategory category)
		{
			string path = Path.Combine(Path.Combine(Path.GetTempPath(), RootFolderName), category.ToString());
			if (category == TempFileCategory.ThreadLifetimeScoped)
				path = Path.Combine(path, Thread.CurrentThread.ManagedThreadId.ToString());
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// The path of a new, empty file with a unique name in the Temporary folder.
		/// </summary>
		public static string GetTempFileName()
		{
			return GetTempFileName(TempFileCategory.Temporary);
		}

		/// <summary>
		/// The path of a new, empty file with a unique name in the folder of the category.
		/// </summary>
		public static string GetTempFileName(TempFileCategory category)
		{
			string path = Path.Combine(GetTempPath(category), Guid.NewGuid().ToString("N") + ".tmp");
			using (new FileStream(path, FileMode.CreateNew, FileAccess.Write))
			{
			}
			return path;
		}
	}
}
