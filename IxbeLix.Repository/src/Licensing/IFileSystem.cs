/*
 * Puts the file and directory operations licensing needs behind one interface. These are existence
 * checks, reading text, writing text or bytes, creating files and directories, hiding directories,
 * reading creation times and making a file writable by everyone.
 */
using System;
using IxbeLix.Annotations;

namespace IxbeLix.Repository.Licensing
{
	internal interface IFileSystem
	{
		bool FileExists([NotNull] string path);

		[NotNull]
		string ReadAllText([NotNull] string path);

		void WriteAllBytes([NotNull] string path, [NotNull] byte[] bytes);

		void WriteAllText([NotNull] string path, string? contents);

		void CreateDirectory([NotNull] string path);

		bool DirectoryExists([NotNull] string path);

		DateTime GetFileCreationTime([NotNull] string path);

		void HideDirectory([NotNull] string path);

		void EnsureFileIsWritableByEveryone([NotNull] string path);

		void CreateFile(string path);
	}
}
