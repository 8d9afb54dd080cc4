using System;
using System.Reflection;

namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// This class defines the arguments that are available to a DefinitionReGuidHandler.
	/// </summary>
	[Obfuscation()]
	internal class DefReGuidEventArgs : EventArgs
	{
		/// <summary>
		/// This constructor sets the old and new guid.
		/// </summary>
		public DefReGuidEventArgs(Guid oldGuid, Guid newGuid)
		{
			// Both identifiers are fixed at construction and exposed read-only, so every handler
			// sees the same pair for one identifier change.
			OldGuid = oldGuid;
			NewGuid = newGuid;
		}

		/// <summary>
		/// This property gets the old guid
		/// </summary>
		public Guid OldGuid { get; }

		/// <summary>
		/// This property gets the new guid
		/// </summary>
		public Guid NewGuid { get; }
	}
}
