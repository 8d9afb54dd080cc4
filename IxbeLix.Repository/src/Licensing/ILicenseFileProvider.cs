/*
 * Reads and saves license XML in a file. It reports the filename found, which may be null, and
 * every filename it tried.
 */
using System.Collections.Generic;
using IxbeLix.Annotations;

namespace IxbeLix.Repository.Licensing
{
	internal interface ILicenseFileProvider
	{
		[CanBeNull]
		string GetFoundFilename();

		[NotNull]
		IReadOnlyList<string> AttemptedFilenames { get; }

		[CanBeNull]
		string GetXmlString();

		void SaveXmlString([NotNull] string xml);
	}
}
