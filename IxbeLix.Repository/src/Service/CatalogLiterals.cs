using System.Reflection;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Literals we want to protect from the obfuscation.
	/// </summary>
	[Obfuscation(ApplyToMembers = true)]
	internal static class CatalogLiterals
	{
		public const string BackupWarning = "Note: Please make a backup of the catalog database before continuing this operation.";
	}
}
