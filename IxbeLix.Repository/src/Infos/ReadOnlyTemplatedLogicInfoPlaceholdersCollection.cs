/*
 * Wraps a list of placeholder infos as a read-only collection that also satisfies
 * ITemplatedLogicInfoPlaceholdersCollection.
 */
namespace IxbeLix.Repository.Infos
{
	#region Using Directives

	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Security;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Vocabulary;
		using IxbeLix.Repository.RuleElements;

	using IxbeLix.Runtime.Tracing.Events;
	using IxbeLix.Runtime.Tracing.Frames;
	
	#endregion

	#region ReadOnly Collection
	/// <summary>
	/// Read-only placeholder view handed out through ITemplatedLogicInfo.
	/// </summary>
	internal class ReadOnlyTemplatedLogicInfoPlaceholdersCollection : ReadOnlyInfoCollection<ITemplatedLogicPlaceholderInfo>, ITemplatedLogicInfoPlaceholdersCollection
	{
		/// <summary>
		/// Internal, so instances come from within the assembly, such as the mutable placeholders
		/// collection building its cached view; the list goes straight to the base.
		/// </summary>
		internal ReadOnlyTemplatedLogicInfoPlaceholdersCollection(List<ITemplatedLogicPlaceholderInfo> inner)
			: base(inner)
		{

		}

	}
	#endregion
}
