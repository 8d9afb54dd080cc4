/*
 * Declares the engine's view of a collection of members: its element, its count, a modification
 * id, and access by one-based index.
 */
using System.Collections.Generic;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State
{
	internal interface IEngineCollection<TMember>
	{
		CollectionElement GetElement();

		int Count { get; }
		int ModificationId { get; }

		/// <summary>
		/// Started: 
		///		Collection Add/Remove
		///		Set member value 
		/// Completed:
		///		Get member value
		///		
		/// </summary>
		void EnsureMembersUpTo(int oneBasedMemberIndex, DependencyScope scope, long frameId, IValueStack valueStack);
		/// <summary>
		/// Indexing starts at 1, so the first member is GetMember(1).
		/// </summary>
		TMember GetMember(int oneBasedMemberIndex);
		IEnumerable<CollectionMemberContainer<TMember>> GetMembers();

		CollectionMemberContainer<TMember> GetFirstMemberOrDefault();
		CollectionMemberContainer<TMember> GetLastMemberOrDefault();
	}
}
